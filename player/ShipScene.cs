/*
 * Builds the Ship location in code: Build creates the location and its ShipScreen and declares the
 * two turn parameters. It then adds the rocking ship model, gulls and a looping water ripple,
 * builds the sail repair task, the deck repair task and the sailing payoff, and calls Finish. The
 * exit cutscene root is built only after Finish, 160 ahead along z, and left inactive. The Spline
 * and Plane helpers build anchored splines and hidden trigger planes. The builders only wire
 * fields on components whose behaviour lives elsewhere.
 */
using Pixelplacement;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    // The Ship location scene: the shared frame on a rocking ship with gulls, the sail stitching task (x -2), the
    // deck repair task (x 3), the sailing payoff (its wheel drops in at x -4.62) and the exit cutscene far ahead.
    public static class ShipScene
    {
        public static void Build()
        {
            Location loc = Location.Build<ShipScreen>("ship", HappoType.Captain);
            var screen = (ShipScreen)loc.Screen;
            screen.hasExitCutscene = true;
            // Declare returns the controller, so both parameters are declared in one chain with
            // the same second argument, 0.
            loc.Controller.Declare("turn_left", 0).Declare("turn_right", 0);

            var ship = Player.Build.Add<ShipOscillation>("ShipModel");
            ship.gameObject.AddComponent<MeshRenderer>();
            // The rocking is set through ShipOscillation's fields: a vertical amount of 0.05 at
            // speed 1, and rotation amounts of 1 about x and 1.5 about z at frequency 0.6.
            ship.moveAmountY = 0.05f;
            ship.moveSpeedY = 1f;
            ship.rotateAmount = new Vector3(1f, 0f, 1.5f);
            ship.rotateFrequency = 0.6f;
            var gulls = Player.Build.Add<SeagullAmbience>("Seagulls");
            gulls.posY = 5f;
            gulls.posZ = 6f;
            var ripple = Player.Build.Add<WaterRipple>("WaterRipple");
            // The ripple sits 3 below the stage and 8 behind it. Its three sprites start at zero
            // scale.
            ripple.transform.position = new Vector3(0f, -3f, 8f);
            ripple.sprites = new SpriteRenderer[3];
            for (int i = 0; i < 3; i++)
            {
                ripple.sprites[i] = Player.Build.Add<SpriteRenderer>("Ripple" + i, ripple.transform);
                ripple.sprites[i].transform.localScale = Vector3.zero;
            }
            var waves = ripple.gameObject.AddComponent<Animation>();
            // The clip is made by Flourishes.Clip, set to loop, and played immediately during the
            // build.
            waves.clip = Flourishes.Clip("ripple_waves", 5f, "PlayRipple", 0.5f, 0f);
            waves.clip.wrapMode = WrapMode.Loop;
            waves.Play();

            SailRepair(loc, loc.Task<SailRepairTask>("SailRepairTask", -2f, -2f, "sail_repair"));
            DeckRepair(loc, loc.Task<DeckRepairTask>("DeckRepairTask", 3f, 3f, "deck_repair", new Vector3(1.8f, 0f, 2.2f)));
            Sailing(loc, loc.Payoff<SailingPayoff>("SailingPayoff", 0f, -4.62f, "sailing", Vector3.zero));
            loc.Finish();

            screen.shipExitCutsceneRoot = Player.Build.Go("ShipExitCutscene");
            screen.shipExitCutsceneRoot.transform.position = new Vector3(0f, 0f, 160f);
            // The camera is placed in the cutscene root's local space. With the root at z 160 it
            // ends up at world (-1.5, 1.5, 156), and depth 2 draws it after lower-depth cameras.
            screen.exitCutsceneCamera = Player.Build.Camera("ExitCutsceneCamera", Vector3.zero, false, screen.shipExitCutsceneRoot.transform);
            screen.exitCutsceneCamera.transform.localPosition = new Vector3(-1.5f, 1.5f, -4f);
            screen.exitCutsceneCamera.depth = 2f;
            screen.shipExitCutsceneRoot.SetActive(false);
        }

        // Three patches up the sail; a screen-space canvas seen by an orthographic UI camera holds each patch's ring of
        // four hotspots ("Patch1Hotspot1".."Patch3Hotspot4", clockwise from top left) and its four line splines.
        static void SailRepair(Location loc, SailRepairTask task)
        {
            Transform t = task.transform;
            // The task camera stands 1.5 up and 4 back from the task.
            task.taskCamera.transform.localPosition = new Vector3(0f, 1.5f, -4f);
            task.skybox = Player.Build.Go("SailSkybox", t).transform;
            task.handHelperCamera = Player.Build.Camera("HandHelperCamera", Vector3.zero, false, t);
            task.handHelperCamera.gameObject.SetActive(false);
            task.sailRepairUIRoot = Player.Build.Go("SailRepairUI", t);
            // The UI camera is orthographic, sits 50 above the stage, and has depth 3, so it draws
            // after lower-depth cameras.
            Camera uiCamera = Player.Build.Camera("SailRepairUICamera", new Vector3(0f, 50f, -10f), false, task.sailRepairUIRoot.transform);
            uiCamera.orthographic = true;
            uiCamera.depth = 3f;
            Canvas canvas = Player.Build.Canvas("SailRepairCanvas", task.sailRepairUIRoot.transform);
            // The canvas is drawn through the UI camera at plane distance 10.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = uiCamera;
            canvas.planeDistance = 10f;
            // Clockwise from top left, the corners of a 500 by 300 rectangle. Hotspot i + 1 of
            // each patch is placed on corners[i].
            var corners = new[] { new Vector2(-250f, 150f), new Vector2(250f, 150f), new Vector2(250f, -150f), new Vector2(-250f, -150f) };
            task.hotspotPuzzles = new HotspotPuzzle[3];
            for (int p = 0; p < 3; p++)
            {
                string name = "Patch" + (p + 1);
                var puzzle = Player.Build.Stretch(name, canvas.transform).gameObject.AddComponent<HotspotPuzzle>();
                puzzle.uiCamera = uiCamera;
                // Patch p gets camera position (-1 + p, 2.5 + 0.6p, -3): patch 1 at (-1, 2.5, -3),
                // patch 2 at (0, 3.1, -3) and patch 3 at (1, 3.7, -3). Each sail patch stands 3 in
                // front of its camera point.
                puzzle.cameraPos = new Vector3(-1f + p, 2.5f + 0.6f * p, -3f);
                puzzle.sailPatchTransform = Player.Build.Add<MeshRenderer>(name + "Sail", t).transform;
                puzzle.sailPatchTransform.localPosition = puzzle.cameraPos + new Vector3(0f, 0f, 3f);
                puzzle.dottedLineTransform = Player.Build.Add<MeshRenderer>(name + "Template", puzzle.sailPatchTransform).transform;
                puzzle.hotspots = new SailPatchHotspot[4];
                puzzle.userLineSplines = new SailRepairUserLineSpline[4];
                for (int i = 0; i < 4; i++)
                {
                    // Each hotspot is a 120 by 120 Image rect with a SailPatchHotspot added to it.
                    puzzle.hotspots[i] = Player.Build.Rect(name + "Hotspot" + (i + 1), puzzle.transform, corners[i], new Vector2(120f, 120f), typeof(Image)).gameObject.AddComponent<SailPatchHotspot>();
                    var line = Player.Build.Add<SailRepairUserLineSpline>(name + "Line" + (i + 1), puzzle.transform);
                    line.lineRenderer = line.gameObject.AddComponent<LineRenderer>();
                    line.endAnchor = Player.Build.Go("End", line.transform).transform;
                    // The user lines start inactive, as do each puzzle and the whole UI root
                    // below.
                    line.gameObject.SetActive(false);
                    puzzle.userLineSplines[i] = line;
                }
                puzzle.gameObject.SetActive(false);
                task.hotspotPuzzles[p] = puzzle;
            }
            task.sailRepairUIRoot.SetActive(false);
        }

        // Two leaking holes on the deck and two parts on the floor by them, a lid and planks; the task camera looks
        // down on the deck, dragging runs over a ground plane and a back plane.
        static void DeckRepair(Location loc, DeckRepairTask task)
        {
            Transform t = task.transform;
            // The camera stands 3.5 up and 2 back, pitched down 50 degrees onto the deck.
            task.taskCamera.transform.localPosition = new Vector3(0f, 3.5f, -2f);
            task.taskCamera.transform.localEulerAngles = new Vector3(50f, 0f, 0f);
            // The picker shares this look-at component through picker.happoBoneLookAt further
            // down.
            BoneLookAt look = task.taskHappoPrefabController.gameObject.AddComponent<BoneLookAt>();
            look.bone = task.taskHappoPrefabController.activePrefabChild.lookAtBone.transform;
            task.deckRepairPartsHolder = Player.Build.Go("DeckRepairParts", t).transform;
            task.placedDeckRepairPartsHolder = Player.Build.Go("PlacedDeckRepairParts", t).transform;
            // Hole i and part i share an index: part 0 is the bin lid and part 1 the planks.
            var holes = new[] { new Vector3(-0.8f, 0f, 1.6f), new Vector3(0.8f, 0f, 2.2f) };
            var parts = new[] { new Vector3(-1.6f, 0.05f, 0.4f), new Vector3(1.2f, 0.05f, 0.3f) };
            task.deckRepairHoles = new DeckRepairHole[2];
            task.deckRepairParts = new DeckRepairPart[2];
            for (int i = 0; i < 2; i++)
            {
                var hole = Player.Build.Add<DeckRepairHole>("DeckHole" + (i + 1), t);
                hole.transform.localPosition = holes[i];
                var trigger = hole.gameObject.AddComponent<BoxCollider>();
                trigger.size = new Vector3(0.6f, 0.6f, 0.6f);
                // The holes are triggers, so the parts do not collide with them physically.
                trigger.isTrigger = true;
                hole.waterSprayPS = Player.Build.Add<ParticleSystem>("WaterSpray", hole.transform);
                task.deckRepairHoles[i] = hole;
                var part = Player.Build.Add<DeckRepairPart>(i == 0 ? "BinLid" : "Planks", task.deckRepairPartsHolder);
                part.type = i == 0 ? DeckRepairPart.DeckRepairPartType.DustbinLid : DeckRepairPart.DeckRepairPartType.WoodenPlanks;
                part.transform.localPosition = parts[i];
                part.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.1f, 0.5f);
                // The kinematic body gives each part a Rigidbody without letting physics move it.
                part.gameObject.AddComponent<Rigidbody>().isKinematic = true;
                part.nailsModel = Player.Build.Go("Nails", part.transform);
                task.deckRepairParts[i] = part;
            }
            var picker = Player.Build.Add<DeckRepairPicker>("DeckRepairPicker", t);
            // The picker starts inactive and is stored on the task.
            picker.gameObject.SetActive(false);
            picker.deckRepairTask = task;
            picker.raycastCamera = task.taskCamera;
            picker.happoBoneLookAt = look;
            // The ground plane's top sits at y 0, just under the parts resting at 0.05. The back
            // plane stands at z 3.55, behind the farthest hole at z 2.2.
            picker.groundPlane = Plane("GroundPlane", t, new Vector3(0f, -0.05f, 1.5f), new Vector3(8f, 0.1f, 4f));
            picker.backPlane = Plane("BackPlane", t, new Vector3(0f, 2f, 3.55f), new Vector3(10f, 6f, 0.1f));
            // The picker also gets the back plane of the location's own picker.
            picker.sceneBackPlane = loc.Picker.backPlane;
            task.deckRepairPicker = picker;
        }

        /// <summary>
        /// Builds an invisible drag surface. It goes on Unity's built-in Ignore Raycast layer,
        /// which raycasts with the default mask skip. It is a trigger and starts inactive.
        /// </summary>
        static BoxCollider Plane(string name, Transform parent, Vector3 localPos, Vector3 size)
        {
            var box = Player.Build.Add<BoxCollider>(name, parent);
            box.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            box.transform.localPosition = localPos;
            box.size = size;
            box.isTrigger = true;
            box.gameObject.SetActive(false);
            return box;
        }

        // The wheel (its box the payoff's tap and drop target, its animator the attract) waits under the deck, 3.19
        // below its resting place; the sailing ship rides a spline node 100 ahead from z 40, seen from behind.
        static void Sailing(Location loc, SailingPayoff payoff)
        {
            Transform t = payoff.transform;
            // The payoff's own box is switched off; the wheel's box below takes over tapping and
            // dropping.
            payoff.GetComponent<BoxCollider>().enabled = false;
            Transform deck = Player.Build.Go("WheelDeck", t).transform;
            // The deck is lowered 3.19, and the wheel's local y of +3.19 cancels it, so the wheel
            // rests at the payoff's height and x -4.62.
            deck.localPosition = new Vector3(0f, -3.19f, 0f);
            Transform wheel = payoff.mainSteeringWheelBaseTransform = Player.Build.Go("SteeringWheelBase", deck).transform;
            wheel.localPosition = new Vector3(-4.62f, 3.19f, -0.04f);
            var box = wheel.gameObject.AddComponent<BoxCollider>();
            // A box centred 0.6 up with height 1.2 starts at the wheel base and rises 1.2 above
            // it.
            box.center = new Vector3(0f, 0.6f, -0.5f);
            box.size = new Vector3(1f, 1.2f, 1f);
            box.isTrigger = true;
            payoff.tapCollider = payoff.targetCollider = box;
            payoff.attractAnimator = wheel.gameObject.AddComponent<Animator>();
            payoff.attractAnimator.runtimeAnimatorController = Location.Animator("attract", "attract");
            payoff.mainSteeringWheelHookTransform = Player.Build.Go("SteeringWheelHook", wheel).transform;
            payoff.mainSteeringWheelHookTransform.localPosition = new Vector3(0f, 1.6f, 0f);
            payoff.steeringWheelTransform = Player.Build.Go("SteeringWheel", wheel).transform;
            payoff.steeringWheelTransform.localPosition = new Vector3(0f, 0.8f, 0f);

            // This Spline helper sets anchors as local positions without any parent offset. The
            // path runs 100 units, from z 40 to z 140, at the deck's -3.19 height.
            payoff.shipMovementSpline = Spline("ShipMovementSpline", t, new Vector3(0f, -3.19f, 40f), new Vector3(0f, -3.19f, 140f));
            Transform node = payoff.shipMovementNodeTransform = Player.Build.Go("ShipMovementNode", t).transform;
            // The movement node is the spline's one follower.
            payoff.shipMovementSpline.followers = new[] { new SplineFollower { target = node } };
            payoff.ship = node.gameObject.AddComponent<SailingPayoffShip>();
            payoff.ship.shipRoot = payoff.shipHolderTransform = Player.Build.Go("ShipHolder", node).transform;
            payoff.skyboxTransform = Player.Build.Go("SailingSkybox", t).transform;
            // Parenting the camera to the node makes it travel with the ship: 7 up, 5 behind,
            // pitched down 25 degrees.
            payoff.taskCamera.transform.SetParent(node, false);
            payoff.taskCamera.transform.localPosition = new Vector3(0f, 7f, -5f);
            payoff.taskCamera.transform.localEulerAngles = new Vector3(25f, 0f, 0f);
            // The character moves onto the ship holder, so it rides with the node.
            payoff.taskHappoPrefabController.transform.SetParent(payoff.shipHolderTransform, false);
            Transform scenery = Player.Build.Go("Scenery", t).transform;
            // The cannons stand 1.6 to either side of the ship.
            payoff.cannonLeft = Cannon("CannonLeft", payoff, scenery, -1.6f);
            payoff.cannonRight = Cannon("CannonRight", payoff, scenery, 1.6f);
            // The node, and the ship, camera and cannons under it, start inactive.
            node.gameObject.SetActive(false);
        }

        // A cannon on the ship's side pointing outwards (its local +x backwards), its ball path reaching 6 out to sea.
        static ShipCannon Cannon(string name, SailingPayoff payoff, Transform scenery, float x)
        {
            var cannon = Player.Build.Add<ShipCannon>(name, payoff.shipHolderTransform);
            // The cannon is placed under the ship holder, so it rides the spline; its ball goes
            // under the static scenery instead.
            cannon.transform.localPosition = new Vector3(x, 3.5f, 6f);
            // The left cannon keeps rotation 0 and the right is turned 180 about y. The ball path
            // runs along local -x, so it points outward on both sides.
            cannon.transform.localEulerAngles = new Vector3(0f, x < 0f ? 0f : 180f, 0f);
            cannon.touchCollider = cannon.gameObject.AddComponent<BoxCollider>();
            ((BoxCollider)cannon.touchCollider).size = new Vector3(0.8f, 0.6f, 0.8f);
            cannon.viewCamera = payoff.taskCamera;
            cannon.sceneryParent = scenery;
            // With handleFireInput off, the cannon does not handle fire input itself.
            cannon.handleFireInput = false;
            cannon.cannonBall = Player.Build.Go(name + "Ball", scenery);
            // The ball path runs in the cannon's local space from (-0.5, 0.2, 0) to (-6, 0, 0), 6
            // out from the cannon.
            cannon.cannonBallSplinePath = Spline(name + "BallPath", cannon.transform, new Vector3(-0.5f, 0.2f, 0f), new Vector3(-6f, 0f, 0f));
            return Player.Build.Fill(cannon, 1);
        }

        /// <summary>
        /// Unlike RocketScene.Path, this helper uses each point directly as the anchor's local
        /// position under the spline.
        /// </summary>
        static Spline Spline(string name, Transform parent, params Vector3[] anchors)
        {
            var spline = Player.Build.Add<Spline>(name, parent);
            foreach (Vector3 a in anchors)
            {
                Player.Build.Add<SplineAnchor>("Anchor", spline.transform).transform.localPosition = a;
            }
            return spline;
        }
    }
}
