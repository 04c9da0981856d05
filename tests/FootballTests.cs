/*
 * Plays the Football scene through simulated input: Player.Commands taps, holds and drags at
 * screen pixels, and EngineHost advances simulated seconds or frames between checks. BeginTask
 * loads the scene, waits 4.5 s first when an unlock is requested, drags a character onto a task
 * and lets 1.5 s pass. Tests then check task objects, recorded draws, sounds, animator triggers
 * and the screen's GameState, from the lawn and goal tasks through the basket that follows both,
 * to the penalty payoff and its podium.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Loc;

namespace Tests
{
    public class FootballTests
    {
        static FootballScreen BeginTask(string character, string task, bool unlock = false)
        {
            FootballScreen screen = Load(true, unlock);
            if (unlock)
            {
                EngineHost.RunSeconds(4.5f);
            }
            Drag(character, task);
            EngineHost.RunSeconds(1.5f);
            return screen;
        }

        [Fact]
        public void HoldingOnTheLawnDrivesTheMowerPaintsTheMaskAndAllowsComplete()
        {
            FootballScreen screen = BeginTask("Happo1", "CutGrassTask");
            var task = (CutGrassTask)screen.tasks[0];
            Vector3 start = task.lawnMower.transform.position;
            Assert.False(screen.completeButton.gameObject.activeSelf);
            // A 1.5 s hold on the lawn must move the mower more than 0.5 to the right, give the
            // happo a positive walk_speed, draw the grass brush into a 256x256 render texture and
            // leave a _Mask texture set.
            Player.Commands.Hold(At("Lawn"), 1.5f);
            Assert.True(task.lawnMower.transform.position.x > start.x + 0.5f);
            Assert.True(task.taskHappoPrefabController.GetAnimator().GetFloat("walk_speed") > 0f);
            Assert.Contains(Graphics.Draws, d => d.StartsWith("DrawTexture grass_brush") && d.EndsWith("-> RenderTexture 256x256"));
            Assert.NotNull(task.grassPainter.paintRenderer.material.GetTexture("_Mask"));
            // Two seconds with no input bring the mower's speed ratio to exactly 0, and only then
            // is Complete expected; it was hidden before the hold.
            EngineHost.RunSeconds(2f);
            Assert.Equal(0f, task.lawnMower.GetCurrentSpeedRatio());
            Assert.True(screen.completeButton.gameObject.activeSelf);
            // Tapping Complete marks the task done, plays the big sting and returns the screen to
            // Stage.
            Player.Commands.Tap(At("CompleteButton"));
            Assert.True(task.completed);
            Assert.True(Harness.Logged("[audio] play music_big_sting"));
            Assert.Equal(GameScreen.GameState.Stage, screen.gameState);
        }

        [Fact]
        public void GoalPartsSnapToVisibleStencilsOrGoBackAndTheLastOneCompletesTheTask()
        {
            FootballScreen screen = BeginTask("Happo1", "FixGoalTask");
            var task = (FixGoalTask)screen.tasks[1];
            GoalPart[] parts = task.goalPartsHolder.GetComponentsInChildren<GoalPart>();
            Assert.Equal(4, parts.Length);
            // Part 0 belongs on the Left stencil, so dropping it on TopLeft must fail and send it
            // back to within 0.05 of where it lay.
            Vector3 floor = parts[0].transform.position;
            Drag(parts[0].name, "Stencil_TopLeft", 1.5f);
            EngineHost.RunSeconds(1.5f);
            Assert.False(parts[0].IsPlacedCorrectly());
            Assert.True(Vector3.Distance(floor, parts[0].transform.position) < 0.05f);
            string[] order = { "Left", "Right", "TopLeft", "TopRight" };
            for (int i = 0; i < 4; i++)
            {
                Drag(parts[i].name, "Stencil_" + order[i], 1.5f);
                EngineHost.RunSeconds(1f);
                Assert.True(parts[i].IsPlacedCorrectly());
                Assert.True(task.goalPartStencils.First(s => s.name == "Stencil_" + order[i]).IsCompleted());
                // Active brackets after each placement: none after Left and Right, one after
                // TopLeft, three after TopRight.
                Assert.Equal(new[] { 0, 0, 1, 3 }[i], task.goalPostBrackets.Count(b => b.activeSelf));
            }
            Assert.Equal(3, task.goalPartsHolder.GetComponentsInChildren<GoalPart>().Length);
            Assert.Contains("cheer", task.taskHappoPrefabController.GetAnimator().firedTriggers);
            // The last placement fires the cheer trigger, but the task completes only within the
            // following 3 s.
            Assert.False(task.completed);
            EngineHost.RunSeconds(3f);
            Assert.True(task.completed);
            Assert.Equal(GameScreen.GameState.Stage, screen.gameState);
        }

        [Fact]
        public void CompletingBothTasksRollsTheBasketIn()
        {
            FootballScreen screen = Load();
            var payoff = (FootballPayoff)screen.payoff;
            // Task 0 is marked done directly instead of being played, so completing task 1 after
            // its 1.5 s start is what finishes both.
            screen.tasks[0].completed = true;
            screen.tasks[1].Begin();
            EngineHost.RunSeconds(1.5f);
            screen.tasks[1].Complete();
            // With both tasks done, the screen enters PrePayoff: the attract animator shows, the
            // target collider is enabled, and the basket's happo takes the type
            // GetMissingHappoType gives.
            Assert.Equal(GameScreen.GameState.PrePayoff, screen.gameState);
            Assert.True(payoff.attractAnimator.gameObject.activeSelf && payoff.targetCollider.enabled);
            Assert.Equal(screen.GetMissingHappoType(), payoff.footballBasketHappoPrefabController.GetCurrentHappoType());
            EngineHost.RunSeconds(4.2f);
            Assert.Equal(payoff.basketAnimation.targetPos, payoff.basketAnimation.transform.localPosition);
        }

        // Upward swipes: slanted ones score past the keeper, a flat one or a tap is no shot; after 3 shots Complete shows.
        [Fact]
        public void SwipesShootAndTheScoreBoardCountsGoalsAndSaves()
        {
            FootballScreen screen = BeginTask("Happo1", "FootballPayoff", true);
            var payoff = (FootballPayoff)screen.payoff;
            EngineHost.RunSeconds(1.5f);
            Assert.True(payoff.scoreBoard.homeText.text == "00" && payoff.scoreBoard.awayText.text == "00");
            // The penalty taker takes the first happo's type, and the keeper takes the missing
            // type, with a capsule collider to block shots.
            Assert.Equal(screen.happos[0].happoPrefabController.GetCurrentHappoType(), payoff.penaltyHappoPrefabController.GetCurrentHappoType());
            Assert.Equal(screen.GetMissingHappoType(), payoff.taskHappoPrefabController.GetCurrentHappoType());
            Assert.NotNull(payoff.taskHappoPrefabController.GetComponentInChildren<CapsuleCollider>());
            // This drag runs opposite to the shooting swipes, from y 650 down to 300, and records
            // no kick.
            Player.Commands.Drag(new Vector2(900f, 650f), new Vector2(1100f, 300f), 0.2f);
            Assert.DoesNotContain(EngineHost.Records, r => r.Contains("kick_ball"));
            // Three swipes from the same point up to y 650, 5 s apart so each shot settles, give
            // two goals and one save between them.
            foreach (float dx in new[] { -150f, 150f, 600f })
            {
                Player.Commands.Drag(new Vector2(960f, 300f), new Vector2(960f + dx, 650f), 0.2f);
                EngineHost.RunSeconds(5f);
            }
            Assert.Equal(2, payoff.scoreBoard.GetGoalsScored());
            Assert.Equal(1, payoff.scoreBoard.GetGoalsSaved());
            Assert.Equal("02", payoff.scoreBoard.homeText.text);
            Assert.True(Harness.Logged("[audio] play football_kick_ball"));
            Assert.Contains(EngineHost.Records, r => r.Contains(" save_"));
            EngineHost.RunSeconds(1f);
            Assert.True(screen.completeButton.gameObject.activeSelf);
        }

        // A straight shot meets the keeper's capsule, stops in front of the goal and counts as a save.
        [Fact]
        public void AShotAtTheKeepersMiddleIsSaved()
        {
            FootballScreen screen = BeginTask("Happo1", "FootballPayoff", true);
            var payoff = (FootballPayoff)screen.payoff;
            EngineHost.RunSeconds(1.5f);
            Player.Commands.Drag(new Vector2(960f, 300f), new Vector2(960f, 650f), 0.2f);
            EngineHost.RunSeconds(5f);
            Assert.Equal(0, payoff.scoreBoard.GetGoalsScored());
            Assert.Equal(1, payoff.scoreBoard.GetGoalsSaved());
        }

        // As the payoff camera sees it, the ball lands on the side the swipe or the released aim arrow points to.
        [Fact]
        public void ShotsLandOnTheSideTheSwipeOrTheArrowPointsTo()
        {
            FootballScreen screen = BeginTask("Happo1", "FootballPayoff", true);
            var payoff = (FootballPayoff)screen.payoff;
            EngineHost.RunSeconds(1.5f);
            float LandingX(System.Action shoot)
            {
                // The active ball with z below 3 is taken before shooting, so the x read 5 s later
                // belongs to that ball, wherever it flew.
                Football ball = payoff.footballPool.First(b => b.gameObject.activeSelf && b.transform.position.z < 3f);
                shoot();
                EngineHost.RunSeconds(5f);
                return ball.transform.position.x;
            }
            Player.Commands.Tap(At("Football0"));
            // After the tap shows the aimer, frames step until the point one unit up in the
            // aimer's space projects left of x 900 on the payoff camera. Releasing then must land
            // left of -0.5.
            while (payoff.taskCamera.WorldToScreenPoint(payoff.footballAimer.transform.TransformPoint(Vector3.up)).x > 900f)
            {
                EngineHost.Step(1);
            }
            Assert.True(LandingX(() => Player.Commands.Tap(new Vector2(960f, 700f))) < -0.5f);
            Assert.True(LandingX(() => Player.Commands.Drag(new Vector2(960f, 300f), new Vector2(760f, 650f), 0.2f)) < -0.5f);
            Assert.True(LandingX(() => Player.Commands.Drag(new Vector2(960f, 300f), new Vector2(1160f, 650f), 0.2f)) > 0.5f);
        }

        [Fact]
        public void TappingTheBallShowsTheAimArrowAndTheNextReleaseShoots()
        {
            FootballScreen screen = BeginTask("Happo1", "FootballPayoff", true);
            EngineHost.RunSeconds(1.5f);
            Player.Commands.Tap(At("Football0"));
            EngineHost.RunSeconds(1f);
            Assert.DoesNotContain(EngineHost.Records, r => r.Contains("kick_ball"));
            Player.Commands.Tap(new Vector2(960f, 700f));
            // The next tap releases at once: kick_ball_0 is recorded within the tap itself, while
            // the kick sound is checked in the log after 2 s.
            Assert.Contains(EngineHost.Records, r => r.Contains("kick_ball_0"));
            EngineHost.RunSeconds(2f);
            Assert.True(Harness.Logged("[audio] play football_kick_ball"));
        }

        /// <summary>
        /// Goals against saves: 3 to 0 gives the penalty taker the win, while 0 to 3 and the 2 to 2
        /// tie both give it to the keeper.
        /// </summary>
        [Theory]
        [InlineData(3, 0, false)]
        [InlineData(0, 3, true)]
        [InlineData(2, 2, true)]
        public void CompleteShowsTheWinnerOnThePodiumAndReturnsToMain(int goals, int saves, bool keeperWins)
        {
            FootballScreen screen = BeginTask("Happo1", "FootballPayoff", true);
            var payoff = (FootballPayoff)screen.payoff;
            // The score is set through the scoreboard and Complete is shown directly, with no
            // shots taken.
            for (int i = 0; i < goals; i++) payoff.scoreBoard.GoalScored();
            for (int i = 0; i < saves; i++) payoff.scoreBoard.GoalSaved();
            screen.ShowCompleteButton();
            Player.Commands.Tap(At("CompleteButton"));
            EngineHost.Step(2);
            HappoType winner = (keeperWins ? payoff.taskHappoPrefabController : payoff.penaltyHappoPrefabController).GetCurrentHappoType();
            HappoPrefabController first = screen.postCutscene.happoPrefabControllers[0];
            Assert.Equal(winner, first.GetCurrentHappoType());
            HappoType second = (keeperWins ? payoff.penaltyHappoPrefabController : payoff.taskHappoPrefabController).GetCurrentHappoType();
            Assert.Equal(second, screen.postCutscene.happoPrefabControllers[1].GetCurrentHappoType());
            Assert.True(screen.postCutscene.podium.activeSelf && screen.postCutscene.viewCamera.gameObject.activeSelf);
            // The trophy sits under Prop_Ctrl, whose grandparent is the winner's active prefab
            // child, three levels above the trophy.
            Assert.Equal("Prop_Ctrl", screen.postCutscene.trophyPropTransform.parent.name);
            Assert.Same(first.activePrefabChild.transform, screen.postCutscene.trophyPropTransform.parent.parent.parent);
            Assert.True(Harness.Logged("[audio] play music_epic_sting_short"));
            Assert.Equal(GameScreen.GameState.ExitCutscene, screen.gameState);
            // Four seconds in, the camera has pulled back past z -3 and no LoadScene exists yet.
            // The 7 s after that, 11 s after Complete plus two frames, bring Main back and unload
            // Football.
            EngineHost.RunSeconds(4f);
            Assert.True(screen.postCutscene.viewCamera.transform.localPosition.z < -3f);
            Assert.False(SceneManager.GetSceneByName("LoadScene").IsValid());
            EngineHost.RunSeconds(7f);
            Assert.True(SceneManager.GetSceneByName("Main").isLoaded && !SceneManager.GetSceneByName("Football").isLoaded);
        }
    }
}
