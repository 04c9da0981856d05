/*
 * Drives the Science scene end to end through a simulated engine. Each test boots the harness,
 * loads the scene, advances frames or simulated seconds with EngineHost, and injects taps, drags
 * and held mouse states through Commands. It then checks scene objects, material properties and
 * the lines recorded by Harness and EngineHost. The helpers build on each other: Load sets the
 * cutscene flag before loading, Begin taps a task open and waits past its camera switch, and
 * Unlocked chains Load with two Begin calls to reach the payoff. Most asserts are timed against
 * the seconds run just before them, so changing a RunSeconds value can move a check to the wrong
 * side of an animation.
 */
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class ScienceTests
    {
        /// <summary>
        /// GameConfig.skipCutscene is set after Boot but before LoadScene; the first test shows
        /// that with false the screen starts in Cutscene. The two stepped frames let the scene's
        /// objects exist before FindObjectOfType looks for the ScienceScreen.
        /// </summary>
        static ScienceScreen Load(bool skipCutscene = true)
        {
            Harness.Boot(3);
            GameConfig.skipCutscene = skipCutscene;
            SceneManager.LoadScene("Science");
            EngineHost.Step(2);
            return Object.FindObjectOfType<ScienceScreen>();
        }

        // Opens and completes both tasks, which unlocks the payoff and brings the trolley in.
        static ScienceScreen Unlocked()
        {
            ScienceScreen screen = Load();
            Begin<BeakerTask>(screen).Complete();
            Begin<MixingTask>(screen).Complete();
            // Both tasks done is the precondition for the payoff tests, so this check fails early
            // if either Complete call did not unlock it.
            Assert.Equal(GameScreen.GameState.PrePayoff, screen.gameState);
            return screen;
        }

        /// <summary>
        /// Resolves a named scene object to the screen point that Commands taps and drags use; Tap
        /// below simply taps that point.
        /// </summary>
        static Vector2 At(string name)
        {
            return Commands.ScreenPointOf(name);
        }

        static void Tap(string name)
        {
            Commands.Tap(At(name));
        }

        // Taps the task open and waits past its camera switch.
        static T Begin<T>(ScienceScreen screen) where T : Task
        {
            // FindObjectOfType returns one instance of T, so this assumes one such task in the
            // scene. The tap goes to that object's name, and after the 1.5 s wait the screen's
            // activeTask must be that same instance.
            T task = Object.FindObjectOfType<T>();
            Tap(task.name);
            EngineHost.RunSeconds(1.5f);
            Assert.Same(task, screen.activeTask);
            return task;
        }

        /// <summary>
        /// Reads the shader's _FillAmount from the renderer's material; callers compare it to three
        /// decimals against the beaker's own min or max fill values.
        /// </summary>
        static float Fill(Renderer r)
        {
            return r.material.GetFloat("_FillAmount");
        }

        [Fact]
        public void CutsceneOncePerRunThenMagnetFliesObjectsOntoTheBushAndPropsReactToTaps()
        {
            // The first load in a fresh boot keeps the cutscene, which logs the epic sting.
            // Loading the scene again without a new Boot must start straight in Stage with the
            // mystery music.
            ScienceScreen screen = Load(false);
            Assert.Equal(GameScreen.GameState.Cutscene, screen.gameState);
            Assert.True(Harness.Logged("[audio] play music_epic_sting"));
            SceneManager.LoadScene("Science");
            EngineHost.Step(2);
            screen = Object.FindObjectOfType<ScienceScreen>();
            Assert.Equal(GameScreen.GameState.Stage, screen.gameState);
            Assert.True(Harness.Logged("[audio] play music_game_mystery"));

            var magnet = Object.FindObjectOfType<MagnetTower>();
            // The spoon's resting position is captured before the tap so the fly-out and return
            // can be measured against it.
            GameObject spoon = magnet.attractObjects[0];
            Vector3 rest = spoon.transform.position;
            Transform bush = magnet.bushScaler.transform;
            Tap("MagnetTower");
            // Right after the tap the spoon is visible and more than 3 units left of rest. At 1.2
            // s it is back at rest, and by 2.5 s it is hidden at rest, the bush has been scaled
            // and bush_tap has played.
            Assert.True(spoon.activeSelf);
            Assert.True(spoon.transform.position.x < rest.x - 3f);
            Assert.True(Harness.Logged("[audio] play science_magnet_spoon"));
            EngineHost.RunSeconds(1.2f);
            Assert.Equal(rest, spoon.transform.position);
            EngineHost.RunSeconds(1.3f);
            Assert.False(spoon.activeSelf);
            Assert.Equal(rest, spoon.transform.position);
            Assert.NotEqual(Vector3.one, bush.localScale);
            Assert.True(Harness.Logged("[audio] play bush_tap"));
            // A second tap activates attractObjects[1], so each tap takes the next object in the
            // list.
            Tap("MagnetTower");
            Assert.True(magnet.attractObjects[1].activeSelf);

            Transform globe = GameObject.Find("Globe").transform;
            // The globe is turned away from identity at 0.3 s and back within 0.1 degrees of it by
            // 0.9 s, so the spin settles on its own.
            Tap("Globe");
            EngineHost.RunSeconds(0.3f);
            Assert.NotEqual(Quaternion.identity, globe.rotation);
            EngineHost.RunSeconds(0.6f);
            Assert.True(Quaternion.Angle(Quaternion.identity, globe.rotation) < 0.1f);
        }

        [Fact]
        public void BeakersSnapToTheirOwnAnchorsAndPourAlongTheChainIntoTheResultBeaker()
        {
            ScienceScreen screen = Load();
            var task = Begin<BeakerTask>(screen);
            BeakerBeaker[] beakers = task.beakers;
            // Beaker 1's start position is the target it must glide back to after a wrong drop.
            Vector3 home = beakers[1].transform.position;

            // A beaker dropped on another's anchor glides home.
            Commands.Drag(At("Beaker1"), At("Anchor0"), 1f);
            // A wrong anchor plays the incorrect sound and leaves anchor 0 unset. After 1.5 s
            // beaker 1 is within 0.01 units of home.
            Assert.True(Harness.Logged("[audio] play science_beaker_place_incorrect"));
            Assert.False(task.anchors[0].set);
            EngineHost.RunSeconds(1.5f);
            Assert.True(Vector3.Distance(home, beakers[1].transform.position) < 0.01f);

            // Held over its own anchor the beaker snaps there; the anchor flashes, the free ones show outlines.
            EngineHost.SetMouse(At("Beaker2"), true);
            // The press on Beaker2 and the move onto Anchor2 each get two frames while the button
            // stays down. The snap to the anchor therefore happens while the beaker is still held,
            // before any release.
            EngineHost.Step(2);
            EngineHost.SetMouse(At("Anchor2"), true);
            EngineHost.Step(2);
            Assert.Equal(task.anchors[2].transform.position, task.holder.position);
            Assert.False(task.anchors[2].outline.activeSelf);
            Assert.True(task.anchors[0].outline.activeSelf);
            // About 0.25 s into the hover the emission is no longer white (the flash). After
            // release the anchor is set and its emission is back to white.
            EngineHost.RunSeconds(0.25f);
            Assert.NotEqual(Color.white, task.anchors[2].outlineRenderer.material.GetColor("_EmissionColor"));
            EngineHost.SetMouse(At("Anchor2"), false);
            EngineHost.Step(2);
            Assert.True(task.anchors[2].set);
            Assert.Equal(Color.white, task.anchors[2].outlineRenderer.material.GetColor("_EmissionColor"));

            // 2 waits for 0 and 1; once they are set the chain pours 0 → 1 → 2 and stops at the gap at 3.
            Commands.Drag(At("Beaker0"), At("Anchor0"), 1f);
            Commands.Drag(At("Beaker1"), At("Anchor1"), 1f);
            // Red is logged as soon as beaker 1 lands, so pouring starts once anchors 0 and 1 are
            // filled, even though 2 was set earlier.
            Assert.True(Harness.Logged("[audio] play science_beaker_liquid_red"));
            EngineHost.RunSeconds(0.75f);
            // The pipe texture offset is read at 0.75 s (0.5) and at 1.55 s (1.0), which pins the
            // pipe animation's pace. Beaker 0 has then drained to its minimum fill and the green
            // pour from beaker 1 has begun.
            Assert.Equal(0.5f, task.pipeLiquidRenderers[0].material.GetTextureOffset("_MainTex").x, 2);
            EngineHost.RunSeconds(0.8f);
            Assert.Equal(1f, task.pipeLiquidRenderers[0].material.GetTextureOffset("_MainTex").x, 2);
            Assert.Equal(beakers[0].liquidFillMin, Fill(beakers[0].liquidRenderer), 3);
            Assert.True(Harness.Logged("[audio] play science_beaker_liquid_green"));
            EngineHost.RunSeconds(3f);
            // Three seconds later beaker 1 is connected but beaker 2 is not, and blue never
            // played, because the chain has no beaker at anchor 3.
            Assert.True(beakers[1].IsConnected());
            Assert.False(beakers[2].IsConnected());
            Assert.False(Harness.Logged("[audio] play science_beaker_liquid_blue"));

            // Idle: every 5 s the first beaker neither connected nor held (placed ones stay held) pulses.
            float pulse = 0f;
            // Keeps the largest x scale of beaker 3 over 150 frames. A peak above 1.25 shows the
            // idle pulse chose it, as the only beaker neither placed nor connected.
            for (int i = 0; i < 150; i++)
            {
                EngineHost.Step();
                pulse = Mathf.Max(pulse, beakers[3].transform.localScale.x);
            }
            Assert.True(pulse > 1.25f);

            // Filling the gap lets the chain run through. After 3.2 s yellow has played and the
            // result beaker holds beaker 3's maximum fill.
            Commands.Drag(At("Beaker3"), At("Anchor3"), 1f);
            EngineHost.RunSeconds(3.2f);
            Assert.True(Harness.Logged("[audio] play science_beaker_liquid_yellow"));
            Assert.Equal(beakers[3].liquidFillMax, Fill(task.resultBeaker.liquidRenderer), 3);
            Assert.True(Harness.Logged("[audio] play music_descending_sting"));
            // Completion lags the descending sting: it is still false at this point and true 2 s
            // later, when the screen has also cleared its activeTask.
            Assert.False(task.completed);
            EngineHost.RunSeconds(2f);
            Assert.True(task.completed);
            Assert.Null(screen.activeTask);
        }

        // The chart shows the order bottom to top; returns the beaker indices in pouring order.
        static int[] ChartOrder(MixingTask task)
        {
            // Keeps the indices of the four chart images that are active and sorts them by local y
            // ascending, so the lowest image comes first in pouring order.
            return Enumerable.Range(0, 4).Where(i => task.chartPatternImages[i].gameObject.activeSelf)
                .OrderBy(i => task.chartPatternImages[i].localPosition.y).ToArray();
        }

        [Fact]
        public void OrderPuzzleResetsWithSmokeOnAWrongBeakerAndCompletesInTheChartOrder()
        {
            ScienceScreen screen = Load();
            var task = Begin<MixingTask>(screen);
            int[] order = ChartOrder(task);
            // The chart shows three of the four beakers; the fourth is the extra.
            Assert.Equal(3, order.Length);
            int wrong = Enumerable.Range(0, 4).First(i => i != order[0]);

            // After the first correct pour, the first result section uses that beaker's liquid
            // texture and is filled to its maxFillLevel, and the source beaker is no longer full.
            Tap("MixingBeaker" + order[0]);
            EngineHost.RunSeconds(1.5f);
            MixingResultLiquidSection first = task.resultLiquidSections[0];
            Assert.Same(task.beakers[order[0]].GetLiquidTexture(), first.liquidRenderer.material.GetTexture("_MainTex"));
            Assert.Equal(first.maxFillLevel, Fill(first.liquidRenderer), 3);
            Assert.False(task.beakers[order[0]].IsFull());
            // A second tap on the same beaker followed by a tap on another index resets the
            // puzzle. Smoke plays, the wrong-mix sound logs, the source refills and the section
            // drops back to minFillLevel.
            Tap("MixingBeaker" + order[0]);
            Tap("MixingBeaker" + wrong);
            EngineHost.RunSeconds(1.8f);
            Assert.True(task.smokePS.isPlaying);
            Assert.True(Harness.Logged("[audio] play science_beaker_wrong_mix"));
            Assert.True(task.beakers[order[0]].IsFull());
            Assert.Equal(first.minFillLevel, Fill(first.liquidRenderer), 3);

            // Each correct pour gets 1.6 s before the next tap. The big sting follows the third
            // pour, and completion follows 1.3 s later.
            foreach (int i in order)
            {
                Tap("MixingBeaker" + i);
                EngineHost.RunSeconds(1.6f);
            }
            Assert.True(Harness.Logged("[audio] play music_big_sting"));
            Assert.False(task.completed);
            EngineHost.RunSeconds(1.3f);
            Assert.True(task.completed);
            // The first section ends at 2·max − min. For example, with min 0.1 and max 0.4 that is
            // 0.7: above max by the same span it filled during its pour.
            Assert.Equal(2f * first.maxFillLevel - first.minFillLevel, Fill(first.liquidRenderer), 3);
        }

        // Raises the container by dragging from it (up and towards the middle) and holds it there.
        static void Pour(MoveToPourContainer container, float seconds)
        {
            Vector2 from = At(container.name);
            // The target is 300 px up and 300 px inward: to the right for a container on the left
            // of the screen, otherwise to the left.
            Vector2 to = from + new Vector2(container.isScreenLeft ? 300f : -300f, 300f);
            // The press gets its own step at the start point before moving, then ten steps lerp at
            // i/10, so the last one lands exactly on the target. The hold lasts the given seconds,
            // and the release is stepped at the target.
            EngineHost.SetMouse(from, true);
            EngineHost.Step();
            for (int i = 1; i <= 10; i++)
            {
                EngineHost.SetMouse(Vector2.Lerp(from, to, i / 10f), true);
                EngineHost.Step();
            }
            EngineHost.RunSeconds(seconds);
            EngineHost.SetMouse(to, false);
            EngineHost.Step();
        }

        [Fact]
        public void TrolleyRollsInPouringMixesTiltingFinishesAndTheExplosionReturnsToMain()
        {
            ScienceScreen screen = Unlocked();
            var payoff = (MixingPayoff)screen.payoff;
            Transform trolley = payoff.trolleyAnimation.transform;
            // At 2 s the trolley is mid-roll, with local x strictly between 0.5 and 6. By 4.1 s it
            // sits exactly at targetPos, and only then is the payoff opened.
            EngineHost.RunSeconds(2f);
            Assert.True(trolley.localPosition.x > 0.5f && trolley.localPosition.x < 6f);
            EngineHost.RunSeconds(2.1f);
            Assert.Equal(payoff.trolleyAnimation.targetPos, trolley.localPosition);
            Begin<MixingPayoff>(screen);

            MoveToPourContainer left = payoff.leftContainer, right = payoff.rightContainer;
            // Before any pour, the left container's material _Tint equals its liquidColour.
            Assert.Equal(left.liquidColour, left.liquidRenderer.material.GetColor("_Tint"));
            Pour(left, 2f);
            // While held for 2 s, the left container has dropped below 0.6 fill and its particles
            // have a positive size. About 1.2 s after release the stream size is back to 0.
            Assert.True(left.GetFillRatio() < 0.6f);
            Assert.True(left.liquidPS.main.startSizeMultiplier > 0f);
            EngineHost.RunSeconds(1.2f);
            Assert.Equal(0f, left.liquidPS.main.startSizeMultiplier);
            // l is the fraction poured out of the left container, and the middle gets half of it.
            // For example, left at 0.55 gives l = 0.45 and a middle ratio of 0.225, tinted only
            // with the left colour.
            float l = 1f - left.GetFillRatio();
            Assert.Equal(0.5f * l, payoff.middleContainer.GetFillRatio(), 3);
            Assert.Equal(left.liquidColour, payoff.middleContainer.GetColour());

            Pour(right, 1f);
            EngineHost.RunSeconds(1.2f);
            float r = 1f - right.GetFillRatio();
            // The middle colour slerps from left to right by the right's share of what was poured.
            // For example, l = 0.45 and r = 0.2 give t = 0.2 / 0.65 ≈ 0.31.
            Assert.Equal(Colorx.Slerp(left.liquidColour, right.liquidColour, r / (l + r)), payoff.middleContainer.GetColour());
            Assert.True(payoff.middleContainer.GetFillRatio() < 0.75f);
            Pour(right, 3f);
            // Once the middle reaches 0.75, the tilt stage appears within 1.6 s and the task
            // camera is turned off.
            Assert.True(payoff.middleContainer.GetFillRatio() >= 0.75f);
            EngineHost.RunSeconds(1.6f);
            Assert.True(payoff.tiltToRotateContainer.gameObject.activeSelf);
            Assert.False(payoff.taskCamera.gameObject.activeSelf);

            // Tilts roll the container and add progress; a tap on it adds a third.
            EngineHost.Acceleration = new Vector3(0.5f, 0f, -1f);
            EngineHost.Step(20);
            Assert.Equal(360f - 22.5f, payoff.tiltToRotateContainer.rotateContainer.localEulerAngles.z, 1);
            Tap("TiltBeaker");
            EngineHost.RunSeconds(3.1f);
            // Shakes at most ten times and stops as soon as the snare sting is logged, so the
            // number of shakes needed may vary.
            for (int i = 0; i < 10 && !Harness.Logged("[audio] play music_snare_resolution_sting"); i++)
            {
                Commands.Shake();
            }
            Assert.True(Harness.Logged("[audio] play music_snare_resolution_sting"));
            // Next after the tilt has completed on its own does not complete the payoff again.
            Tap("PauseButton");
            Tap("DebugNextButton");
            // The explode sound and the completed_task analytics line must each appear exactly
            // once, even after the extra Next.
            EngineHost.RunSeconds(2.4f);
            Assert.Equal(1, EngineHost.Records.Count(r => r == "[audio] play science_beaker_explode"));
            Assert.Equal(1, EngineHost.Records.Count(r => r == "[analytics] TrackAction completed_task task_name=science_mixing"));
            Assert.True(payoff.taskCamera.gameObject.activeSelf);
            Material[] materials = payoff.taskHappoPrefabController.GetBodyRenderer().materials;
            // StartsWith is used because the material on the body is an instance whose name
            // extends the splat material's name; it must be the last material on the renderer.
            Assert.StartsWith(payoff.happoSplatMaterial.name, materials[materials.Length - 1].name);
            Vector3 camera = payoff.taskCamera.transform.localPosition;
            EngineHost.RunSeconds(2f);
            // The camera moves more than 0.5 units in 2 s after the explosion. Main is loaded
            // additively only after a further 4 s, not before.
            Assert.True(Vector3.Distance(camera, payoff.taskCamera.transform.localPosition) > 0.5f);
            Assert.False(Harness.Logged("[scene] load Main (additive)"));
            EngineHost.RunSeconds(4f);
            Assert.True(Harness.Logged("[scene] load Main (additive)"));
        }

        [Fact]
        public void DocDroppedOnThePayoffGetsTheSpecialAnimatorAfterNextSkipsBothStages()
        {
            ScienceScreen screen = Unlocked();
            var payoff = (MixingPayoff)screen.payoff;
            // 4.1 s is the same wait after which the first payoff test finds the trolley at its
            // target.
            EngineHost.RunSeconds(4.1f);
            // Scroll back left so that Doc (Happo1) and the trolley are both on screen, then drop Doc on it.
            Commands.Drag(new Vector2(500f, 950f), new Vector2(1700f, 950f), 0.5f);
            EngineHost.RunSeconds(1f);
            // Dropping Doc onto the payoff opens it as the active task with Doc as the task Happo.
            Commands.Drag(At("Happo1"), At("MixingPayoff"), 1f);
            EngineHost.RunSeconds(1.5f);
            Assert.Same(payoff, screen.activeTask);
            Assert.Equal(HappoType.Doc, payoff.taskHappoPrefabController.GetCurrentHappoType());
            Tap("PauseButton");
            // The first Next shows the tilt stage at once with no wait. The second skips the tilt,
            // and the explosion then swaps the task Happo for the Frankie animator, which plays
            // examine_self.
            Tap("DebugNextButton");
            Assert.True(payoff.tiltToRotateContainer.gameObject.activeSelf);
            Tap("DebugNextButton");
            EngineHost.RunSeconds(2.3f);
            Assert.True(Harness.Logged("[audio] play science_beaker_explode"));
            Assert.True(payoff.frankieHappoAnimator.gameObject.activeSelf);
            Assert.False(payoff.taskHappoPrefabController.gameObject.activeSelf);
            Assert.True(Harness.Logged("[animator] Frankie examine_self"));
        }

        static void Leave(string task)
        {
            // Escape gets one step, then a second of fade. The stopped music is
            // music_manic_short_loop for BeakerTask and music_menu_02 for any other name.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Step();
            EngineHost.RunSeconds(1f);
            Assert.False(AudioController.IsPlaying(task == "BeakerTask" ? "music_manic_short_loop" : "music_menu_02"));
            Assert.True(AudioController.IsPlaying("music_game_mystery"));
        }

        [Fact]
        public void LeavingATaskEarlyStopsItsMusicAndResumesTheSceneMusic()
        {
            ScienceScreen screen = Load();
            // Each task is left twice, at two different times after opening, and the screen must
            // hold no active task afterwards.
            foreach (string task in new[] { "BeakerTask", "MixingTask" })
            {
                // Within half a second of the task's start, and once its music plays.
                Tap(task);
                EngineHost.RunSeconds(1.2f);
                Leave(task);
                Tap(task);
                EngineHost.RunSeconds(2f);
                Leave(task);
                Assert.Null(screen.activeTask);
            }
        }
    }
}
