/*
 * Builds the Science location in code: Build creates the location with four character types and
 * registers examine_self. It then lays out the magnet tower and tap props, the beaker chain task,
 * the beaker order puzzle and the mixing payoff, and adds a Next button to the debug panel only
 * after Location.Finish. Each task and payoff is created inline and passed to its builder, which
 * only adds children and sets fields; the behaviour lives in the components themselves. Liquid is
 * the helper for every tinted liquid renderer, and TapProp sets up the tap props' collider, camera
 * and sound id.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    // The Science location scene: the shared frame, the magnet tower with its bush and two tap props, the beaker
    // chain task (left), the beaker order puzzle (right) and the mixing payoff whose trolley rolls in from the right.
    // Each task lays its objects out 1.9 in front of its camera (z -1.1), where the beaker holder floats.
    public static class ScienceScene
    {
        // The liquid colours by beaker index, as the sounds name them.
        static readonly Color[] ChainColours = { Color.red, Color.green, Color.blue, Color.yellow };
        /// <summary>
        /// The puzzle order differs from the chain order, so puzzle beaker 0 is green where chain
        /// beaker 0 is red.
        /// </summary>
        static readonly Color[] PuzzleColours = { Color.green, Color.blue, Color.red, Color.yellow };

        public static void Build()
        {
            // Unlike the other scenes, nothing casts loc.Screen here; only the base screen members
            // are used.
            Location loc = Location.Build<ScienceScreen>("science", HappoType.Doc, HappoType.Star, HappoType.Super, HappoType.Fixit);
            loc.Controller.Declare("examine_self", AnimatorControllerParameterType.Trigger);
            Props(loc);
            BeakerChain(loc, loc.Task<BeakerTask>("BeakerTask", -3.4f, -3f, "beaker_chain", new Vector3(1.5f, 0f, 0.5f)));
            Puzzle(loc.Task<MixingTask>("MixingTask", 3.4f, 3f, "beaker_order", new Vector3(1.6f, 0f, 0.5f)));
            Mixing(loc, loc.Payoff<MixingPayoff>("MixingPayoff", 1.8f, 0f, "mixing"));
            loc.Finish();
            // The debug panel (opened with Pause) carries Next, which skips a payoff stage.
            Player.Build.Button("DebugNextButton", loc.Screen.debugUIRoot.transform, new Vector2(0f, 300f), loc.Screen.NextButtonPressed);
        }

        // Right of the stage: the magnet tower pulls a spoon, a can and an anchor in and drops them on the bush; a
        // globe spins and a microscope wobbles when tapped.
        static void Props(Location loc)
        {
            var magnet = Player.Build.Add<MagnetTower>("MagnetTower");
            // The tower has no parent, so this is its world position. Its tall 0.6 by 3 by 0.6 box
            // makes the whole column tappable.
            magnet.transform.position = new Vector3(6.5f, 1.5f, -0.5f);
            magnet.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 3f, 0.6f);
            magnet.viewCamera = loc.Camera;
            magnet.attractObjects = new GameObject[3];
            string[] names = { "Spoon", "Can", "Anchor" };
            for (int i = 0; i < 3; i++)
            {
                magnet.attractObjects[i] = Player.Build.Go(names[i], null, typeof(MeshRenderer));
                // All three objects start hidden at the same point, straight above the bush at
                // (6.1, 0.3, -0.8) on the same x and z.
                magnet.attractObjects[i].transform.position = new Vector3(6.1f, 2.3f, -0.8f);
                magnet.attractObjects[i].SetActive(false);
            }
            // The bush is both a tap prop in its own right and the magnet's bushScaler, and the
            // leaf particles go under it.
            magnet.bushScaler = TapProp<TapToScaleObject>("Bush", loc, new Vector3(6.1f, 0.3f, -0.8f), "bush_tap");
            magnet.bushScaler.tapPS = Player.Build.Add<ParticleSystem>("Leaves", magnet.bushScaler.transform);
            TapProp<TapToScaleObject>("Microscope", loc, new Vector3(-6f, 0.4f, -0.5f), "prop_tap");
            TapProp<TapToRotateObject>("Globe", loc, new Vector3(-7f, 0.5f, -0.5f), "prop_tap");
        }

        /// <summary>
        /// T must be TapToScaleObject or TapToRotateObject. The two as casts decide which
        /// component's viewCamera and sfxID to set, and the else branch assumes the rotate type.
        /// </summary>
        static T TapProp<T>(string name, Location loc, Vector3 pos, string sfxID) where T : MonoBehaviour
        {
            var prop = Player.Build.Add<T>(name);
            prop.transform.position = pos;
            // Every tap prop gets the same 0.6 cube collider.
            prop.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
            var scale = prop as TapToScaleObject;
            var rotate = prop as TapToRotateObject;
            if (scale != null)
            {
                scale.viewCamera = loc.Camera;
                scale.sfxID = sfxID;
            }
            else
            {
                rotate.viewCamera = loc.Camera;
                rotate.sfxID = sfxID;
            }
            return prop;
        }

        // Four anchors with pipes on the rack at y 2, the four beakers mixed up on the shelf at y 0.9, the result
        // beaker right of the rack.
        static void BeakerChain(Location loc, BeakerTask task)
        {
            Transform t = task.transform;
            // The look-at component goes on the task character and aims the active prefab child's
            // lookAtBone. This relies on loc.Task having set taskHappoPrefabController.
            task.happoBoneLookAt = task.taskHappoPrefabController.gameObject.AddComponent<BoneLookAt>();
            task.happoBoneLookAt.bone = task.taskHappoPrefabController.activePrefabChild.lookAtBone.transform;
            task.holder = Player.Build.Go("BeakerHolder", t).transform;
            task.liquidPS = Player.Build.Add<ParticleSystem>("ChainLiquidPS", t);
            Transform shelf = Player.Build.Go("Shelf", t).transform;
            shelf.localPosition = new Vector3(0f, 0.9f, -1.1f);
            // Beaker i is placed in shelf slot shelfSlot[i] at x -1.2 + 0.8 * slot. That puts
            // beaker 0 at 0.4, beaker 1 at -1.2, beaker 2 at 1.2 and beaker 3 at -0.4, so from
            // left to right the shelf reads 1, 3, 0, 2.
            int[] shelfSlot = { 2, 0, 3, 1 };
            task.beakers = new BeakerBeaker[4];
            task.anchors = new BeakerAnchor[4];
            task.pipeLiquidRenderers = new Renderer[4];
            for (int i = 0; i < 4; i++)
            {
                var anchor = Player.Build.Add<BeakerAnchor>("Anchor" + i, t);
                // The anchors are spaced 0.7 apart at x -1.2, -0.5, 0.2 and 0.9, two units up the
                // rack.
                anchor.transform.localPosition = new Vector3(-1.2f + 0.7f * i, 2f, -1.1f);
                anchor.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.5f, 0.4f);
                anchor.outline = Player.Build.Go("Outline", anchor.transform, typeof(MeshRenderer));
                anchor.outlineRenderer = anchor.outline.GetComponent<MeshRenderer>();
                anchor.defaultColour = Color.white;
                anchor.flashColour = Color.yellow;
                task.anchors[i] = anchor;
                task.pipeLiquidRenderers[i] = Player.Build.Add<MeshRenderer>("Pipe" + i, t);
                // Each pipe sits 0.35 to the right of its anchor, 0.3 higher and 0.1 further back.
                task.pipeLiquidRenderers[i].transform.localPosition = new Vector3(-0.85f + 0.7f * i, 2.3f, -1f);
                var beaker = Player.Build.Add<BeakerBeaker>("Beaker" + i, shelf);
                beaker.transform.localPosition = new Vector3(-1.2f + 0.8f * shelfSlot[i], 0f, 0f);
                beaker.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.4f, 0.3f);
                // The index and liquid colour follow i, not the shelf slot, so beaker 0 is red
                // wherever it stands.
                beaker.index = i;
                beaker.liquidRenderer = Liquid(beaker.transform, ChainColours[i], null);
                task.beakers[i] = beaker;
            }
            task.resultBeaker = Player.Build.Add<BeakerBeaker>("ResultBeaker", t);
            // The result beaker stands at x 1.6, to the right of the last anchor at 0.9. It has
            // white liquid and, unlike the shelf beakers, no collider.
            task.resultBeaker.transform.localPosition = new Vector3(1.6f, 2f, -1.1f);
            task.resultBeaker.liquidRenderer = Liquid(task.resultBeaker.transform, Color.white, null);
        }

        /// <summary>
        /// Reading Renderer.material gives each renderer its own material instance, so setting
        /// _Tint and _MainTex on one liquid leaves the others unchanged. A null pattern sets no
        /// texture.
        /// </summary>
        static Renderer Liquid(Transform parent, Color tint, Texture pattern)
        {
            var liquid = Player.Build.Add<MeshRenderer>("Liquid", parent);
            liquid.material.SetColor("_Tint", tint);
            liquid.material.SetTexture("_MainTex", pattern);
            return liquid;
        }

        // Four full beakers on the bench at y 0.9, their pipes up to the three-section tube on the right, and the
        // chart (ChartImage0..3, one pattern per beaker) on the wall behind.
        static void Puzzle(MixingTask task)
        {
            Transform t = task.transform;
            task.smokePS = Player.Build.Add<ParticleSystem>("SmokePS", t);
            task.liquidPS = Player.Build.Add<ParticleSystem>("TubeLiquidPS", t);
            Transform chart = Player.Build.Go("Chart", t).transform;
            chart.localPosition = new Vector3(-0.4f, 1.6f, -0.5f);
            task.beakers = new MixingBeaker[4];
            task.pipeLiquidRenderers = new Renderer[4];
            task.chartPatternImages = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                // Each beaker gets a 4 by 4 texture named pattern_i. Nothing is drawn onto it
                // here, so the name is what tells them apart.
                var pattern = new Texture2D(4, 4) { name = "pattern_" + i };
                var beaker = Player.Build.Add<MixingBeaker>("MixingBeaker" + i, t);
                // The beakers stand in index order at x -1.2, -0.4, 0.4 and 1.2 on the bench.
                beaker.transform.localPosition = new Vector3(-1.2f + 0.8f * i, 0.9f, -1.1f);
                beaker.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.4f, 0.3f);
                // Each beaker stores its task and its index, so it can tell the task which beaker
                // it is.
                beaker.parentTask = task;
                beaker.index = i;
                beaker.minFillLevel = 0.7f;
                beaker.maxFillLevel = 0.35f;
                beaker.liquidRenderer = Liquid(beaker.transform, PuzzleColours[i], pattern);
                task.beakers[i] = beaker;
                // The pipe renderers get no position here, unlike the beakers and tube sections.
                task.pipeLiquidRenderers[i] = Player.Build.Add<MeshRenderer>("TubePipe" + i, t);
                task.chartPatternImages[i] = Player.Build.Add<SpriteRenderer>("ChartImage" + i, chart).transform;
                // The chart images start inactive.
                task.chartPatternImages[i].gameObject.SetActive(false);
            }
            task.resultLiquidSections = new MixingResultLiquidSection[3];
            for (int i = 0; i < 3; i++)
            {
                var section = Player.Build.Add<MixingResultLiquidSection>("TubeSection" + i, t);
                // The three sections stack at x 1.5, at heights 1.2, 1.55 and 1.9, each with a
                // clear tint.
                section.transform.localPosition = new Vector3(1.5f, 1.2f + 0.35f * i, -1f);
                section.liquidRenderer = Liquid(section.transform, Color.clear, null);
                section.minFillLevel = 0.6f;
                section.maxFillLevel = 0.4f;
                task.resultLiquidSections[i] = section;
            }
        }

        // The trolley (whiteboard and the payoff character) rolls in from x 8.8 to the payoff box; on it the two
        // pouring containers either side of the middle one (in front of the order task's beakers); the tilt stage
        // with its own camera above them. The payoff camera starts close, for the zoom-out to (0, 1.4, -3).
        static void Mixing(Location loc, MixingPayoff payoff)
        {
            Transform t = payoff.transform;
            // The camera starts close at (0, 1.1, -2.2); the (0, 1.4, -3) the zoom ends at is not
            // set here.
            payoff.taskCamera.transform.localPosition = new Vector3(0f, 1.1f, -2.2f);
            var trolley = Player.Build.Add<ScienceTrolleyAnimation>("Trolley", t);
            // The trolley is 7 units right of the payoff box, which loc.Payoff placed at 1.8, so
            // it starts at x 8.8.
            trolley.transform.localPosition = new Vector3(7f, 0f, 0f);
            trolley.whiteBoardRotateTransform = Player.Build.Go("Whiteboard", trolley.transform).transform;
            // The character rides on the trolley, and the trolley and the payoff share one
            // controller reference.
            payoff.taskHappoPrefabController = loc.Character("Mixing Happo", trolley.transform, new Vector3(-0.9f, 0f, 0.4f), HappoType.Party, typeof(BoneLookAt));
            trolley.happoPrefabController = payoff.taskHappoPrefabController;
            // This reads back the BoneLookAt that Character was asked to add through its type
            // argument.
            payoff.happoBoneLookAt = payoff.taskHappoPrefabController.GetComponent<BoneLookAt>();
            payoff.trolleyAnimation = trolley;
            payoff.middleContainer = Player.Build.Add<MixingContainer>("MiddleContainer", t);
            payoff.middleContainer.transform.localPosition = new Vector3(0f, 0.7f, -1.1f);
            payoff.middleContainer.liquidRenderer = Liquid(payoff.middleContainer.transform, Color.clear, null);
            // The left container pours red and the right one blue. Container mirrors their layout
            // by side.
            payoff.leftContainer = Container("LeftContainer", payoff, true, Color.red);
            payoff.rightContainer = Container("RightContainer", payoff, false, Color.blue);
            // Index 0 is the left end and index 1 the right, in both the anchor array and the
            // tangent array.
            payoff.liquidSplineEndAnchors = new[] { Player.Build.Go("LeftSplineEnd", t), Player.Build.Go("RightSplineEnd", t) };
            payoff.liquidSplineEndTangents = new[] { Player.Build.Go("LeftSplineTangent", t), Player.Build.Go("RightSplineTangent", t) };
            payoff.finalLiquidColour = new Color(0.4f, 1f, 0.2f);
            payoff.explosionPS = Player.Build.Add<ParticleSystem>("ExplosionPS", t);
            payoff.frankieHappoAnimator = Player.Build.Add<Animator>("Frankie", t);
            payoff.frankieHappoAnimator.runtimeAnimatorController = Location.Animator("frankie", "examine_self");
            // The Frankie character animates with the examine_self trigger declared in Build and
            // starts hidden.
            payoff.frankieHappoAnimator.gameObject.SetActive(false);
            payoff.happoSplatMaterial = new Material((Shader)null) { name = "happo_splat" };

            var tilt = Player.Build.Add<TiltToRotateContainer>("TiltContainer", t);
            // The tilt stage sits 6 above the bench, and its own camera looks at it from 2 in
            // front.
            tilt.transform.localPosition = new Vector3(0f, 6f, 0f);
            tilt.mixingPayoff = payoff;
            tilt.rotateContainerParent = Player.Build.Go("TiltParent", tilt.transform).transform;
            tilt.rotateContainer = Player.Build.Go("TiltBeaker", tilt.rotateContainerParent, typeof(BoxCollider)).transform;
            tilt.rotateContainer.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.8f, 0.5f);
            tilt.liquidRenderer = Liquid(tilt.rotateContainer, Color.clear, null);
            tilt.viewCamera = Player.Build.Camera("Tilt Camera", Vector3.zero, false, tilt.transform);
            tilt.viewCamera.transform.localPosition = new Vector3(0f, 0f, -2f);
            payoff.tiltToRotateContainer = tilt;
        }

        /// <summary>
        /// Places a pouring container on one side of the middle container: side is -1 for left and
        /// +1 for right, and mirrors the x position, raised end and tilt. For the left container:
        /// start (-0.6, 0.8, -1.3), raised end (-0.25, 1.3, -1.3), tilt -70 about z. The right one
        /// mirrors all three.
        /// </summary>
        static MoveToPourContainer Container(string name, MixingPayoff payoff, bool left, Color colour)
        {
            float side = left ? -1f : 1f;
            var container = Player.Build.Add<MoveToPourContainer>(name, payoff.transform);
            // At z -1.3 the containers stand 0.2 in front of the middle container at z -1.1.
            container.transform.localPosition = new Vector3(0.6f * side, 0.8f, -1.3f);
            container.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.4f, 0.3f);
            container.payoff = payoff;
            container.isScreenLeft = left;
            container.liquidRenderer = Liquid(container.transform, Color.clear, null);
            container.wobbleLiquid = container.gameObject.AddComponent<WobbleLiquid>();
            container.liquidColour = colour;
            container.liquidPS = Player.Build.Add<ParticleSystem>("PourPS", container.transform);
            container.raisedEndPos = new Vector3(0.25f * side, 1.3f, -1.3f);
            container.raisedEndRot = new Vector3(0f, 0f, 70f * side);
            return container;
        }
    }
}
