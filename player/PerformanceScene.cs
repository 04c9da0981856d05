/*
 * Builds the performance location in code. Build creates the location for four character types,
 * adds the wand and bubble gun props, and passes the two tasks and the payoff to MakePie, Decorate
 * and Wheel. Those builders place child objects, add colliders and fill component fields. Wheel
 * also sets the screen's wheel popup animation. The wheel it creates is shared by the payoff and
 * the sticker spawner. loc.Finish runs after all builders.
 */
using Pixelplacement;
using UnityEngine;

namespace Player
{
    // The Performance location scene: the shared frame, the magic wand and bubble gun props, the pie task (can
    // and table left of the stage), the stage-painting task (backdrop right of it) and the pie-throwing wheel
    // that pops up on the stage (centre at x 2, y 1.8, z 3.5).
    public static class PerformanceScene
    {
        /// <summary>
        /// Sets both the size of the pies array and the number of pies built.
        /// </summary>
        const int PieCount = 3;
        /// <summary>
        /// This many cream splats are created up front, all hidden under one pool object.
        /// </summary>
        const int SplatPoolSize = 20;

        public static void Build()
        {
            Location loc = Location.Build<PerformanceScreen>("performance", HappoType.Star, HappoType.Party, HappoType.Luna, HappoType.Bella);
            var screen = (PerformanceScreen)loc.Screen;
            screen.hasExitCutscene = true;
            screen.payoffHappoAnimatorController = Location.Animator("happo_payoff", "bow");
            var wand = loc.Prop<MagicWandProp>("MagicWand", -1.4f, "prop_magic_wand", "prop_use");
            // The clip added to the controller has the same name as the wand's animation passed to
            // Prop just above.
            loc.Controller.AddClip(Flourishes.Clip("prop_magic_wand", 2f, "PropAnimationEventTriggered", 1f));
            wand.wandRenderer = Player.Build.Add<MeshRenderer>("Wand", wand.transform);
            wand.flowers = Player.Build.Go("Flowers", wand.transform);
            // The flowers start hidden.
            wand.flowers.SetActive(false);
            loc.Prop<BubbleGunProp>("BubbleGun", 1.1f, "prop_bubble_gun", "performance_bubble_gun").bubblePS = Player.Build.Add<ParticleSystem>("Bubbles");

            MakePie(loc.Task<MakePieTask>("MakePieTask", -3.6f, -3.6f, "make_pie", new Vector3(0.8f, 0f, 1.5f)));
            Decorate(loc.Task<DecorateTask>("DecorateTask", 3.8f, 3.8f, "decorate_stage", new Vector3(-1.6f, 0f, 1.5f)));
            Wheel(screen, loc.Payoff<PerformancePayoff>("PerformancePayoff", 2f, 2f, "pie_throw", Vector3.zero));
            loc.Finish();
        }

        // The can is shaken in front of the task camera's start spot (task-local -5.85, 1.5, 2.25, looking along z);
        // the pies stand on the table at y 0.56, so the top-down camera at y 1.1 is 0.54 above their filling.
        static void MakePie(MakePieTask task)
        {
            Transform t = task.transform;
            task.table = Player.Build.Go("Table", t);
            task.whippedCreamCanRoot = Player.Build.Go("WhippedCreamCan", t);
            // The can root and the background behind it (z 5) share x and y, so the background
            // lines up behind the can.
            task.whippedCreamCanRoot.transform.localPosition = new Vector3(-5.85f, 1.5f, 3.25f);
            task.shakeCreamCan = Player.Build.Add<ShakeCreamCan>("CreamCan", task.whippedCreamCanRoot.transform);
            // The box collider gives the can a touch target.
            task.shakeCreamCan.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.25f, 0.5f, 0.25f);
            task.shakeCreamCan.task = task;
            task.shakeCanBackground = Player.Build.Go("ShakeCanBackground", t);
            task.shakeCanBackground.transform.localPosition = new Vector3(-5.85f, 1.5f, 5f);

            // The swirl is created unparented and made a prefab; every pie gets it as its cream
            // swirl template.
            var swirl = Player.Build.Add<CreamSwirl>("CreamSwirl");
            EngineHost.MakePrefab(swirl.gameObject);
            swirl.gameObject.AddComponent<SphereCollider>().radius = 0.025f;
            swirl.swirlModel = Player.Build.Go("SwirlModel", swirl.transform, typeof(MeshRenderer));
            task.pies = new PieFilling[PieCount];
            for (int i = 0; i < PieCount; i++)
            {
                var pie = Player.Build.Add<PieFilling>("Pie" + (i + 1), t);
                // Pies are placed in world space at x -4, -3.6 and -3.2.
                pie.transform.position = new Vector3(-4f + 0.4f * i, 0.56f, 1.5f);
                pie.touchCamera = task.taskCamera;
                pie.creamSwirlPrefab = swirl;
                pie.creamHolder = Player.Build.Go("Pie" + (i + 1) + "Cream", pie.transform);
                var cherry = Player.Build.Add<PieCherry>("Pie" + (i + 1) + "Cherry", pie.transform);
                // Each pie has one cherry, set 0.14 off its centre in x with a 0.03 sphere
                // collider.
                cherry.transform.localPosition = new Vector3(0.14f, 0.02f, 0f);
                cherry.activeCollider = cherry.gameObject.AddComponent<SphereCollider>();
                ((SphereCollider)cherry.activeCollider).radius = 0.03f;
                pie.movableCherries = new[] { cherry };
                task.pies[i] = pie;
            }
        }

        // The stage backdrop behind the wheel (3 x 2, its UVs from a mesh collider) faces the task camera 4.3 units away (beyond the
        // picker's touch plane at z 0); four paint
        // pots stand below it, out of the stage's line of sight.
        static void Decorate(DecorateTask task)
        {
            Transform t = task.transform;
            task.taskCamera.transform.position = new Vector3(3.8f, 1.6f, 0.2f);
            var stage = Player.Build.Go("Stage", t);
            stage.transform.position = new Vector3(3.8f, 1.6f, 4.5f);
            // The collider and renderer go on this scaled object, so they span a 3 by 2 area.
            stage.transform.localScale = new Vector3(3f, 2f, 0.1f);
            task.stageCollider = stage.AddComponent<MeshCollider>();
            task.targetRenderer = stage.AddComponent<MeshRenderer>();
            task.brushTexture = new Texture2D(32, 32) { name = "paint_brush" };
            task.basePaintTextures = new[] { new Texture2D(4, 4) { name = "stage_base_1" }, new Texture2D(4, 4) { name = "stage_base_2" } };

            var selector = Player.Build.Add<PaintPotSelector>("PaintPots", t);
            selector.viewCamera = task.taskCamera;
            selector.brushModel = Player.Build.Go("Brush", selector.transform);
            Color[] colours = { Color.red, Color.yellow, Color.green, Color.blue };
            selector.paintPots = new PaintPot[colours.Length];
            for (int i = 0; i < colours.Length; i++)
            {
                var pot = Player.Build.Add<PaintPot>("PaintPot" + i, selector.transform);
                // Pots are placed in world space at x 2.6, 3.4, 4.2 and 5.0, at height 0.45.
                pot.transform.position = new Vector3(2.6f + 0.8f * i, 0.45f, 3f);
                pot.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
                // Reading Renderer.material gives this renderer its own material instance, so each
                // pot keeps its own colour.
                Player.Build.Add<MeshRenderer>("Paint", pot.transform).material.color = colours[i];
                selector.paintPots[i] = pot;
            }
            task.paintPotSelector = selector;
        }

        // The wheel (layer SpinBoard) turns with its kinematic 2D body: its board (tag "SpinBoard"), the head of the
        // character strapped to it (tag "SpinBoardHead") and its handles (untagged: a pie on them misses). It is
        // seen by the payoff camera 3 units in front; pies fly along the throw spline from below that camera.
        static void Wheel(PerformanceScreen screen, PerformancePayoff payoff)
        {
            Transform t = payoff.transform;
            int layer = LayerMask.NameToLayer("SpinBoard");
            payoff.taskCamera.transform.position = new Vector3(2f, 1.6f, 0.5f);
            // The wheel is a child of the popup object, so animating the popup moves the wheel
            // with it.
            var popup = Player.Build.Add<Animation>("WheelPopup", t);
            // The clip is marked legacy because the Animation component plays only legacy clips.
            popup.clip = new AnimationClip { name = "WheelPopup", length = 1f, legacy = true };
            screen.wheelPopupAnimation = popup;

            var wheel = Player.Build.Add<DecorateWheel>("Wheel", popup.transform);
            wheel.transform.position = new Vector3(2f, 1.8f, 3.5f);
            wheel.gameObject.layer = layer;
            wheel.wheelRigidbody = wheel.gameObject.AddComponent<Rigidbody2D>();
            // Kinematic, so the body is moved by code and not by physics forces.
            wheel.wheelRigidbody.isKinematic = true;
            wheel.targetRenderer = wheel.gameObject.AddComponent<MeshRenderer>();
            wheel.baseWoodTexture = new Texture2D(512, 512) { name = "wheel_wood" };
            wheel.touchCamera = screen.mainCamera;
            var board = Player.Build.Add<BoxCollider>("Board", wheel.transform);
            board.size = new Vector3(2f, 2f, 0.1f);
            board.gameObject.layer = layer;
            board.tag = "SpinBoard";
            wheel.pieThrowCollider = board;
            var decorate = Player.Build.Go("DecorateSurface", wheel.transform);
            decorate.transform.localScale = new Vector3(2f, 2f, 0.1f);
            wheel.decorateCollider = decorate.AddComponent<MeshCollider>();
            var head = Player.Build.Add<SphereCollider>("SpinBoardHead", wheel.transform);
            // The head sits 0.3 in front of the board, toward the camera.
            head.transform.localPosition = new Vector3(0f, 0f, -0.3f);
            head.radius = 0.2f;
            head.gameObject.layer = layer;
            head.tag = "SpinBoardHead";
            // SetParent with false keeps the character's local values. It is then placed 0.9 below
            // the wheel centre and slightly in front, so it turns with the wheel.
            payoff.taskHappoPrefabController.transform.SetParent(wheel.transform, false);
            payoff.taskHappoPrefabController.transform.localPosition = new Vector3(0f, -0.9f, -0.15f);
            payoff.decorationWheel = wheel;

            payoff.wheelHandles = Player.Build.Go("WheelHandles", wheel.transform);
            for (int i = 0; i < 2; i++)
            {
                var handle = Player.Build.Add<BoxCollider>("Handle" + i, payoff.wheelHandles.transform);
                // Handles sit at x ±1.2, just beyond the 2 unit board's edges at ±1, and start
                // hidden with their parent.
                handle.transform.localPosition = new Vector3(i == 0 ? -1.2f : 1.2f, 0f, -0.1f);
                handle.size = new Vector3(0.3f, 0.3f, 0.3f);
                handle.gameObject.layer = layer;
            }
            payoff.wheelHandles.SetActive(false);

            var sticker = Player.Build.Add<WheelStickerSpawner>("StickerStar", t);
            sticker.transform.position = new Vector3(3.6f, 1f, 3.4f);
            sticker.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.05f);
            sticker.stickerTexture = new Texture2D(64, 64) { name = "sticker_star" };
            sticker.decorationWheel = wheel;
            sticker.touchCamera = screen.mainCamera;
            sticker.stickerTransform = Player.Build.Go("StickerStarDrag", sticker.transform).transform;
            // The drag object starts hidden.
            sticker.stickerTransform.gameObject.SetActive(false);

            var spline = Player.Build.Add<Spline>("ThrowSpline", t);
            // The path starts at y 0.7, z 0.6, below and just in front of the payoff camera (y
            // 1.6, z 0.5), and ends at the wheel's centre height just in front of its face.
            foreach (Vector3 p in new[] { new Vector3(2f, 0.7f, 0.6f), new Vector3(2f, 1f, 1.1f), new Vector3(2f, 1.8f, 3f) })
            {
                Player.Build.Add<SplineAnchor>("Anchor", spline.transform).transform.position = p;
            }
            payoff.throwSpline = spline;
            var pie = Player.Build.Add<ThrowablePie>("ThrowablePie");
            EngineHost.MakePrefab(pie.gameObject);
            pie.gameObject.AddComponent<Rigidbody>();
            var pieCollider = pie.gameObject.AddComponent<SphereCollider>();
            pieCollider.radius = 0.12f;
            // The pie's collider is a trigger, so contacts are reported without any physical
            // bounce.
            pieCollider.isTrigger = true;
            pie.gameObject.AddComponent<MeshRenderer>();
            payoff.piePrefab = pie;
            payoff.splatPS = Player.Build.Add<ParticleSystem>("SplatPS", t);

            Transform pool = Player.Build.Go("SplatPool", t).transform;
            payoff.creamSplatPool = new CreamSplat[SplatPoolSize];
            for (int i = 0; i < SplatPoolSize; i++)
            {
                // Pooled splats are parented to the pool and also given it as their pool
                // transform.
                payoff.creamSplatPool[i] = Splat("Splat" + i, pool, pool);
            }
            // The face splat is parented to the wheel so it turns with it. It gets no pool
            // transform, and is set 0.45 in front of the wheel centre.
            payoff.faceCreamSplat = Splat("FaceSplat", wheel.transform, null);
            payoff.faceCreamSplat.isFaceSplat = true;
            payoff.faceCreamSplat.transform.localPosition = new Vector3(0f, 0f, -0.45f);
        }

        static CreamSplat Splat(string name, Transform parent, Transform pool)
        {
            // Each splat is created with a model child and left inactive.
            var splat = Player.Build.Add<CreamSplat>(name, parent);
            Player.Build.Add<MeshRenderer>("SplatModel", splat.transform);
            splat.poolTransform = pool;
            splat.gameObject.SetActive(false);
            return splat;
        }
    }
}
