/*
 * Builds the party location in code. Build creates the location, then passes each task and the
 * payoff to a builder that places child objects, sizes colliders and fills the fields those
 * components read. The builders share state only through returned objects. The music task from
 * BuildMixer is wired into both the bunting task and the payoff. The crate renderer created in
 * BuildDisco is handed back to the bunting task. Because of these links, BuildMixer must run
 * before the bunting wiring and BuildDisco, and loc.Finish runs last, once every object exists.
 */
using Pixelplacement;
using UnityEngine;
using static Player.Build;

namespace Player
{
    // The Party location scene: the DJ mixer (tasks[0]) and the bunting (tasks[1]) in worlds of their own, the
    // balloon pump, disco floor, projector, spotlight and decorations in the main world, and the disco payoff at
    // the centre with the crate on its right.
    public static class PartyScene
    {
        /// <summary>
        /// Every mixer piece and the mixer camera are placed at world positions offset from this
        /// point, so changing it moves the whole desk together.
        /// </summary>
        public static readonly Vector3 Mixer = new Vector3(100f, 0f, 0f);
        /// <summary>
        /// The bunting camera and snap points are positioned relative to this point, 1000 units
        /// above the origin.
        /// </summary>
        public static readonly Vector3 Bunting = new Vector3(0f, 1000f, 0f);

        public static void Build()
        {
            Location loc = Location.Build<PartyScreen>("party", HappoType.Party);
            var screen = (PartyScreen)loc.Screen;
            screen.hasExitCutscene = true;
            // The scripts that test their own objects skip the picker's touch plane by its layer.
            loc.Picker.backPlane.gameObject.layer = LayerMask.NameToLayer("TouchPlane");
            loc.Controller.Declare("OpenCrate", AnimatorControllerParameterType.Trigger); // the payoff character opens the crate
            // Both ankle objects are children of each character prefab and use local positions,
            // 0.15 either side of centre and 0.05 up, so they follow the model wherever it stands.
            foreach (HappoPrefab model in loc.Prefabs)
            {
                Go("Ankle_L", model.transform).transform.localPosition = new Vector3(-0.15f, 0.05f, 0f);
                Go("Ankle_R", model.transform).transform.localPosition = new Vector3(0.15f, 0.05f, 0f);
            }
            MusicTask music = BuildMixer(loc.Task<MusicTask>("DJBooth", -5f, -4f, "music", new Vector3(0f, 0f, 0.5f)));
            PlaceBuntingTask bunting = BuildBunting(loc.Task<PlaceBuntingTask>("BuntingBox", 5f, 4f, "bunting"));
            // The bunting task keeps a reference to the music task built on the previous line.
            bunting.musicTask = music;
            loc.Prop<FoodProp>("Cake", -3.5f, "eat", "prop_use");
            loc.Prop<DrinkProp>("Drink", -2.5f, "drink", "prop_use").drinkPS = Add<ParticleSystem>("Drip");
            loc.Prop<PopcornProp>("Popcorn", 1.5f, "eat", "prop_use").popcornPS = Add<ParticleSystem>("Popcorn");
            loc.Prop<BubbleGunProp>("BubbleGun", 2.5f, "shoot", "performance_bubble_gun").bubblePS = Add<ParticleSystem>("Bubbles");
            // BuildDisco needs the screen and the finished music task, so it comes after
            // BuildMixer.
            PartyPayoff payoff = BuildDisco(loc.Payoff<PartyPayoff>("DiscoPayoff", 0f, 3f, "payoff", new Vector3(3f, 0f, -0.8f)), screen, music);
            // The SkinnedMeshRenderer is only added to the crate inside BuildDisco, so this lookup
            // must follow that call or it finds nothing.
            bunting.payoffCrateDropMeshRenderer = payoff.crateDrop.GetComponent<SkinnedMeshRenderer>();
            BuildRoom(screen, loc.Camera);
            BuildPump(new Vector3(-3f, 1.6f, 1.5f), loc.Camera, loc.Scroller);
            loc.Finish();
        }

        /// <summary>
        /// Creates an object with a MeshRenderer and a BoxCollider, places it at a world position
        /// (not parent-local), sizes the collider and then adds T. Callers read the renderer and
        /// collider back through GetComponent.
        /// </summary>
        static T Solid<T>(string name, Transform parent, Vector3 pos, Vector3 size) where T : Component
        {
            GameObject go = Go(name, parent, typeof(MeshRenderer), typeof(BoxCollider));
            go.transform.position = pos;
            go.GetComponent<BoxCollider>().size = size;
            return go.Add<T>();
        }

        // DJ desk seen from above: three sliders, the record deck and four buttons; speakers stand in the main world.
        static MusicTask BuildMixer(MusicTask task)
        {
            Camera cam = task.taskCamera;
            Transform speakers = task.transform;
            // The camera sits 2 units above the mixer and is pitched 90 degrees, so it looks
            // straight down at the desk plane.
            cam.transform.position = Mixer + new Vector3(0f, 2f, 0f);
            cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            string[] tracks = { "party_dj_track_drums", "party_dj_track_bass", "party_dj_track_melody" };
            task.sliders = new MusicSlider[tracks.Length];
            for (int i = 0; i < tracks.Length; i++)
            {
                // Sliders sit at x -0.9, -0.65 and -0.4 from the mixer. Each collider is long in z
                // (0.7) and thin in y, so the handle travels along z.
                MusicSlider slider = Solid<MusicSlider>("Slider" + (i + 1), task.transform, Mixer + new Vector3(-0.9f + 0.25f * i, 0f, 0f), new Vector3(0.12f, 0.05f, 0.7f));
                slider.touchCamera = cam;
                slider.trackName = tracks[i];
                slider.sliderCollider = slider.GetComponent<Collider>();
                slider.handle = Go("Handle" + (i + 1), slider.transform).transform;
                task.sliders[i] = slider;
            }
            // The deck sits at x 0.6, to the right of the three sliders.
            task.deck = Add<MusicDeck>("Deck", task.transform);
            task.deck.transform.position = Mixer + new Vector3(0.6f, 0f, 0f);
            task.deck.touchCamera = cam;
            task.record = Go("Record", task.deck.transform, typeof(MeshRenderer));
            task.deck.deck = task.record.transform;
            task.deck.scratchUpName = "party_dj_scratch_up";
            task.deck.scratchDownName = "party_dj_scratch_down";
            task.buttons = new MusicButton[4];
            for (int i = 0; i < 4; i++)
            {
                // Buttons run along x -0.3, -0.1, 0.1 and 0.3 at z -0.6, in front of the sliders.
                MusicButton button = Solid<MusicButton>("DJButton" + (i + 1), task.transform, Mixer + new Vector3(-0.3f + 0.2f * i, 0f, -0.6f), new Vector3(0.12f, 0.05f, 0.12f));
                button.touchCamera = cam;
                button.buttonCollider = button.GetComponent<Collider>();
                button.buttonModel = Go("Model", button.transform, typeof(MeshRenderer)).transform;
                // Produces the IDs party_dj_button_01 to party_dj_button_04; the fixed "0" prefix
                // only keeps two digits for up to nine buttons.
                button.audioItemID = "party_dj_button_0" + (i + 1);
                task.buttons[i] = button;
            }
            task.speakerAnimations = new Animation[2];
            task.speakerParticles = new ParticleSystem[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject speaker = Go("Speaker" + (i + 1), speakers, typeof(MeshRenderer));
                // Speakers use local positions under the task transform, unlike the sliders and
                // buttons, which are placed in world space around Mixer.
                speaker.transform.localPosition = new Vector3(i == 0 ? -1f : 1f, 0.5f, 1f);
                task.speakerAnimations[i] = speaker.Add<Animation>();
                // The clip is given only a name and a 2 second length; no curves are added here.
                task.speakerAnimations[i].clip = new AnimationClip { name = "speaker_pump", length = 2f };
                task.speakerParticles[i] = speaker.Add<ParticleSystem>();
            }
            return task;
        }

        // Bunting world, in the large units the rope's offsets use: eight snap points in two rows under a
        // camera 1500 units back, and the rope prefab (spline with two anchors, line, and an inactive flag).
        static PlaceBuntingTask BuildBunting(PlaceBuntingTask task)
        {
            Camera cam = task.taskCamera;
            // The camera is unrotated, so it looks along +z from 1500 units in front of the snap
            // points. The 3000 far plane covers that distance with room to spare.
            cam.transform.position = Bunting + new Vector3(0f, 0f, -1500f);
            cam.farClipPlane = 3000f;
            task.snapPoints = new BuntingSnapPoint[8];
            for (int i = 0; i < task.snapPoints.Length; i++)
            {
                // Column x comes from i % 4: -750, -250, 250, 750. The first four points form the
                // top row at y 450 and the rest sit at y -50. Example: i = 5 gives (-250, -50).
                float x = -750f + 500f * (i % 4), y = i < 4 ? 450f : -50f;
                BuntingSnapPoint point = Solid<BuntingSnapPoint>("SnapPoint" + (i + 1), task.transform, Bunting + new Vector3(x, y, 0f), new Vector3(160f, 160f, 10f));
                point.foregroundTargetSprite = Add<SpriteRenderer>("Target", point.transform);
                point.backgroundTargetSprite = Add<SpriteRenderer>("TargetBack", point.transform);
                point.pinModel = Go("Pin", point.transform, typeof(MeshRenderer));
                task.snapPoints[i] = point;
            }
            // The rope has no parent, so it sits outside the task hierarchy; the task only keeps
            // it as its spline template.
            BuntingSpline spline = Rope<BuntingSpline>("BuntingSpline", null);
            GameObject rope = spline.gameObject;
            EngineHost.MakePrefab(rope);
            task.buntingSplinePrefab = spline;
            return task;
        }

        // The disco payoff at the centre of the floor: three dance anchors, the crate on the right (the payoff's
        // drop target and tap collider), the mirror ball inside it and the hook above; its camera looks at the floor.
        static PartyPayoff BuildDisco(PartyPayoff payoff, PartyScreen screen, MusicTask music)
        {
            payoff.partyScreen = screen;
            payoff.happos = screen.happos;
            payoff.musicTask = music;
            payoff.anchorPositions = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                payoff.anchorPositions[i] = Go("DanceAnchor" + (i + 1), payoff.transform).transform;
                // Anchors sit at x -1.2, 0 and 1.2; the middle one is set 0.5 further back in z.
                payoff.anchorPositions[i].localPosition = new Vector3(-1.2f + 1.2f * i, 0f, i == 1 ? 0.5f : 0f);
            }
            ((BoxCollider)payoff.targetCollider).center = new Vector3(3f, 0.8f, -1f);
            payoff.crateDrop = Add<CrateDrop>("Crate", payoff.transform);
            payoff.crateDrop.transform.localPosition = new Vector3(3f, 0.5f, 0f);
            payoff.crateDrop.gameObject.Add<SkinnedMeshRenderer>();
            payoff.crateDrop.animator = payoff.crateDrop.gameObject.Add<Animator>();
            // The crate's controller is built from the Drop and Open names; the OpenCrate trigger
            // declared in Build is what opens it.
            payoff.crateDrop.animator.runtimeAnimatorController = Location.Animator("Crate", "Drop", "Open");
            payoff.discoBall = Go("DiscoBall", payoff.transform, typeof(MeshRenderer), typeof(SphereCollider));
            payoff.discoBall.GetComponent<SphereCollider>().radius = 0.4f;
            // The ball sits at x 2.5 next to the crate's position and starts hidden, as does the
            // hook 6 units above it.
            payoff.discoBall.transform.localPosition = new Vector3(2.5f, 0.5f, 0f);
            payoff.discoBall.SetActive(false);
            payoff.discoBallHook = Go("DiscoBallHook", payoff.transform, typeof(MeshRenderer));
            payoff.discoBallHook.transform.localPosition = new Vector3(2.5f, 6f, 0f);
            payoff.discoBallHook.SetActive(false);
            payoff.happoDanceAnimController = Location.Animator("happo_dance", Location.HappoParameters);
            // Payoff-local: the camera sits 1.5 up and 5 back from the floor centre.
            payoff.taskCamera.transform.localPosition = new Vector3(0f, 1.5f, -5f);
            return payoff;
        }

        // Free-play dressing: confetti, the disco floor (3 x 2 tiles, each lit by a character standing on it),
        // two decoration ropes shown once the bunting is done, the projector and the spotlight on the back wall.
        static void BuildRoom(PartyScreen screen, Camera cam)
        {
            Transform room = Go("Room").transform;
            screen.confettiPS = Add<ParticleSystem>("Confetti", room);
            screen.discoFloorTiles = new DiscoFloorTile[6];
            for (int i = 0; i < 6; i++)
            {
                // Integer division picks the row. x = -1.2 + 1.2 * (i % 3) gives -1.2, 0 or 1.2; z
                // = 1.2 * (i / 3) gives 0 or 1.2. With 1.2 wide tiles, neighbours touch edge to
                // edge.
                BoxCollider box = Solid<BoxCollider>("DiscoTile" + (i + 1), room, new Vector3(-1.2f + 1.2f * (i % 3), 0f, 1.2f * (i / 3)), new Vector3(1.2f, 0.1f, 1.2f));
                // As triggers, the tiles report characters overlapping them without blocking their
                // movement.
                box.isTrigger = true;
                screen.discoFloorTiles[i] = box.gameObject.Add<DiscoFloorTile>();
            }
            for (int i = 0; i < 6; i++)
            {
                var near = new System.Collections.Generic.List<DiscoFloorTile>();
                // Candidates are the tile in the other row (±3), the left one unless in the first
                // column, and the right one unless in the last. Out-of-range indices and the -1
                // markers are dropped below. Example: i = 4 gives 1, 7, 3, 5, which keeps 1, 3 and
                // 5.
                foreach (int j in new[] { i - 3, i + 3, i % 3 > 0 ? i - 1 : -1, i % 3 < 2 ? i + 1 : -1 })
                {
                    if (j >= 0 && j < 6)
                    {
                        near.Add(screen.discoFloorTiles[j]);
                    }
                }
                screen.discoFloorTiles[i].neighbouringFloorTiles = near.ToArray();
            }
            screen.additionalPartyDecorations = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                BuntingSplineDecoration rope = Rope<BuntingSplineDecoration>("DecorationRope" + (i + 1), room);
                rope.distanceBetweenFlags = 0.4f;
                rope.anchorOffsetY = -0.5f;
                // The first rope spans x -4 to -0.5 and the second 0.5 to 4, both at height 3.5 on
                // the back wall plane z 2.
                rope.startAnchor.transform.position = new Vector3(i == 0 ? -4f : 0.5f, 3.5f, 2f);
                rope.endAnchor.transform.position = new Vector3(i == 0 ? -0.5f : 4f, 3.5f, 2f);
                // The chained assignment puts both tangent handles at the same midpoint (x ∓2.25),
                // 0.7 below the anchors, so the rope sags in the middle.
                rope.endAnchorInTangent.transform.position = rope.startAnchorOutTangent.transform.position = new Vector3(i == 0 ? -2.25f : 2.25f, 2.8f, 2f);
                screen.additionalPartyDecorations[i] = rope.gameObject;
            }
            PartyProjectorScreen projector = Solid<PartyProjectorScreen>("ProjectorScreen", room, new Vector3(-3f, 2.5f, 2f), new Vector3(1.6f, 1f, 0.1f));
            projector.viewCamera = cam;
            projector.screenRenderer = projector.GetComponent<Renderer>();
            // Three 4×4 textures serve as the slide images.
            projector.projectorImages = new[] { new Texture2D(4, 4) { name = "Slide1" }, new Texture2D(4, 4) { name = "Slide2" }, new Texture2D(4, 4) { name = "Slide3" } };
            TappableSpotlight spotlight = Solid<TappableSpotlight>("Spotlight", room, new Vector3(3f, 3f, 1.5f), new Vector3(0.5f, 0.5f, 0.5f));
            spotlight.viewCamera = cam;
            spotlight.bulbColours = new[] { Color.magenta, Color.cyan, Color.yellow };
            // Materials are assigned in order, Lamp in slot 0 and Bulb in slot 1.
            spotlight.GetComponent<Renderer>().sharedMaterials = new[] { new Material(Shader.Find("Standard")) { name = "Lamp" }, new Material(Shader.Find("Standard")) { name = "Bulb" } };
            Flourishes.TapToScale("HangingPlant", room, new Vector3(1.2f, 3f, 2f), cam, "bush_tap");
            Flourishes.TapToRotate("Globe", room, new Vector3(-1.2f, 3f, 2f), cam, "prop_tap", new Vector3(0f, 360f, 0f));
        }

        // A rope: spline with a start and an end anchor (tangent handles below them), its line and an inactive flag.
        static T Rope<T>(string name, Transform parent) where T : BuntingSpline
        {
            // Both anchors are children of the rope, and each tangent handle is a child of its
            // anchor, so moving an anchor carries its tangent with it.
            GameObject rope = Go(name, parent, typeof(Spline), typeof(LineRenderer), typeof(SplineRenderer));
            T spline = rope.Add<T>();
            spline.spline = rope.GetComponent<Spline>();
            spline.lineRenderer = rope.GetComponent<LineRenderer>();
            spline.startAnchor = Go("Start", rope.transform, typeof(SplineAnchor));
            spline.startAnchorOutTangent = Go("OutTangent", spline.startAnchor.transform);
            spline.endAnchor = Go("End", rope.transform, typeof(SplineAnchor));
            spline.endAnchorInTangent = Go("InTangent", spline.endAnchor.transform);
            // The flag is kept inactive because it only serves as the template for flagPrefab.
            GameObject flag = Go("Flag", rope.transform, typeof(MeshRenderer));
            flag.SetActive(false);
            spline.flagPrefab = flag.Add<BuntingFlag>();
            spline.flagMaterials = new[] { new Material(Shader.Find("Standard")) { name = "FlagRed" }, new Material(Shader.Find("Standard")) { name = "FlagBlue" } };
            return spline;
        }

        // The pump stands in free play (no task of its own); balloons are placed on the plane z = 1.5.
        static BalloonSpawner BuildPump(Vector3 pos, Camera cam, CameraCanvasScroller scroller)
        {
            BalloonSpawner pump = Add<BalloonSpawner>("BalloonPump");
            pump.transform.position = pos;
            pump.viewCamera = cam;
            pump.cameraCanvasScroller = scroller;
            pump.pumpBalloonHolder = Go("PumpBalloonHolder", pump.transform);
            // Solid takes a world position, so passing pos centres the trigger area on the pump
            // itself.
            pump.pumpBalloonCollider = Solid<BoxCollider>("PumpBalloonArea", pump.transform, pos, new Vector3(0.9f, 0.9f, 0.9f));
            pump.pumpBalloonCollider.isTrigger = true;
            // The pump model sits 1 unit below the balloon holder.
            Go("Pump", pump.transform, typeof(MeshRenderer)).transform.localPosition = new Vector3(0f, -1f, 0f);
            pump.balloonHolder = Go("Balloons");
            pump.balloonPrefabs = new PartyBalloon[2];
            pump.balloonDefaultRotations = new Vector3[2];
            for (int i = 0; i < 2; i++)
            {
                // Balloons are created unparented, then made prefabs with a 0.3 trigger sphere.
                GameObject balloon = Go("Balloon" + (i + 1), null, typeof(MeshRenderer), typeof(SphereCollider));
                balloon.GetComponent<SphereCollider>().radius = 0.3f;
                balloon.GetComponent<SphereCollider>().isTrigger = true;
                EngineHost.MakePrefab(balloon);
                pump.balloonPrefabs[i] = balloon.Add<PartyBalloon>();
                Flourishes.RandomStart(balloon, "balloon_bob");
            }
            pump.balloonPopSplinePrefabs = new Spline[3];
            for (int i = 0; i < 3; i++)
            {
                Spline path = Add<Spline>("PopPath" + (i + 1));
                for (int a = 0; a < 3; a++)
                {
                    // Anchor a is at ((i - 1) * a, 3a). Path 0 leans left through (0,0), (-1,3),
                    // (-2,6); path 1 rises straight up; path 2 mirrors path 0 to the right.
                    Go("Anchor" + a, path.transform, typeof(SplineAnchor)).transform.localPosition = new Vector3((i - 1) * a, 3f * a, 0f);
                }
                EngineHost.MakePrefab(path.gameObject);
                pump.balloonPopSplinePrefabs[i] = path;
            }
            return pump;
        }
    }
}
