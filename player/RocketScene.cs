/*
 * Assembles the Rocket location in code: Build creates the location and its RocketScreen, lays out
 * the launch pad, then wires the flying payoff, the control-panel repair task, the paint task and
 * the props before calling Location.Finish. The order inside Build matters. The launch rocket must
 * exist first, because the door, engine particles, control hatch, payoff tap box, attract animator
 * and boarded character all hang off it. Payoff must run before Paint, because it creates
 * payoff.rocket.rocketModel and screen.rocketExitCutsceneRoot, which Paint parents its payoff and
 * cutscene rocket parts under. Box, View and Path are the shared helpers for hit boxes, task views
 * and splines.
 */
using Pixelplacement;
using UnityEngine;

namespace Player
{
    // The Rocket location scene: the launch pad with its radar dish and remote-control prop, the control-panel
    // repair and paint tasks (their views 50 units below the stage), and the space-flight payoff (100 units
    // above) with its exit cutscene.
    public static class RocketScene
    {
        /// <summary>
        /// Shared offsets: View adds Below to every task view and task camera, and Payoff moves the
        /// payoff to SpaceView and places its UFO path relative to it.
        /// </summary>
        public static readonly Vector3 Below = new Vector3(0f, -50f, 0f), SpaceView = new Vector3(0f, 100f, 0f);
        /// <summary>
        /// The array length sets the pot count in Paint, and its order sets each pot's tint. Pot i
        /// sits at x -1.5 + i, so the four pots land at -1.5, -0.5, 0.5 and 1.5, centred on the
        /// view.
        /// </summary>
        public static readonly Color[] PotColours = { Color.red, Color.blue, Color.yellow, Color.green };
        /// <summary>
        /// Paint names rocket part i from this array. Its four entries line up with the
        /// four-element collider and renderer arrays and the places positions built there.
        /// </summary>
        public static readonly string[] RocketParts = { "Cone", "Door", "Fins", "Body" };

        public static void Build()
        {
            Location loc = Location.Build<RocketScreen>("rocket", HappoType.Luna);
            // The cast holds because Location.Build was given RocketScreen as its screen type.
            var screen = (RocketScreen)loc.Screen;
            loc.Controller.Declare("rocket_wave_180", AnimatorControllerParameterType.Trigger);
            // The cutscene root this flag relies on is created inside Payoff, not here.
            screen.hasExitCutscene = true;

            // The launch pad: the rocket with its door, support, engine particles and the boarded character.
            Transform pad = Player.Build.Go("LaunchPad").transform;
            // The pad stands at x 2.5, the same x that loc.Payoff is given for the payoff box.
            pad.position = new Vector3(2.5f, 0f, 2f);
            // The launch rocket is created before any task or payoff because several of them
            // parent objects under its transform.
            screen.launchRocket = Player.Build.Go("LaunchRocket", pad);
            screen.animatedRocketDoor = Player.Build.Go("RocketDoor", screen.launchRocket.transform);
            screen.animatedRocketDoor.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
            // No parent is passed, so the support stands on its own at world (4, 0, 2), 1.5 to the
            // right of the pad, and does not move with the rocket.
            screen.animatedRocketSupport = Player.Build.Go("RocketSupport");
            screen.animatedRocketSupport.transform.position = new Vector3(4f, 0f, 2f);
            screen.rocketEnginePS = Player.Build.Add<ParticleSystem>("RocketEnginePS", screen.launchRocket.transform);
            // CameraShake is added to the main camera itself, so whatever it shakes is the
            // screen's own view.
            screen.cameraShake = screen.mainCamera.gameObject.AddComponent<CameraShake>();

            // Payoff runs first so that Paint can attach renderers to the payoff rocket model and
            // the cutscene root. Repair's return value is not kept, because the task is reached
            // through the location.
            RocketFlyingPayoff payoff = Payoff(loc, screen);
            Repair(loc, screen);
            Paint(loc, screen, payoff);
            Props(loc, screen);
            loc.Finish();
        }

        // A box the task camera can hit, with a renderer whose material the jobs colour.
        static MeshRenderer Box(string name, Transform parent, Vector3 localPos, Vector3 size)
        {
            GameObject go = Player.Build.Go(name, parent);
            go.transform.localPosition = localPos;
            // Each caller sets the collider size explicitly; for example, the plug gets a 0.3
            // cube. The renderer is returned so callers can reach the GameObject through
            // .gameObject.
            go.AddComponent<BoxCollider>().size = size;
            return go.AddComponent<MeshRenderer>();
        }

        // The task's own view, under the task and 50 units below the stage, with its camera 3 in front.
        static Transform View(Task task)
        {
            Transform view = Player.Build.Go(task.name + " View", task.transform).transform;
            // Both positions are local to the task, so they follow wherever loc.Task placed it.
            // The view ends up at local (0, -48.5, 0) and the camera at (0, -48.5, -3).
            view.localPosition = Below + new Vector3(0f, 1.5f, 0f);
            task.taskCamera.transform.localPosition = Below + new Vector3(0f, 1.5f, -3f);
            return view;
        }

        /// <summary>
        /// Builds the control-panel view: four wire renderers, then a plug, a lever and a dial that
        /// each share the task and have their own light.
        /// </summary>
        static RocketRepairTask Repair(Location loc, RocketScreen screen)
        {
            var task = loc.Task<RocketRepairTask>("RepairTask", -5f, -2.5f, "repair_control_panel");
            // The hatch goes on the launch rocket, not in the view, so it stays on the stage
            // beside the pad.
            task.controlHatch = Player.Build.Go("ControlHatch", screen.launchRocket.transform);
            task.repairControlPanel = View(task).gameObject;
            Transform panel = task.repairControlPanel.transform;
            task.wireMeshRenderers = new MeshRenderer[4];
            for (int i = 0; i < 4; i++)
            {
                // The wires are named Wire1 to Wire4; the array index is one less than the number
                // in the name.
                task.wireMeshRenderers[i] = Player.Build.Add<MeshRenderer>("Wire" + (i + 1), panel);
            }
            task.plug = Box("Plug", panel, new Vector3(-1.5f, 0f, 0f), new Vector3(0.3f, 0.3f, 0.3f)).gameObject.AddComponent<RocketRepairPlug>();
            // The target (-0.9, 0, 0) lies 0.6 to the right of the plug's start at x -1.5, toward
            // the lever at x 0.
            task.plug.targetPos = new Vector3(-0.9f, 0f, 0f);
            task.plug.cableScaler = Player.Build.Go("PlugCable", panel).transform;
            // The lever sits at the panel centre with a box twice as tall as it is wide. Its on
            // rotation is -60 about z, while the dial's is -90.
            task.switchButton = Box("Lever", panel, new Vector3(0f, 0f, 0f), new Vector3(0.3f, 0.6f, 0.3f)).gameObject.AddComponent<RocketRepairSwitch>();
            task.switchButton.onRot = new Vector3(0f, 0f, -60f);
            task.dial = Box("Dial", panel, new Vector3(1.5f, 0f, 0f), new Vector3(0.4f, 0.4f, 0.3f)).gameObject.AddComponent<RocketRepairDial>();
            task.dial.onRot = new Vector3(0f, 0f, -90f);
            // The chained assignment gives all three controls the same RocketRepairTask reference.
            task.plug.repairTask = task.switchButton.repairTask = task.dial.repairTask = task;
            // The lights are children of the panel, not of the controls they belong to.
            task.plug.lightRenderer = Player.Build.Add<MeshRenderer>("PlugLight", panel);
            task.switchButton.lightRenderer = Player.Build.Add<MeshRenderer>("LeverLight", panel);
            task.dial.lightRenderer = Player.Build.Add<MeshRenderer>("DialLight", panel);
            return task;
        }

        /// <summary>
        /// Builds the paint view: one pot per PotColours entry under a selector, four paintable
        /// rocket parts, and matching renderers on the payoff rocket and the exit-cutscene rocket.
        /// </summary>
        static PaintRocketTask Paint(Location loc, RocketScreen screen, RocketFlyingPayoff payoff)
        {
            var task = loc.Task<PaintRocketTask>("PaintTask", 5.5f, 2.5f, "paint_rocket");
            Transform view = View(task);
            var selector = Player.Build.Add<PaintPotSelector>("PaintPotSelector", view);
            // The selector is given the task camera, the camera that looks at this view.
            selector.viewCamera = task.taskCamera;
            selector.brushModel = Player.Build.Go("Brush", selector.transform);
            selector.paintPots = new PaintPot[PotColours.Length];
            for (int i = 0; i < PotColours.Length; i++)
            {
                // The pots sit 1 unit below the view centre, in a row under the rocket parts.
                GameObject pot = Box("PaintPot" + (i + 1), selector.transform, new Vector3(-1.5f + i, -1f, 0f), new Vector3(0.4f, 0.4f, 0.4f)).gameObject;
                // The tint goes on a child renderer named Paint. The pot's own renderer, returned
                // by Box, keeps its default material.
                Player.Build.Add<MeshRenderer>("Paint", pot.transform).material.color = PotColours[i];
                selector.paintPots[i] = pot.AddComponent<PaintPot>();
            }
            task.paintPotSelector = selector;
            // These four arrays run in parallel. Index i is the same part (Cone, Door, Fins, Body)
            // in the task view, the payoff rocket and the cutscene rocket.
            task.rocketColliders = new Collider[4];
            task.rocketMeshRenderers = new MeshRenderer[4];
            task.payoffRocketMeshRenderers = new MeshRenderer[4];
            task.payoffCutsceneRocketMeshRenderers = new MeshRenderer[4];
            // Part positions by index: the cone is on top at y 1, the door 0.2 in front at y 0.4,
            // the fins 0.6 to the left at y -0.2, and the body at centre height -0.2.
            Vector3[] places = { new Vector3(0f, 1f, 0f), new Vector3(0f, 0.4f, -0.2f), new Vector3(-0.6f, -0.2f, 0f), new Vector3(0f, -0.2f, 0f) };
            for (int i = 0; i < 4; i++)
            {
                MeshRenderer part = Box("Rocket" + RocketParts[i], view, places[i], new Vector3(0.4f, 0.4f, 0.2f));
                task.rocketMeshRenderers[i] = part;
                task.rocketColliders[i] = part.GetComponent<Collider>();
                // This depends on Payoff having already set payoff.rocket.rocketModel.
                task.payoffRocketMeshRenderers[i] = Player.Build.Add<MeshRenderer>(RocketParts[i], payoff.rocket.rocketModel.transform);
                task.payoffCutsceneRocketMeshRenderers[i] = Player.Build.Add<MeshRenderer>(RocketParts[i], screen.rocketExitCutsceneRoot.transform);
            }
            return task;
        }

        static RocketFlyingPayoff Payoff(Location loc, RocketScreen screen)
        {
            // Builds the space flight: tap targets on the pad, the physics rocket with its boarded
            // character, world bounds, a UFO on a path, a spinning planet and its clone, and the
            // exit-cutscene root.
            var payoff = loc.Payoff<RocketFlyingPayoff>("RocketFlyingPayoff", 2.5f, 0f, "rocket_flying");
            // Tapped, dropped on and attracting on the launch pad while the payoff itself (hidden until it
            // starts) is out in space.
            payoff.GetComponent<BoxCollider>().enabled = false;
            // One trigger box is both the tap collider and the drop target. It is 3 in front of
            // the launch rocket and centred 0.8 up, so its 1.6 height starts at the rocket's base.
            payoff.tapCollider = payoff.targetCollider = Box("LaunchRocketTap", screen.launchRocket.transform, new Vector3(0f, 0.8f, -3f), new Vector3(1.2f, 1.6f, 2f)).GetComponent<Collider>();
            payoff.tapCollider.isTrigger = true;
            // Passing false keeps the animator's local pose, so it takes up the same offset under
            // the launch rocket.
            payoff.attractAnimator.transform.SetParent(screen.launchRocket.transform, false);
            payoff.taskHappoPrefabController = loc.Character("RocketHappo", screen.launchRocket.transform, Vector3.zero, HappoType.Party, typeof(BoneLookAt));
            // This character is created at the payoff root and moved into the rocket model further
            // down, once that model exists.
            payoff.rocketMinigameHappo = loc.Character("RocketMinigameHappo", payoff.transform, Vector3.zero, HappoType.Party);
            payoff.startTaskDelay = 9f;
            // Moving the payoff to SpaceView carries its task camera with it, so the camera ends
            // up 20 behind the space scene.
            payoff.transform.position = SpaceView;
            payoff.taskCamera.transform.localPosition = new Vector3(0f, 0f, -20f);
            // The background camera gets the same 20-unit pull-back as the task camera. Its depth
            // of -1 makes Unity draw it before cameras with higher depth, and it starts inactive.
            payoff.backgroundCamera = Player.Build.Camera("SpaceBackgroundCamera", SpaceView + new Vector3(0f, 0f, -20f), false, payoff.transform);
            payoff.backgroundCamera.depth = -1f;
            payoff.backgroundCamera.gameObject.SetActive(false);
            // The launch rocket is the one object listed to disable for the payoff.
            payoff.objectsToDisableForPayoff = new[] { screen.launchRocket };
            // The flight has its own back button, shown with the payoff; the screen's Back is hidden in tasks.
            payoff.hasBackButton = false;
            // The button goes on a canvas created under the payoff, 150 by 150 at (-860, 440), and
            // calls payoff.BackButtonPressed.
            Player.Build.Button("PayoffBackButton", Player.Build.Canvas("PayoffCanvas", payoff.transform, 1).transform, new Vector2(-860f, 440f), payoff.BackButtonPressed, 150f, 150f);

            GameObject rocket = Player.Build.Go("Rocket", payoff.transform);
            // A gravity scale of zero stops the 2D physics rocket from falling.
            rocket.AddComponent<Rigidbody2D>().gravityScale = 0f;
            rocket.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
            payoff.rocket = rocket.AddComponent<Rocket>();
            payoff.rocket.rocketModel = Player.Build.Go("RocketModel", rocket.transform);
            payoff.rocket.boostPS = Player.Build.Add<ParticleSystem>("BoostPS", rocket.transform);
            payoff.rocketMinigameHappo.transform.SetParent(payoff.rocket.rocketModel.transform, false);
            payoff.worldBounds = Player.Build.Add<BoxCollider>("WorldBounds", payoff.transform);
            // The bounds are 60 by 40 and set as a trigger; the planet clone below reads their x
            // size.
            payoff.worldBounds.size = new Vector3(60f, 40f, 1f);
            payoff.worldBounds.isTrigger = true;

            // An alien UFO loops its path through space and spins when the rocket hits it; a planet turns,
            // and its clone one world-width along shows it across the wrap.
            GameObject ufo = Player.Build.Go("AlienUFO", payoff.transform);
            ufo.AddComponent<BoxCollider2D>().size = new Vector2(2f, 1f);
            ufo.AddComponent<AlienUFORotator>().ufoTransform = Player.Build.Go("AlienUFOModel", ufo.transform).transform;
            var ufoPath = Player.Build.Add<UFOPathController>("UFOPath", payoff.transform);
            ufoPath.ufoTransform = ufo.transform;
            // Path subtracts the payoff's position, here SpaceView, so the anchors become local
            // (-10, 8, 0), (0, 12, 0) and (10, 8, 0): an arc that peaks 12 above the payoff.
            ufoPath.movementPath = Path("AlienUFOPath", payoff.transform, SpaceView + new Vector3(-10f, 8f, 0f), SpaceView + new Vector3(0f, 12f, 0f), SpaceView + new Vector3(10f, 8f, 0f));
            GameObject planet = Player.Build.Go("Planet", payoff.transform);
            planet.transform.localPosition = new Vector3(-15f, -8f, 5f);
            Player.Build.Add<PlanetRotator>("PlanetModel", planet.transform).rotateSpeedY = 10f;
            var clone = Player.Build.Add<PlanetClone>("PlanetClone", payoff.transform);
            Player.Build.Go("PlanetCloneModel", clone.transform);
            clone.planetToCopy = planet.transform;
            // The offset reads worldBounds.size.x, which is 60, so resizing the bounds moves the
            // clone with them.
            clone.positionOffset = new Vector2(payoff.worldBounds.size.x, 0f);

            // The cutscene root has no parent, and its camera is placed at (0, 200, -10), away
            // from both the stage and space. The root starts inactive.
            screen.rocketExitCutsceneRoot = Player.Build.Go("RocketExitCutscene");
            Player.Build.Camera("ExitCutsceneCamera", new Vector3(0f, 200f, -10f), false, screen.rocketExitCutsceneRoot.transform);
            screen.rocketExitCutsceneRoot.SetActive(false);
            return payoff;
        }

        // The radar dish (a tap spins it and flies a UFO along its spline) and the remote control, whose
        // vehicles drive a path around the character holding it.
        static void Props(Location loc, RocketScreen screen)
        {
            // On a mast, above the repair task's box that stands between it and the camera.
            var dish = Box("RadarDish", null, new Vector3(-7f, 3f, 2f), new Vector3(1.5f, 2f, 1f)).gameObject.AddComponent<RadarDish>();
            dish.viewCamera = screen.mainCamera;
            dish.radarRotateTransform = Player.Build.Go("RadarRotate", dish.transform).transform;
            dish.ufoTransform = Player.Build.Go("RadarUFO").transform;
            // With a null parent Path uses the points unchanged. The path starts 1 above the dish
            // centre and climbs away from it.
            dish.ufoSplinePath = Path("RadarUFOPath", null, new Vector3(-7f, 4f, 2f), new Vector3(-4f, 7f, 6f), new Vector3(2f, 10f, 10f));
            dish.ufoSplinePath.followers = new[] { new SplineFollower { target = dish.ufoTransform } };

            // The prop is placed at -4, plays prop_loop_01, and gets an empty string for its other
            // sound.
            var remote = loc.Prop<RemoteControlProp>("RemoteControl", -4f, "prop_loop_01", string.Empty);
            remote.isLoopingAnimation = true;
            remote.vehicles = new RCVehicle[2];
            for (int i = 0; i < 2; i++)
            {
                // Vehicle 0 is the truck and vehicle 1 is the plane.
                var vehicle = Player.Build.Add<RCVehicle>(i == 0 ? "RCTruck" : "RCPlane");
                vehicle.animator = vehicle.gameObject.AddComponent<Animator>();
                vehicle.animator.runtimeAnimatorController = Location.Animator("rc_vehicle", "drive");
                vehicle.useLocalSplinePath = true;
                // Each path is a ring of radius 1 around the origin. For i = 0 it is flat; for i =
                // 1 the front and back points rise by 0.5, so the plane's loop tilts.
                vehicle.splinePaths = new[] { Path("RCPath" + i, null, new Vector3(1f, 0f, 0f), new Vector3(0f, 0.5f * i, 1f), new Vector3(-1f, 0f, 0f), new Vector3(0f, 0.5f * i, -1f)) };
                // Both vehicles start hidden.
                vehicle.gameObject.SetActive(false);
                remote.vehicles[i] = vehicle;
            }
        }

        /// <summary>
        /// Builds a spline under parent with one anchor per point. Points are given in world terms
        /// and shifted by the parent's world position; the parent's rotation and scale are not
        /// undone. For example, (-10, 108, 0) under a parent at (0, 100, 0) becomes (-10, 8, 0).
        /// </summary>
        static Spline Path(string name, Transform parent, params Vector3[] points)
        {
            var spline = Player.Build.Add<Spline>(name, parent);
            foreach (Vector3 p in points)
            {
                Player.Build.Add<SplineAnchor>("Anchor", spline.transform).transform.localPosition = p - (parent != null ? parent.position : Vector3.zero);
            }
            return spline;
        }
    }
}
