/*
 * Drives the Performance scene through the same headless engine host and checks the pie task, the
 * painting task, the payoff board, the exit sequence and shake detection. Load boots the harness,
 * skips the cutscene, sets GameConfig.instantUnlockPayoff, which the payoff tests pass as true,
 * loads the scene and steps two frames before finding PerformanceScreen. Input comes from Commands
 * and the statically imported Harness.Tap. Results are read from component state, from
 * EngineHost.Records through Count, and from Graphics.Draws, a text log of blits and texture draws
 * whose coordinates and "-> target" endings the painting tests parse.
 */
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class PerformanceTests
    {
        static PerformanceScreen Load(bool unlockPayoff = false)
        {
            Harness.Boot();
            GameConfig.skipCutscene = true;
            GameConfig.instantUnlockPayoff = unlockPayoff;
            SceneManager.LoadScene("Performance");
            EngineHost.Step(2);
            return Object.FindObjectOfType<PerformanceScreen>();
        }

        static int Count(string record)
        {
            // Counts exact matches only, so a record with any suffix is not counted.
            return EngineHost.Records.Count(r => r == record);
        }

        static void BeginPayoff()
        {
            // Drags the first character onto the payoff object over half a second, then runs two
            // seconds for the payoff to begin.
            Commands.Drag(Commands.ScreenPointOf("Happo1"), Commands.ScreenPointOf("PerformancePayoff"), 0.5f);
            EngineHost.RunSeconds(2f);
        }

        [Fact]
        public void PayoffExitLinesUpTheCharactersSplatsTheMatchingHeadBowsAndReturnsToMain()
        {
            PerformanceScreen screen = Load(true);
            Assert.IsType<MakePieTask>(screen.tasks[0]);
            Assert.IsType<DecorateTask>(screen.tasks[1]);
            var payoff = Assert.IsType<PerformancePayoff>(screen.payoff);
            // With the payoff unlocked at load, the wheel popup is already playing and its appear
            // sound has been logged once.
            Assert.True(screen.wheelPopupAnimation.IsPlaying("WheelPopup"));
            Assert.Equal(1, Count("[audio] play performance_wheel_appear"));

            BeginPayoff();
            Assert.Equal(GameScreen.GameState.Payoff, screen.gameState);
            // Complete shows once three pies have hit.
            Vector2 board = payoff.taskCamera.WorldToScreenPoint(payoff.decorationWheel.transform.position + new Vector3(0.5f, 0.3f, 0f));
            for (int i = 0; i < 3; i++)
            {
                Commands.Tap(board);
                EngineHost.RunSeconds(0.8f);
            }
            EngineHost.RunSeconds(1f);
            Tap("CompleteButton");
            Assert.Equal(GameScreen.GameState.ExitCutscene, screen.gameState);
            // On exit the three characters stand at local x -1, 0 and 1, in list order.
            Assert.Equal(new[] { -1f, 0f, 1f }, screen.happos.Select(h => h.transform.localPosition.x));
            HappoType type = payoff.taskHappoPrefabController.GetCurrentHappoType();
            // Single fails unless exactly one character has the same type as the payoff's task
            // character, and the face splat must hang on that one's Head_M bone.
            Happo match = screen.happos.Single(h => h.happoPrefabController.GetCurrentHappoType() == type);
            Assert.Equal("Head_M", payoff.faceCreamSplat.transform.parent.name);
            Assert.True(payoff.faceCreamSplat.transform.IsChildOf(match.transform));
            Assert.True(payoff.faceCreamSplat.gameObject.activeInHierarchy);
            Assert.False(payoff.gameObject.activeSelf);
            Assert.True(Harness.Logged("[audio] play music_comedy_ending"));

            EngineHost.RunSeconds(3f);
            foreach (Happo happo in screen.happos)
            {
                Assert.Contains(EngineHost.Records, r => r == "[animator] " + happo.happoPrefabController.activePrefabChild.name + " bow");
            }
            // Three seconds after the exit no return load is logged yet, but three seconds later
            // it is.
            Assert.False(Harness.Logged("[scene] load LoadScene (additive)"));
            EngineHost.RunSeconds(3f);
            Assert.True(Harness.Logged("[scene] load LoadScene (additive)"));
        }

        [Fact]
        public void MagicWandShowsFlowersOnItsAnimationEventAndAlwaysResetsWhenDetached()
        {
            PerformanceScreen screen = Load();
            var wand = Object.FindObjectOfType<MagicWandProp>();
            Vector3 start = wand.transform.position;
            Happo happo = screen.happos[0];
            // The character takes the wand, the wand is parented under it, and the trick sound is
            // logged.
            Assert.True(happo.TryInteract(wand));
            Assert.True(wand.transform.IsChildOf(happo.transform));
            Assert.True(Harness.Logged("[audio] play performance_wand_trick"));
            EngineHost.RunSeconds(1.5f);
            // By 1.5 seconds the wand's renderer is off and its flowers are showing.
            Assert.False(wand.wandRenderer.enabled);
            Assert.True(wand.flowers.activeSelf);

            happo.StopPropInteraction(false);
            EngineHost.RunSeconds(2f);
            Assert.True(wand.wandRenderer.enabled);
            Assert.False(wand.flowers.activeSelf);
            // After StopPropInteraction(false) and two seconds, the wand is visible again, the
            // flowers are hidden, and the wand is within 0.01 of where it started.
            Assert.True(Vector3.Distance(start, wand.transform.position) < 0.01f);
        }

        [Fact]
        public void PieTaskShakesTheCanThenTakesCherriesAndCreamOnEachPie()
        {
            PerformanceScreen screen = Load();
            var task = (MakePieTask)screen.tasks[0];
            Tap("MakePieTask");
            EngineHost.RunSeconds(2f);
            Assert.Equal(MakePieTask.PieTaskState.ShakeCan, task.currentState);
            Tap("CreamCan");
            EngineHost.RunSeconds(0.5f);
            Tap("CreamCan");
            EngineHost.RunSeconds(0.5f);
            Commands.Shake();
            // After two can taps and one Shake, four shake sounds and the snare sting are logged;
            // 1.6 seconds later the task is in DecoratePies.
            Assert.Equal(4, Count("[audio] play performance_cream_shake"));
            Assert.True(Harness.Logged("[audio] play music_snare_resolution_sting"));
            EngineHost.RunSeconds(1.6f);
            Assert.Equal(MakePieTask.PieTaskState.DecoratePies, task.currentState);

            for (int i = 0; i < task.pies.Length; i++)
            {
                PieFilling pie = task.pies[i];
                // For each pie the task camera sits over the pie's x and z at height 1.1.
                Assert.Equal(new Vector3(pie.transform.position.x, 1.1f, pie.transform.position.z), task.taskCamera.transform.position);
                PieCherry cherry = pie.movableCherries[0];
                Vector3 home = cherry.transform.position;
                Commands.Drag(Commands.ScreenPointOf(cherry.name), new Vector2(960f, 80f), 0.5f);
                Assert.True(Harness.Logged("[audio] play performance_cherry_drop"));
                EngineHost.RunSeconds(1f);
                // A cherry dropped at 960,80 logs the drop sound and returns home within a second,
                // while one dropped at 960,540 lands within 0.1 of the pie centre.
                Assert.True(Vector3.Distance(home, cherry.transform.position) < 0.01f);
                Commands.Drag(Commands.ScreenPointOf(cherry.name), new Vector2(960f, 540f), 0.5f);
                EngineHost.RunSeconds(0.5f);
                Assert.True(Vector3.Distance(pie.transform.position, cherry.transform.position) < 0.1f);
                // The place count must equal i + 1, so each pie adds exactly one cherry placement.
                Assert.Equal(i + 1, Count("[audio] play performance_cherry_place"));

                CreamSwirl[] swirls = pie.creamHolder.GetComponentsInChildren<CreamSwirl>();
                Assert.Equal(43, swirls.Length);
                Commands.Drag(new Vector2(700f, 300f), new Vector2(1200f, 800f), 1f);
                // Each pie has 43 swirls, and one diagonal spray drag must show some of them but
                // not all, 3 to 42.
                Assert.InRange(swirls.Count(s => s.IsVisible()), 3, 42);
                Assert.Equal(i + 1, Count("[audio] stop performance_cream_spray_loop"));
                // NextButton is used only between pies; after the last pie it is hidden.
                if (i < task.pies.Length - 1)
                {
                    Tap("NextButton");
                    EngineHost.RunSeconds(1f);
                    Assert.True(task.pies[i + 1].enabled);
                }
            }
            Assert.False(screen.nextButton.gameObject.activeSelf);
            Tap("CompleteButton");
            Assert.True(task.completed);
            Assert.Equal(GameScreen.GameState.Stage, screen.gameState);
        }

        [Theory]
        [InlineData(0, 2.5f, true)]
        [InlineData(2, -1.6f, true)]
        [InlineData(1, 1.4f, false)]
        public void AccelerometerCountsAJumpOfOneAndAHalfGOnAnyAxis(int axis, float jump, bool counts)
        {
            Harness.Boot();
            EngineHost.Acceleration = new Vector3(0f, 0f, -1f);
            // Two hundred readings at rest, with gravity on -z, must not trigger.
            for (int i = 0; i < 200; i++)
            {
                Assert.False(AccelerometerInput.Instance.AccelerationOverThresholdUpdate());
            }
            Vector3 jolt = EngineHost.Acceleration;
            jolt[axis] += jump;
            EngineHost.Acceleration = jolt;
            // The change from rest is 2.5 on x, 1.6 on z and 1.4 on y; only the first two must
            // count.
            Assert.Equal(counts, AccelerometerInput.Instance.AccelerationOverThresholdUpdate());
        }

        [Fact]
        public void PaintingStampsTheBrushAtTheHitUvInThePotColourAndFillsGaps()
        {
            PerformanceScreen screen = Load(true);
            var task = (DecorateTask)screen.tasks[1];
            var texture = (RenderTexture)task.targetRenderer.material.mainTexture;
            Assert.Equal(1024, texture.width);
            // The target is a 1024-wide render texture, and a blit from a stage_base_ texture into
            // it was recorded.
            Assert.Contains(Graphics.Draws, d => d.StartsWith("Blit stage_base_") && d.EndsWith("-> " + texture.name));
            Tap("DecorateTask");
            EngineHost.RunSeconds(2f);
            Assert.False(screen.wheelPopupAnimation.isPlaying);
            PaintPot[] pots = task.paintPotSelector.paintPots;
            Assert.True(pots[1].IsSelected());
            // The second pot starts selected, and the brush is yellow.
            Assert.Equal(Color.yellow, task.brushColour);
            Assert.True(task.handHelper.IsActive());

            Graphics.Draws.Clear();
            Tap("Stage");
            Assert.False(task.handHelper.IsActive());
            string stamp = Graphics.Draws.First(d => d.StartsWith("DrawTexture"));
            // A 32 by 32 stamp at 496,496 is centred on 512,512, the middle of the 1024 texture,
            // and the colour prefix matches Color.yellow's 1 and 0.92.
            Assert.StartsWith("DrawTexture paint_brush at 496,496,32,32 from 0,0,1,1 color 1,0.92", stamp);
            Assert.EndsWith("-> " + texture.name, stamp);

            Tap("PaintPot2");
            Assert.Equal(Color.green, task.brushColour);
            Assert.False(pots[1].IsSelected());
            Graphics.Draws.Clear();
            Commands.Drag(new Vector2(660f, 540f), new Vector2(1260f, 540f), 0.1f);
            // Splitting on spaces puts "x,y,w,h" at index 3, and the invariant culture parses the
            // decimal point the same on any locale.
            var xs = Graphics.Draws.Where(d => d.StartsWith("DrawTexture")).Select(d => float.Parse(d.Split(' ')[3].Split(',')[0], System.Globalization.CultureInfo.InvariantCulture)).ToList();
            xs.Sort();
            Assert.True(xs.Count > 20);
            // A 600-pixel drag in 0.1 seconds must give more than 20 stamps whose sorted x gaps
            // are at most 12.81, so gaps between frames are filled in.
            Assert.All(xs.Zip(xs.Skip(1), (a, b) => b - a), step => Assert.InRange(step, 0f, 12.81f));
            Assert.All(Graphics.Draws.Where(d => d.StartsWith("DrawTexture")), d => Assert.Contains("color 0,1,0,1", d));

            Graphics.Draws.Clear();
            Tap("Stage");
            // A tap after the drag stamps only at the centre again, so no stroke is bridged from
            // the drag's last point.
            Assert.All(Graphics.Draws.Where(d => d.StartsWith("DrawTexture")), d => Assert.StartsWith("DrawTexture paint_brush at 496,496", d));

            EngineHost.RunSeconds(1f);
            Assert.True(screen.completeButton.gameObject.activeSelf);
            // The click handler is invoked directly rather than tapped.
            screen.completeButton.onClick.Invoke();
            Assert.True(task.completed);
            Assert.False(task.paintPotSelector.gameObject.activeSelf);
            Assert.True(screen.wheelPopupAnimation.IsPlaying("WheelPopup"));
            // Completing leaves the wheel popup at its end (normalizedTime 1), and the appear
            // sound is still logged only once since load.
            Assert.Equal(1f, screen.wheelPopupAnimation["WheelPopup"].normalizedTime);
            Assert.Equal(1, Count("[audio] play performance_wheel_appear"));
        }

        [Fact]
        public void ThrownPiesSplatTheBoardOrTheFaceAndTheOldestOfSixteenSplatsScalesOut()
        {
            PerformanceScreen screen = Load(true);
            var payoff = (PerformancePayoff)screen.payoff;
            BeginPayoff();
            Vector2 board = payoff.taskCamera.WorldToScreenPoint(payoff.decorationWheel.transform.position + new Vector3(0.5f, 0.3f, 0f));
            Commands.Tap(board);
            Commands.Tap(board);
            // Two taps in the same frame throw only one pie.
            Assert.Equal(1, Count("[audio] play pie_throw"));
            EngineHost.RunSeconds(1f);
            CreamSplat first = payoff.creamSplatPool[0];
            Assert.True(first.IsOnBoard());
            // The first pooled splat lands on the board, parented to the wheel, and no thrown pie
            // object remains.
            Assert.Equal(payoff.decorationWheel.transform, first.transform.parent);
            Assert.True(Harness.Logged("[audio] play pie_splat"));
            Assert.Empty(Object.FindObjectsOfType<ThrowablePie>());

            Tap("SpinBoardHead");
            EngineHost.RunSeconds(1f);
            Assert.True(payoff.faceCreamSplat.gameObject.activeSelf);
            // Tapping the spinning head shows the face splat without adding a board splat.
            Assert.Equal(1, payoff.creamSplatPool.Count(s => s.IsOnBoard()));

            for (int i = 0; i < 14; i++)
            {
                Commands.Tap(board);
                EngineHost.RunSeconds(0.8f);
            }
            // Fourteen more throws make 15 board splats, with the first one still on.
            Assert.Equal(15, payoff.creamSplatPool.Count(s => s.IsOnBoard()));
            Assert.True(first.IsOnBoard());
            Commands.Tap(board);
            EngineHost.RunSeconds(1.5f);
            Assert.False(first.gameObject.activeSelf);
            Assert.True(first.IsReady());
            Assert.Equal(payoff.creamSplatPool[0].poolTransform, first.transform.parent);
            // The sixteenth throw takes the oldest splat off: it is deactivated, ready, back under
            // the pool transform, and the board count stays 15.
            Assert.Equal(15, payoff.creamSplatPool.Count(s => s.IsOnBoard()));
        }

        [Fact]
        public void AStickerDraggedOntoTheWheelIsStampedIntoItsTextureOnRelease()
        {
            PerformanceScreen screen = Load();
            DecorateWheel wheel = ((PerformancePayoff)screen.payoff).decorationWheel;
            Graphics.Draws.Clear();
            Commands.Drag(Commands.ScreenPointOf("StickerStar"), Commands.ScreenPointOf("DecorateSurface"), 0.5f);
            // Releasing the star sticker on the surface must record a sticker_star draw into the
            // wheel's main texture.
            Assert.Contains(Graphics.Draws, d => d.StartsWith("DrawTexture sticker_star at ") && d.EndsWith("-> " + wheel.targetRenderer.material.mainTexture.name));
        }
    }
}
