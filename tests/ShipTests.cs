/*
 * Plays through the Ship scene with the same simulated host. Open boots, loads the scene, checks
 * that it starts in the intro cutscene and runs Location.CutsceneLength plus eight seconds before
 * returning the ShipScreen. Tests tap tasks by screen point, drag between named hotspots, and read
 * audio through Playing and Count: live AudioObjects and exact lines recorded by EngineHost.
 * tasks[0] is cast or treated as the sail repair, tasks[1] as the deck repair, and payoff as
 * SailingPayoff. The sailing test first chains both repairs to unlock that payoff.
 */
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class ShipTests
    {
        // Boots, opens Ship and waits past the intro cutscene and the camera pan.
        static ShipScreen Open()
        {
            Harness.Boot();
            SceneManager.LoadScene("Ship");
            EngineHost.Step();
            // The cutscene check must come one step after LoadScene, before the long wait moves
            // the screen on.
            Assert.Equal(GameScreen.GameState.Cutscene, Object.FindObjectOfType<ShipScreen>().gameState);
            EngineHost.RunSeconds(Location.CutsceneLength + 8f);
            return Object.FindObjectOfType<ShipScreen>();
        }

        static Vector2 At(string name)
        {
            return Commands.ScreenPointOf(name);
        }

        static void Drag(string from, string to, float seconds = 0.5f)
        {
            Commands.Drag(At(from), At(to), seconds);
        }

        /// <summary>
        /// Returns the last playing object for the id that is not stopping, or null when there is
        /// none. Assert.Null on it therefore means stopped or fading out.
        /// </summary>
        static AudioObject Playing(string id)
        {
            return AudioController.GetPlayingAudioObjects(id).LastOrDefault(a => !a.IsStopping);
        }

        /// <summary>
        /// Counts recorded lines equal to the given text, so callers must pass the exact log line.
        /// </summary>
        static int Count(string line)
        {
            return EngineHost.Records.Count(r => r == line);
        }

        static void Stitch(int patch)
        {
            for (int i = 1; i <= 4; i++)
            {
                // i % 4 + 1 maps 1..4 to 2, 3, 4, 1, so the four drags are 1→2, 2→3, 3→4 and 4→1,
                // closing the patch outline.
                Drag("Patch" + patch + "Hotspot" + i, "Patch" + patch + "Hotspot" + (i % 4 + 1));
            }
        }

        [Fact]
        public void ShipPlaysAmbienceGullsAndRocksAndItsTasksSetTheAmbience()
        {
            ShipScreen ship = Open();
            Assert.Equal(GameScreen.GameState.Stage, ship.gameState);
            // At the start every deck hole's spray is on, and two water spout plays are logged.
            Assert.IsType<DeckRepairTask>(ship.tasks[1]);
            Assert.True(ship.tasks[1].GetComponentsInChildren<DeckRepairHole>().All(h => h.waterSprayPS.gameObject.activeSelf));
            Assert.Equal(2, Count("[audio] play pirate_water_spout_01"));
            Assert.Equal(1f, Playing("pirate_ambience_sea").volume);
            Assert.Equal(1f, Playing("pirate_ambience_boat").volume);

            AudioObject gull = Playing("seagull_ambience");
            // The gull is fully 3D (spatialBlend 1) and placed within ±10 on x. Over 20 s it must
            // be replayed between 4 and 40 times.
            Assert.Equal(1f, gull.GetComponent<AudioSource>().spatialBlend);
            Assert.InRange(gull.transform.position.x, -10f, 10f);
            int gulls = Count("[audio] play seagull_ambience");
            EngineHost.RunSeconds(20f);
            Assert.InRange(Count("[audio] play seagull_ambience") - gulls, 4, 40);

            Transform model = GameObject.Find("ShipModel").transform;
            // The ship model's rotation changes within half a second, which shows the rocking.
            Quaternion rock = model.rotation;
            EngineHost.RunSeconds(0.5f);
            Assert.NotEqual(rock, model.rotation);

            // Starting a task lowers the sea over 0.25 s and restarts the boat loop at half volume.
            Commands.Tap(At("SailRepairTask"));
            // 0.1 s before the task's startTaskDelay the boat loop is still at full volume. Six
            // frames on, the sea is partway, between 0.26 and 0.99.
            EngineHost.RunSeconds(ship.tasks[0].startTaskDelay - 0.1f);
            Assert.Equal(1f, Playing("pirate_ambience_boat").volume);
            EngineHost.Step(6);
            Assert.InRange(Playing("pirate_ambience_sea").volume, 0.26f, 0.99f);
            EngineHost.RunSeconds(0.3f);
            // After 0.3 s more the sea sits at 0.25 and the boat at 0.5, from a second play of the
            // boat loop.
            Assert.Equal(0.25f, Playing("pirate_ambience_sea").volume);
            Assert.Equal(0.5f, Playing("pirate_ambience_boat").volume);
            Assert.Equal(2, Count("[audio] play pirate_ambience_boat"));
        }

        [Fact]
        public void SailPatchesAreStitchedInTurnAndTheTaskCompletes()
        {
            ShipScreen ship = Open();
            var task = (SailRepairTask)ship.tasks[0];
            // The starting camera position is kept for the final check after the pan up.
            Vector3 home = task.taskCamera.transform.localPosition;
            Commands.Tap(At("SailRepairTask"));
            EngineHost.RunSeconds(3.5f);
            HotspotPuzzle first = task.hotspotPuzzles[0];
            // After 3.5 s the camera is at the first puzzle's cameraPos, only that puzzle is
            // active, and the hand helper is showing.
            Assert.Equal(first.cameraPos, task.taskCamera.transform.localPosition);
            Assert.True(first.gameObject.activeSelf && !task.hotspotPuzzles[1].gameObject.activeSelf);
            Assert.True(task.handHelper.IsActive());

            // A touch begun away from every hotspot draws nothing, even when it reaches one.
            Vector2 a = At("Patch1Hotspot1"), c = At("Patch1Hotspot3");
            // The touch starts at the midpoint between hotspots 1 and 3 and ends on hotspot 2. No
            // link forms and no click sound plays.
            Commands.Drag((a + c) * 0.5f, At("Patch1Hotspot2"), 0.5f);
            Assert.False(first.hotspots[0].IsConnectedToHotspot(first.hotspots[1]));
            Assert.Equal(0, Count("[audio] play pirate_sail_node_click"));

            // A press starts a line whose end follows the finger; a non-neighbour does not join and a release drops it.
            EngineHost.SetMouse(a, true);
            EngineHost.Step();
            EngineHost.SetMouse((a + c) * 0.5f, true);
            EngineHost.Step();
            SailRepairUserLineSpline line = first.userLineSplines[0];
            Assert.True(line.gameObject.activeSelf);
            // Both sides are cast to Vector2 so that only x and y of the line end are compared
            // with the finger's world point from the UI camera.
            Assert.Equal((Vector2)first.uiCamera.ScreenToWorldPoint((a + c) * 0.5f), (Vector2)line.endAnchor.position);
            Commands.Drag(a, c, 0.5f);
            Assert.False(line.gameObject.activeSelf);
            Assert.Equal(2, Count("[audio] play pirate_sail_node_click"));

            // Joining a neighbour keeps the line and goes on drawing from it; a hotspot with two links hides.
            Drag("Patch1Hotspot1", "Patch1Hotspot2");
            Assert.True(line.gameObject.activeSelf);
            Assert.False(task.handHelper.IsActive());
            Drag("Patch1Hotspot2", "Patch1Hotspot3");
            EngineHost.RunSeconds(0.8f);
            // After 1→2 and 2→3, hotspot 2 has two links and has faded to alpha 0 by 0.8 s, while
            // hotspot 1, with one link, stays opaque.
            Assert.Equal(0f, first.hotspots[1].GetComponent<UnityEngine.UI.Image>().color.a);
            Assert.Equal(1f, first.hotspots[0].GetComponent<UnityEngine.UI.Image>().color.a);
            Drag("Patch1Hotspot2", "Patch1Hotspot1");
            // Redrawing the existing 2→1 link does not activate a third line.
            Assert.False(first.userLineSplines[2].gameObject.activeSelf);
            Drag("Patch1Hotspot3", "Patch1Hotspot4");
            // The fix sound plays only on the drag that closes the loop, 4→1.
            Assert.Equal(0, Count("[audio] play pirate_sail_fix_01"));
            Drag("Patch1Hotspot4", "Patch1Hotspot1");
            Assert.Equal(1, Count("[audio] play pirate_sail_fix_01"));
            EngineHost.RunSeconds(0.8f);
            // 0.8 s after closing, the patch is at full scale and both the user line and the
            // dotted guide have faded to alpha 0.
            Assert.Equal(Vector3.one, first.sailPatchTransform.localScale);
            Assert.Equal(0f, line.lineRenderer.material.color.a);
            Assert.Equal(0f, first.dottedLineTransform.GetComponent<Renderer>().material.color.a);

            EngineHost.RunSeconds(1.5f);
            // 1.5 s later the camera has moved to the second puzzle, and the hand helper stays
            // off.
            Assert.Equal(task.hotspotPuzzles[1].cameraPos, task.taskCamera.transform.localPosition);
            Assert.False(task.handHelper.IsActive());
            Stitch(2);
            EngineHost.RunSeconds(2f);
            Stitch(3);
            // The third patch plays fix_03 and the big sting once each.
            Assert.Equal(1, Count("[audio] play pirate_sail_fix_03"));
            Assert.Equal(1, Count("[audio] play music_big_sting"));
            EngineHost.RunSeconds(4.1f);
            // 4.1 s after the last patch the camera sits cameraPanUpDistanceY above the saved
            // home. Completion follows about 2 s later, returning to Stage and hiding the sail UI.
            Assert.Equal(home + new Vector3(0f, task.cameraPanUpDistanceY, 0f), task.taskCamera.transform.localPosition);
            Assert.False(task.completed);
            EngineHost.RunSeconds(2f);
            Assert.True(task.completed);
            Assert.Equal(GameScreen.GameState.Stage, ship.gameState);
            Assert.False(task.sailRepairUIRoot.activeSelf);
        }

        [Fact]
        public void DeckHolesArePluggedByDraggedPartsAndTheTaskCompletes()
        {
            ShipScreen ship = Open();
            var task = (DeckRepairTask)ship.tasks[1];
            DeckRepairHole hole1 = task.deckRepairHoles[0], hole2 = task.deckRepairHoles[1];
            DeckRepairPart lid = task.deckRepairParts[0], planks = task.deckRepairParts[1];
            Commands.Tap(At("DeckRepairTask"));
            EngineHost.RunSeconds(2f);
            // During the deck task the sea ambience is lowered to 0.25.
            Assert.Equal(0.25f, Playing("pirate_ambience_sea").volume);
            Vector3 floor = lid.transform.position;

            // Over a hole the spray stops and the hover sound plays; leaving shows it again; a far release goes back.
            Vector2 start = At("BinLid"), over = At("DeckHole1");
            // Pressing on the lid picks it up: the pick-up sound plays once and the task Happo's
            // BoneLookAt turns to the lid.
            EngineHost.SetMouse(start, true);
            EngineHost.Step();
            Assert.Equal(1, Count("[audio] play pirate_water_lid_pick_up"));
            Assert.Equal(lid.transform, task.taskHappoPrefabController.GetComponent<BoneLookAt>().GetLookAtTarget());
            // Thirty held steps carry the lid onto hole 1. After 0.5 s the spray is off and the
            // hover sound is live.
            for (int i = 1; i <= 30; i++)
            {
                EngineHost.SetMouse(Vector2.Lerp(start, over, i / 30f), true);
                EngineHost.Step();
            }
            EngineHost.RunSeconds(0.5f);
            Assert.False(hole1.waterSprayPS.gameObject.activeSelf);
            Assert.NotNull(Playing("pirate_water_plug_hover"));
            for (int i = 1; i <= 30; i++)
            {
                // Thirty held steps carry the lid back. The spray returns and the hover sound
                // stops.
                EngineHost.SetMouse(Vector2.Lerp(over, start, i / 30f), true);
                EngineHost.Step();
            }
            Assert.True(hole1.waterSprayPS.gameObject.activeSelf);
            Assert.Null(Playing("pirate_water_plug_hover"));
            // Released away from any hole, the lid is not placed and returns to within 0.01 units
            // of its starting point in 1 s.
            EngineHost.SetMouse(start, false);
            EngineHost.RunSeconds(1f);
            Assert.False(lid.IsPlacedCorrectly());
            Assert.True(Vector3.Distance(floor, lid.transform.position) < 0.01f);

            // A 2 s drag onto hole 1 repairs it, places the lid and shows its nails. After 1 s the
            // lid rests 0.26 units above the hole.
            Drag("BinLid", "DeckHole1", 2f);
            Assert.True(hole1.IsRepaired() && lid.IsPlacedCorrectly() && lid.nailsModel.activeSelf);
            Assert.Equal(1, Count("[audio] play pirate_water_plug"));
            EngineHost.RunSeconds(1f);
            Assert.Equal(hole1.transform.position + new Vector3(0f, 0.26f, 0f), lid.transform.position);
            Assert.False(hole1.waterSprayPS.gameObject.activeSelf);

            // The closest hole is plugged already: the planks go back to the floor.
            Drag("Planks", "DeckHole1", 2f);
            // The planks dropped on the already plugged hole are not placed. A second drag onto
            // hole 2 repairs it.
            Assert.False(planks.IsPlacedCorrectly());
            EngineHost.RunSeconds(1f);
            Drag("Planks", "DeckHole2", 2f);
            Assert.True(hole2.IsRepaired());
            Assert.Equal(1, Count("[audio] play music_snare_resolution_sting"));
            // Completion lands between 1.9 and 2.1 s after the last plug.
            EngineHost.RunSeconds(1.9f);
            Assert.False(task.completed);
            EngineHost.RunSeconds(0.2f);
            Assert.True(task.completed);
            EngineHost.RunSeconds(0.3f);
            // After completion the sea settles at 0.5 and the boat at 1, and the placed lid has
            // been reparented under placedDeckRepairPartsHolder.
            Assert.Equal(0.5f, Playing("pirate_ambience_sea").volume);
            Assert.Equal(1f, Playing("pirate_ambience_boat").volume);
            Assert.Equal(lid.transform.parent, task.placedDeckRepairPartsHolder);
        }

        [Fact]
        public void SailingIsSteeredAndFiredAndArrivesAtTheExitCutscene()
        {
            ShipScreen ship = Open();
            var payoff = (SailingPayoff)ship.payoff;
            Commands.Tap(At("SailRepairTask"));
            EngineHost.RunSeconds(3.5f);
            // Each patch gets 2 s, then 5 s lets the sail task finish before the deck task is
            // opened.
            for (int p = 1; p <= 3; p++)
            {
                Stitch(p);
                EngineHost.RunSeconds(2f);
            }
            EngineHost.RunSeconds(5f);
            Commands.Tap(At("DeckRepairTask"));
            EngineHost.RunSeconds(2f);
            Drag("BinLid", "DeckHole1", 2f);
            Drag("Planks", "DeckHole2", 2f);
            EngineHost.RunSeconds(2.5f);
            // Once both repairs are done the payoff is available. After 5 s the screen is in
            // PrePayoff with the wheel base at its set position, the hook hidden and scrolling
            // enabled.
            Assert.True(ship.IsPayoffAvailable());
            EngineHost.RunSeconds(5f);
            Assert.Equal(GameScreen.GameState.PrePayoff, ship.gameState);
            Assert.True(payoff.mainSteeringWheelBaseTransform.gameObject.activeSelf);
            Assert.Equal(new Vector3(-4.62f, 3.19f, -0.04f), payoff.mainSteeringWheelBaseTransform.localPosition);
            Assert.False(payoff.mainSteeringWheelHookTransform.gameObject.activeSelf);
            Assert.True(ship.cameraCanvasScroller.IsUserInputEnabled());

            Commands.Tap(At("SteeringWheelBase"));
            // The tap on the wheel base switches to Payoff at once.
            Assert.Equal(GameScreen.GameState.Payoff, ship.gameState);
            EngineHost.RunSeconds(payoff.startTaskDelay);
            // After startTaskDelay the wheel is reparented under Prop_Ctrl and the Happo under the
            // ship holder.
            Assert.Equal("Prop_Ctrl", payoff.steeringWheelTransform.parent.name);
            Assert.Equal(payoff.shipHolderTransform, payoff.taskHappoPrefabController.transform.parent);
            Animator happo = payoff.taskHappoPrefabController.GetAnimator();

            Transform root = payoff.ship.shipRoot;
            EngineHost.SetMouse(new Vector2(300f, 540f), true);
            // Holding at x 300 for 3 s drives the ship root to −maxLocalPosX, yawed to between 352
            // and 355 degrees, with only turn_left set.
            EngineHost.RunSeconds(3f);
            Assert.Equal(-payoff.ship.maxLocalPosX, root.localPosition.x);
            Assert.InRange(root.localEulerAngles.y, 352f, 355f);
            Assert.True(happo.GetBool("turn_left") && !happo.GetBool("turn_right"));
            EngineHost.SetMouse(new Vector2(1600f, 540f), true);
            // Holding at x 1600 switches to turn_right and moves off the limit within 0.5 s.
            // Releasing clears turn_right within two frames.
            EngineHost.RunSeconds(0.5f);
            Assert.True(happo.GetBool("turn_right") && !happo.GetBool("turn_left"));
            Assert.True(root.localPosition.x > -payoff.ship.maxLocalPosX);
            EngineHost.SetMouse(new Vector2(1600f, 540f), false);
            EngineHost.Step(2);
            Assert.False(happo.GetBool("turn_right"));

            // A tap on a cannon fires it along its path to the sea; a second tap within 1.1 s does not.
            float x = root.localPosition.x;
            Commands.Tap(At("CannonLeft"));
            Assert.Equal(1, Count("[audio] play pirate_cannon_fire"));
            Assert.True(payoff.cannonLeft.cannonBall.activeSelf);
            Assert.NotEqual(payoff.cannonLeft.transform.localPosition, new Vector3(-1.6f, 3.5f, 6f));
            Assert.True(root.localPosition.x >= x);
            Commands.Tap(At("CannonLeft"));
            // The second tap comes before the 1.1 s cooldown, so the fire count stays 1.
            Assert.Equal(1, Count("[audio] play pirate_cannon_fire"));
            EngineHost.RunSeconds(1f);
            // After 1 s the ball is hidden at the sea height seaPosY and one splash has played.
            // Both cannons can then fire again, for three fires in all.
            Assert.False(payoff.cannonLeft.cannonBall.activeSelf);
            Assert.Equal(1, Count("[audio] play pirate_cannon_splash"));
            Assert.Equal(payoff.cannonLeft.seaPosY, payoff.cannonLeft.cannonBall.transform.position.y, 2);
            Commands.Tap(At("CannonLeft"));
            Commands.Tap(At("CannonRight"));
            Assert.Equal(3, Count("[audio] play pirate_cannon_fire"));

            // Arrival falls within the 4 s that follow this wait of sailDuration minus 8 s.
            EngineHost.RunSeconds(payoff.sailDuration - 8f);
            Assert.Equal(GameScreen.GameState.Payoff, ship.gameState);
            EngineHost.RunSeconds(4f);
            Assert.Equal(GameScreen.GameState.ExitCutscene, ship.gameState);
            // The exit cutscene replaces the payoff and logs the ship_sailing completion.
            Assert.True(ship.shipExitCutsceneRoot.activeSelf && !payoff.gameObject.activeSelf);
            Assert.True(Harness.Logged("[analytics] TrackAction completed_task task_name=ship_sailing"));
            EngineHost.RunSeconds(4.5f);
            // 4.5 s into the exit cutscene the camera has reached a fixed point. 5 s later Main is
            // loaded and Ship is unloaded.
            Assert.Equal(new Vector3(-3.3f, 2.3f, -7.4f), ship.exitCutsceneCamera.transform.localPosition);
            EngineHost.RunSeconds(5f);
            Assert.True(SceneManager.GetSceneByName("Main").isLoaded);
            Assert.False(SceneManager.GetSceneByName("Ship").isLoaded);
        }

        [Fact]
        public void LeavingATaskEarlyStopsItsMusicAndTheSceneMusicPlaysAgain()
        {
            ShipScreen ship = Open();
            // Deck task: left once its music plays, then within half a second of opening.
            foreach (float stay in new[] { 1f, 0.2f })
            {
                Commands.Tap(At("DeckRepairTask"));
                // Each pass waits startTaskDelay plus the stay, then presses Escape and checks
                // tense music stopped and beach music playing.
                EngineHost.RunSeconds(ship.tasks[1].startTaskDelay + stay);
                EngineHost.PressKey(KeyCode.Escape);
                EngineHost.RunSeconds(1f);
                Assert.Null(Playing("music_tense"));
                Assert.NotNull(Playing("music_beach"));
            }
            // Only one tense play is logged over both passes, so the short stay left before the
            // deck music started.
            Assert.Equal(1, Count("[audio] play music_tense"));
            // Sail task, left once its music plays.
            Commands.Tap(At("SailRepairTask"));
            EngineHost.RunSeconds(ship.tasks[0].startTaskDelay + 1f);
            // The sail task's music is music_menu_02; Escape stops it and the beach music resumes.
            Assert.NotNull(Playing("music_menu_02"));
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunSeconds(1f);
            Assert.Null(Playing("music_menu_02"));
            Assert.NotNull(Playing("music_beach"));
        }

        [Fact]
        public void SailingLeftByBackDoesNotArriveLater()
        {
            Harness.Boot();
            // Both flags are set after Boot and before LoadScene, so the scene starts with the
            // cutscene skipped and the payoff unlocked.
            GameConfig.skipCutscene = true;
            GameConfig.instantUnlockPayoff = true;
            SceneManager.LoadScene("Ship");
            EngineHost.RunSeconds(5f);
            ShipScreen ship = Object.FindObjectOfType<ShipScreen>();
            // Calls Begin on the payoff directly, and after startTaskDelay plus 2 s checks that it
            // is enabled.
            ship.payoff.Begin();
            EngineHost.RunSeconds(ship.payoff.startTaskDelay + 2f);
            Assert.True(ship.payoff.enabled);
            EngineHost.PressKey(KeyCode.Escape);
            // After Escape, waiting a full sailDuration must leave the screen in PrePayoff with no
            // exception lines recorded.
            EngineHost.RunSeconds(((SailingPayoff)ship.payoff).sailDuration);
            Assert.Equal(GameScreen.GameState.PrePayoff, ship.gameState);
            Assert.DoesNotContain(EngineHost.Records, r => r.StartsWith("[exception]"));
        }
    }
}
