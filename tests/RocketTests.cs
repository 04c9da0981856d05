/*
 * Exercises the Rocket scene and its stand-alone flying scene. Load boots with seen_gdpr_popup
 * stored and the cutscene skipped, stores a blue cone colour, loads Rocket and runs two frames
 * before returning the RocketScreen. Unlock begins and completes each screen task in turn, and
 * Launch builds on Unlock by waiting for the door and tapping the rocket, so the helpers are
 * called in that order. Tap here runs simulated time after each tap, and Near compares
 * orientations by angle.
 */
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class RocketTests
    {
        static RocketScreen Load()
        {
            Harness.Boot(1, ("seen_gdpr_popup", 1));
            GameConfig.skipCutscene = true;
            // The cone colour is stored before the scene loads; the painting test then reads
            // rocketDefaultColour there.
            SettingsModule.Instance.rocketConeColour = Color.blue;
            SceneManager.LoadScene("Rocket");
            EngineHost.Step(2);
            return Object.FindObjectOfType<RocketScreen>();
        }

        /// <summary>
        /// Unlike the prototype tests' helper, each tap is followed by the given run time, so
        /// callers pass a task's start delay plus a margin.
        /// </summary>
        static void Tap(string name, float wait)
        {
            Commands.Tap(Commands.ScreenPointOf(name));
            EngineHost.RunSeconds(wait);
        }

        /// <summary>
        /// Compares by the angle between the two rotations, under one degree, so equivalent Euler
        /// forms such as 0 and 360 degrees still match.
        /// </summary>
        static bool Near(Quaternion a, Vector3 euler)
        {
            return Quaternion.Angle(a, Quaternion.Euler(euler)) < 1f;
        }

        // Both tasks run and complete, which unlocks the payoff.
        static void Unlock(RocketScreen screen)
        {
            foreach (Task task in screen.tasks)
            {
                task.Begin();
                // Each task gets its own start delay plus 0.2 s before Complete, and one frame
                // after it before the next task begins.
                EngineHost.RunSeconds(task.startTaskDelay + 0.2f);
                task.Complete();
                EngineHost.Step();
            }
        }

        // After the door has opened, a tap on the rocket launches it and the flight begins.
        static RocketFlyingPayoff Launch(RocketScreen screen)
        {
            Unlock(screen);
            // 3.7 s is the door-opening wait; the launch tap then gets the payoff's start delay
            // plus half a second.
            EngineHost.RunSeconds(3.7f);
            Tap("LaunchRocketTap", screen.payoff.startTaskDelay + 0.5f);
            return (RocketFlyingPayoff)screen.payoff;
        }

        [Fact]
        public void UnlockOpensTheDoorAndStartingThePayoffLaunchesTheRocket()
        {
            RocketScreen screen = Load();
            Unlock(screen);
            // With both tasks done, scroll input is off while the door opens; after 3.7 s the door
            // must stand at 35 degrees about x, with input and the picker back on.
            Assert.False(screen.cameraCanvasScroller.IsUserInputEnabled());
            EngineHost.RunSeconds(3.7f);
            Assert.True(Near(screen.animatedRocketDoor.transform.localRotation, new Vector3(35f, 0f, 0f)));
            Assert.True(screen.cameraCanvasScroller.IsUserInputEnabled() && screen.picker.enabled);

            // Times add up after the tap. At 3.3 s the screen is in Payoff with the door at −90
            // and every happo turning; 4.0 s shows lift-off, 7.5 s the settled camera and rising
            // rocket, and 9.5 s the active flying payoff.
            Tap("LaunchRocketTap", 3.3f);
            Assert.Equal(GameScreen.GameState.Payoff, screen.gameState);
            Assert.True(Near(screen.animatedRocketDoor.transform.localRotation, new Vector3(-90f, 0f, 0f)));
            Assert.All(screen.happos, h => Assert.True(h.attractAnimator.GetBool("turn_180")));
            EngineHost.RunSeconds(0.7f);
            // By then the task happo prefab must sit at local height 2 to two places. The engine
            // particles must be playing and the camera off its rest height of 1.2, which shows it
            // shaking.
            Assert.Equal(2f, screen.payoff.taskHappoPrefabController.transform.localPosition.y, 2);
            Assert.True(screen.rocketEnginePS.isPlaying);
            Assert.True(Harness.Logged("[audio] play rocket_lift_off"));
            Assert.NotEqual(1.2f, screen.mainCamera.transform.localPosition.y);
            // A shake started during this one ends at the same rest position.
            screen.cameraShake.ShakeCamera(0.5f);
            EngineHost.RunSeconds(3.5f);
            // Exact equality: once the shakes end, the camera is back at exactly 1.2.
            Assert.Equal(1.2f, screen.mainCamera.transform.localPosition.y);
            Vector3 rocket = screen.launchRocket.transform.position;
            // The rocket rises with x and z held exactly at 2.5 and 2, so lift-off moves it only
            // along y.
            Assert.True(rocket.y > 1f && rocket.x == 2.5f && rocket.z == 2f);
            EngineHost.RunSeconds(2f);
            var payoff = (RocketFlyingPayoff)screen.payoff;
            Assert.True(payoff.gameObject.activeInHierarchy && payoff.rocket.enabled && payoff.taskCamera.gameObject.activeInHierarchy);
            Assert.True(Harness.Logged("[audio] play music_space"));
        }

        [Fact]
        public void RadarDishAndRemoteControlAnimateTheirObjects()
        {
            RocketScreen screen = Load();
            RadarDish dish = Object.FindObjectOfType<RadarDish>();
            // After its tap no task becomes active. The UFO shows more than a unit from its path's
            // start, the dish has turned, and 3 s later the UFO is hidden again.
            Tap("RadarDish", 2.5f);
            Assert.Null(screen.activeTask);
            Assert.True(dish.ufoTransform.gameObject.activeSelf);
            Assert.True(Vector3.Distance(dish.ufoTransform.position, dish.ufoSplinePath.GetPosition(0f)) > 1f);
            Assert.False(Near(dish.radarRotateTransform.localRotation, Vector3.zero));
            Assert.True(Harness.Logged("[audio] play rocket_dish"));
            EngineHost.RunSeconds(3f);
            Assert.False(dish.ufoTransform.gameObject.activeSelf);

            RemoteControlProp remote = Object.FindObjectOfType<RemoteControlProp>();
            // Given as the picker's drop hands it on (a drop through the picker is the location frame's job).
            Assert.True(screen.happos[0].TryInteract(remote));
            EngineHost.RunSeconds(1f);
            // Array.Find returns the first active vehicle or null, so the remote must have
            // switched one on.
            RCVehicle vehicle = System.Array.Find(remote.vehicles, v => v.gameObject.activeSelf);
            Assert.NotNull(vehicle);
            Assert.True(vehicle.animator.GetBool("drive"));
            Assert.True(Harness.Logged("[audio] play rocket_radio_control_on"));
            Assert.True(screen.happos[0].attractAnimator.GetBool("prop_loop_01_looping"));
            // After 8.5 s in all, the vehicle is off and the happo's loop flag is cleared.
            EngineHost.RunSeconds(7.5f);
            Assert.False(vehicle.gameObject.activeSelf);
            Assert.False(screen.happos[0].attractAnimator.GetBool("prop_loop_01_looping"));
        }

        static RocketRepairTask BeginRepair(RocketScreen screen)
        {
            // tasks[0] is cast to RocketRepairTask, so the repair task must be first in the
            // screen's list.
            Tap("RepairTask", screen.tasks[0].startTaskDelay + 0.5f);
            return (RocketRepairTask)screen.tasks[0];
        }

        static void DragPlug(float pixels)
        {
            // Drags along x only from the plug's current screen point, then runs half a second
            // more so any return of the plug has finished before checks.
            Vector2 plug = Commands.ScreenPointOf("Plug");
            Commands.Drag(plug, plug + new Vector2(pixels, 0f), 0.5f);
            EngineHost.RunSeconds(0.5f);
        }

        [Fact]
        public void RepairingPlugLeverAndDialCompletesThePanelAndOpensTheHatch()
        {
            RocketScreen screen = Load();
            RocketRepairTask task = BeginRepair(screen);
            Assert.True(task.enabled);
            // 450 pixels seats the plug. Lever and dial follow, and each of the three parts must
            // have logged its own panel tone.
            DragPlug(450f);
            Tap("Lever", 0.5f);
            Tap("Dial", 0.5f);
            Assert.True(task.plug.IsDone() && task.switchButton.IsOn() && task.dial.IsOn());
            Assert.Equal(Color.green, task.dial.lightRenderer.material.color);
            foreach (string tone in new[] { "rocket_panel_tone_01", "rocket_panel_tone_02", "rocket_panel_tone_03" })
            {
                Assert.True(Harness.Logged("[audio] play " + tone));
            }
            // A second lever tap must leave the switch on, so once set it stays set.
            Tap("Lever", 0.5f);
            Assert.True(task.switchButton.IsOn());
            // 1.2 s later the task is complete, the hatch has swung to (−90, 0, 100) and the
            // screen is back in Stage.
            EngineHost.RunSeconds(1.2f);
            Assert.True(task.completed);
            Assert.True(Near(task.controlHatch.transform.localRotation, new Vector3(-90f, 0f, 100f)));
            Assert.True(Harness.Logged("[audio] play music_descending_sting"));
            Assert.Equal(GameScreen.GameState.Stage, screen.gameState);
        }

        [Fact]
        public void AnEarlyReleaseRetractsThePlugAndTheWiresFlowOnlyInOrder()
        {
            RocketRepairTask task = BeginRepair(Load());
            Vector3 start = task.plug.transform.localPosition;
            // Each wire's flow is read as its material's texture offset along x, so a changing
            // value means the wire is moving.
            float Offset(int wire) => task.wireMeshRenderers[wire].material.mainTextureOffset.x;
            // Dial and lever are set before the plug, the reverse of the order in the first repair
            // test.
            Tap("Dial", 0.5f);
            Tap("Lever", 0.5f);
            float before = Offset(2);
            // A 150 pixel drag is too short: the plug is not done and returns exactly to its
            // start. Wire 2 stays still, and wire 0 must show a non-zero offset.
            DragPlug(150f);
            Assert.False(task.plug.IsDone());
            Assert.Equal(start, task.plug.transform.localPosition);
            Assert.Equal(before, Offset(2));
            Assert.NotEqual(0f, Offset(0));
            DragPlug(450f);
            float[] flowing = { Offset(1), Offset(2), Offset(3) };
            EngineHost.RunSeconds(0.3f);
            // Once the plug is seated, wires 1 to 3 all move within 0.3 s; flowing[w − 1] holds
            // wire w, so wire 1 is read from flowing[0].
            Assert.All(new[] { 1, 2, 3 }, w => Assert.NotEqual(flowing[w - 1], Offset(w)));
        }

        [Fact]
        public void PaintingTheConeRedColoursEveryRocketAndTheSettings()
        {
            RocketScreen screen = Load();
            Color grey = SettingsModule.Instance.rocketDefaultColour;
            // Read after Load, the stored cone colour must equal rocketDefaultColour even though
            // Load stored blue before the scene loaded.
            Assert.Equal(grey, SettingsModule.Instance.rocketConeColour);
            var task = (PaintRocketTask)screen.tasks[1];
            Tap("PaintTask", task.startTaskDelay + 0.5f);
            Tap("PaintPot1", 0.2f);
            // PaintPot1 is paintPots[0], and picking it reparents the brush model under that pot.
            Assert.Equal(task.paintPotSelector.paintPots[0].transform, task.paintPotSelector.brushModel.transform.parent);
            Tap("RocketCone", 0.2f);
            // The same indices are checked on all three rocket models: index 0 turns red from the
            // cone tap and index 3 keeps the default. Only the stored cone colour changes, not the
            // body colour.
            foreach (MeshRenderer[] set in new[] { task.rocketMeshRenderers, task.payoffRocketMeshRenderers, task.payoffCutsceneRocketMeshRenderers })
            {
                Assert.Equal(Color.red, set[0].material.GetColor("_Color"));
                Assert.Equal(grey, set[3].material.GetColor("_Color"));
            }
            Assert.Equal(Color.red, SettingsModule.Instance.rocketConeColour);
            Assert.Equal(grey, SettingsModule.Instance.rocketBodyColour);
            Assert.True(Harness.Logged("[audio] play rocket_paint_tip"));
            Tap("CompleteButton", 0.5f);
            Assert.True(task.completed);
        }

        [Fact]
        public void HoldingSteersTheRocketAndCompleteExitsToMain()
        {
            RocketScreen screen = Load();
            RocketFlyingPayoff payoff = Launch(screen);
            Rigidbody2D body = payoff.rocket.GetComponent<Rigidbody2D>();
            // Right after launch the rocket climbs on its own, faster than 1 upward and with no
            // sideways drift.
            Assert.True(body.velocity.y > 1f && Mathf.Abs(body.velocity.x) < 0.01f);

            // (1900, 1070) lies (940, 530) from the centre point (960, 540). The velocity must
            // follow that direction within 5 degrees, at a speed of 13 to 15.
            EngineHost.SetMouse(new Vector2(1900f, 1070f), true);
            EngineHost.RunSeconds(2f);
            Assert.True(payoff.rocket.hasMoved);
            Assert.InRange(body.velocity.magnitude, 13f, 15f);
            Assert.InRange(Vector2.Angle(body.velocity, new Vector2(940f, 530f)), 0f, 5f);
            // 90 is subtracted so that straight-up velocity, whose atan2 is 90, maps to rotation z
            // 0.
            float heading = Mathf.Atan2(body.velocity.y, body.velocity.x) * Mathf.Rad2Deg - 90f;
            Assert.True(Near(payoff.rocket.transform.rotation, new Vector3(0f, 0f, heading)));
            EngineHost.SetMouse(new Vector2(1900f, 1070f), false);
            EngineHost.RunSeconds(0.5f);
            // Half a second after release the speed has dropped below 2.
            Assert.True(body.velocity.magnitude < 2f);

            Vector3 bounds = payoff.worldBounds.size;
            // Placed one unit past worldBounds' right half-width, the rocket must come out left of
            // x 0 after one frame; for a width of 20 that start is x 11.
            payoff.rocket.transform.localPosition = new Vector3(bounds.x * 0.5f + 1f, 0f, 0f);
            EngineHost.Step();
            Assert.True(payoff.rocket.transform.localPosition.x < 0f);

            AlienUFORotator ufo = Object.FindObjectOfType<AlienUFORotator>();
            Commands.Hold(new Vector2(1900f, 540f), 1f);
            // The rocket is moved straight onto the UFO after a right-side hold. The impact sound
            // is matched by prefix, so any sound whose name begins rocket_impact counts.
            payoff.rocket.transform.position = ufo.transform.position;
            EngineHost.RunSeconds(0.5f);
            Assert.Contains(EngineHost.Records, r => r.StartsWith("[audio] play rocket_impact"));
            Assert.False(Near(ufo.ufoTransform.localRotation, Vector3.zero));

            EngineHost.RunSeconds(3f);
            Assert.True(screen.completeButton.gameObject.activeInHierarchy);
            Tap("CompleteButton", 1f);
            // Complete switches to the exit cutscene and hides the payoff; five more seconds bring
            // Main in.
            Assert.True(screen.rocketExitCutsceneRoot.activeSelf && !payoff.gameObject.activeSelf);
            Assert.True(Harness.Logged("[audio] play music_superhero_sting"));
            EngineHost.RunSeconds(5f);
            Assert.True(SceneManager.GetSceneByName("Main").isLoaded);
        }

        [Fact]
        public void ThePayoffBackButtonLoadsMain()
        {
            Launch(Load());
            Tap("PayoffBackButton", 3f);
            Assert.True(SceneManager.GetSceneByName("Main").isLoaded);
        }

        [Fact]
        public void RocketFlyingTaskWrapsTheRocketUnderItsCameraAndBackLoadsMain()
        {
            Harness.Boot();
            new Commands().Run("scene TestRocketFlying");
            var task = Object.FindObjectOfType<RocketFlyingTask>();
            // Three seconds of holding on the right leave the rocket between x −29 and −5, with
            // the task camera exactly over it at z −10.
            Commands.Hold(new Vector2(1900f, 540f), 3f);
            Vector3 rocket = task.rocket.transform.position;
            Assert.InRange(rocket.x, -29f, -5f);
            Assert.Equal(new Vector3(rocket.x, rocket.y, -10f), task.taskCamera.transform.position);
            Tap("BackButton", 3f);
            Assert.True(SceneManager.GetSceneByName("Main").isLoaded);
        }

        [Fact]
        public void LeavingTheRepairPanelEarlyStopsItsMusicAndTheSceneMusicPlaysAgain()
        {
            RocketScreen screen = Load();
            // Left once its music plays, then within half a second of opening.
            foreach (float stay in new[] { 1f, 0.2f })
            {
                Tap("RepairTask", screen.tasks[0].startTaskDelay + stay);
                EngineHost.PressKey(KeyCode.Escape);
                EngineHost.RunSeconds(1f);
                Assert.False(AudioController.IsPlaying("music_electro"));
                Assert.Contains(AudioController.GetPlayingAudioObjects("music_menu_03"), a => !a.IsStopping);
            }
        }
    }
}
