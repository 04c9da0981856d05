/*
 * Drives the Football location scene through its public screen object and EngineHost's simulated
 * input and clock, then checks state fields and the text lines EngineHost.Records collects from
 * analytics, audio, animator and exceptions. Each test starts with Loc.Load, which boots the game
 * again with seed 3, sets the GameConfig switches and loads the scene directly, so no test depends
 * on the scene another test left behind. The helpers in Loc turn object names into screen points
 * with the same lookup the player's commands use, so taps and drags land where a player's would.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Loc;

namespace Tests
{
    // Loads the Football scene directly (through its builder) with the given development switches.
    public static class Loc
    {
        public static FootballScreen Load(bool skipCutscene = true, bool unlockPayoff = false)
        {
            // The switches are set after the boot and before the scene load, so the scene reads
            // the values this test asks for when it starts.
            Harness.Boot(3);
            GameConfig.skipCutscene = skipCutscene;
            GameConfig.instantUnlockPayoff = unlockPayoff;
            SceneManager.LoadScene("Football");
            // LoadScene takes effect on a later frame, so the steps let the scene load and its
            // objects start before the screen is looked up.
            EngineHost.Step(2);
            return Object.FindObjectOfType<FootballScreen>();
        }

        /// <summary>
        /// Screen point at the centre of the named active object, the same point the player's tap
        /// command aims at.
        /// </summary>
        public static Vector2 At(string name) { return Player.Commands.ScreenPointOf(name); }

        /// <summary>
        /// Presses at one named object, moves to the other over the given seconds and releases
        /// there.
        /// </summary>
        public static void Drag(string from, string to, float seconds = 1f) { Player.Commands.Drag(At(from), At(to), seconds); }

        /// <summary>
        /// GameObject.Find sees only active objects; a missing or inactive name leaves null and the
        /// GetComponent call throws.
        /// </summary>
        public static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

        /// <summary>
        /// Matches the start of any recorded line, so Has("[exception]") is true after any
        /// exception of any type has been recorded.
        /// </summary>
        public static bool Has(string prefix) { return EngineHost.Records.Any(r => r.StartsWith(prefix)); }
    }

    public class LocationTests
    {
        [Fact]
        public void IntroCutscenePlaysOnceThenThePanPulsesTasksAndFreePlayStarts()
        {
            // Passing false keeps the intro cutscene, so the screen is still in Cutscene and the
            // tasks, payoff and picker are all still off.
            FootballScreen screen = Load(false);
            Assert.Equal(GameScreen.GameState.Cutscene, screen.gameState);
            // Slot 0 holds the configured main character, and slots 1 and 2 hold two different
            // types.
            Assert.Equal(screen.mainHappoConfig.happoType, screen.happos[0].happoPrefabController.GetCurrentHappoType());
            Assert.NotEqual(screen.happos[1].happoPrefabController.GetCurrentHappoType(), screen.happos[2].happoPrefabController.GetCurrentHappoType());
            Assert.All(screen.tasks, t => Assert.False(t.enabled));
            Assert.False(screen.payoff.enabled);
            Assert.False(screen.picker.gameObject.activeSelf);
            var director = screen.cutsceneController.cutsceneDirector;
            // The timeline's first track is bound to a character object whose type must be slot
            // 0's, so the cutscene shows the same character the stage placed first.
            var happo1 = (GameObject)director.GetGenericBinding(((UnityEngine.Timeline.TimelineAsset)director.playableAsset).tracks[0]);
            Assert.Equal(screen.happos[0].happoPrefabController.GetCurrentHappoType(), happo1.GetComponent<HappoPrefab>().happoType);
            // Half a second past the cutscene length the camera pan has begun; 3.5 seconds later
            // it is over, each task has pulsed and the picker is on.
            EngineHost.RunSeconds(Player.Location.CutsceneLength + 0.5f);
            Assert.Equal(GameScreen.GameState.ScenePan, screen.gameState);
            EngineHost.RunSeconds(3.5f);
            Assert.Equal(GameScreen.GameState.Stage, screen.gameState);
            Assert.All(screen.tasks, t => Assert.True(t.playedCameraPanPulse));
            Assert.True(screen.picker.gameObject.activeSelf);
            // Loading the scene again in the same run goes straight to Stage, which is what makes
            // the cutscene play only once.
            SceneManager.LoadScene("Football");
            EngineHost.Step(2);
            Assert.Equal(GameScreen.GameState.Stage, Object.FindObjectOfType<FootballScreen>().gameState);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DroppingOrTappingOnATaskBeginsItAndBackInsideEndsIt(bool tap)
        {
            FootballScreen screen = Load();
            Task task = screen.tasks[0];
            if (tap)
            {
                // A plain tap on the task is enough to begin it, the same as dropping a character
                // on it.
                Player.Commands.Tap(At("CutGrassTask"));
            }
            else
            {
                Drag("Happo1", "CutGrassTask");
            }
            Assert.Same(task, screen.activeTask);
            Assert.True(Harness.Logged("[analytics] TrackAction begin_task task_name=football_cut_grass"));
            // The task camera stays off until startTaskDelay has passed; the extra 0.1 s clears
            // that delay.
            Assert.False(task.taskCamera.gameObject.activeSelf);
            EngineHost.RunSeconds(task.startTaskDelay + 0.1f);
            Assert.True(task.taskCamera.gameObject.activeSelf && task.enabled && !screen.mainCamera.gameObject.activeSelf);
            // Escape acts as Back; two steps let the task close and the main camera and characters
            // come back.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Step(2);
            Assert.Null(screen.activeTask);
            Assert.False(task.completed);
            Assert.Equal(GameScreen.GameState.Stage, screen.gameState);
            Assert.True(screen.mainCamera.gameObject.activeSelf && screen.happos[0].gameObject.activeSelf);
            // The completed_task line is logged on leaving even though task.completed stays false.
            Assert.True(Harness.Logged("[analytics] TrackAction completed_task task_name=football_cut_grass"));
        }

        [Fact]
        public void ADragAcrossATaskScrollsTheCameraInsteadOfBeginningIt()
        {
            FootballScreen screen = Load();
            float x = screen.mainCamera.transform.position.x;
            Vector2 task = At("CutGrassTask");
            // Pressing on the task and moving 400 px right in half a second counts as a scroll, so
            // no task starts and the camera moves the other way, to a smaller x.
            Player.Commands.Drag(task, task + new Vector2(400f, 0f), 0.5f);
            Assert.Null(screen.activeTask);
            Assert.True(screen.mainCamera.transform.position.x < x);
        }

        [Fact]
        public void BackOutsideATaskStopsTheMusicAndLoadsMain()
        {
            FootballScreen screen = Load();
            Player.Commands.Tap(At("BackButton"));
            // The music stops at once on Back; the four seconds that follow cover the switch to
            // Main.
            Assert.True(Harness.Logged("[audio] stop music_game_mystery"));
            EngineHost.RunSeconds(4f);
            Assert.True(SceneManager.GetSceneByName("Main").isLoaded && !SceneManager.GetSceneByName("Football").isLoaded);
        }

        [Fact]
        public void ARandomCharacterYawnsAfterThirtyIdleSeconds()
        {
            Load();
            // At 29 idle seconds no yawn is logged and by 31 one is, which places the threshold at
            // 30 seconds.
            EngineHost.RunSeconds(29f);
            Assert.DoesNotContain(EngineHost.Records, r => r.EndsWith(" yawn"));
            EngineHost.RunSeconds(2f);
            Assert.Contains(EngineHost.Records, r => r.StartsWith("[animator] Happo_") && r.EndsWith(" yawn"));
        }

        [Fact]
        public void LiftingAndDroppingACharacterPlaysItsLinesAndShowsTheIdeaOverATarget()
        {
            FootballScreen screen = Load();
            Happo happo = screen.happos[0];
            Vector2 from = At("Happo1"), to = At("CutGrassTask") + new Vector2(0f, 600f);
            // Holding the button without releasing; one step is enough for the character to be
            // picked up.
            EngineHost.SetMouse(from, true);
            EngineHost.Step();
            Assert.Equal(Happo.HappoState.Held, happo.currentState);
            Assert.True(Harness.Logged("[audio] play vo_lift_striker"));
            // Hovering the held character over the task shows the idea bulb; moving 600 px above
            // the task hides it again.
            EngineHost.SetMouse(At("CutGrassTask"), true);
            EngineHost.Step(3);
            Assert.True(happo.happoIdeaBulb.IsActive());
            EngineHost.SetMouse(to, true);
            EngineHost.Step(3);
            Assert.False(happo.happoIdeaBulb.IsActive());
            // Releasing away from any task puts the character back to Idle with its drop line and
            // starts no task.
            EngineHost.SetMouse(to, false);
            EngineHost.Step(2);
            Assert.Equal(Happo.HappoState.Idle, happo.currentState);
            Assert.True(Harness.Logged("[audio] play vo_drop_striker"));
            Assert.Null(screen.activeTask);
        }

        // Let go in the air, a character falls and stops near where it lands instead of sliding on.
        [Fact]
        public void ALiftedCharacterLetGoComesToRestOnTheFloorNearWhereItWasDropped()
        {
            FootballScreen screen = Load();
            Transform happo = screen.happos[0].transform;
            // Lifted 100 px right and 400 px up and let go there in the air.
            Player.Commands.Drag(At("Happo1"), At("Happo1") + new Vector2(100f, 400f), 1f);
            float x = happo.position.x;
            EngineHost.RunSeconds(3f);
            // After falling, x is within one unit of where it was let go and y is on the floor at
            // about 0.
            Assert.True(Mathf.Abs(happo.position.x - x) < 1f && Mathf.Abs(happo.position.y) < 0.01f);
        }

        [Fact]
        public void APropGivenToACharacterAttachesToItsBoneAndTriggersItsAnimation()
        {
            FootballScreen screen = Load();
            var prop = Find<HappoProp>("Vuvuzela");
            Drag("Vuvuzela", "Happo2");
            // The prop is reparented under a child named Prop_Ctrl whose root is the second
            // character.
            Assert.Equal("Prop_Ctrl", prop.transform.parent.name);
            Assert.Same(screen.happos[1].transform, prop.transform.parent.root);
            Assert.True(Harness.Logged("[analytics] TrackAction prop_picked_up prop_name=Vuvuzela"));
            Assert.True(Harness.Logged("[analytics] TrackAction prop_dropped_on_happo prop_name=Vuvuzela"));
            Assert.True(Harness.Logged("[audio] play prop_use"));
            // The receiving character's attract animator records the prop's trigger and the
            // character enters InteractingWithProp.
            Assert.Contains("prop_vuvuzela", screen.happos[1].attractAnimator.firedTriggers);
            Assert.Equal(Happo.HappoState.InteractingWithProp, screen.happos[1].currentState);
        }

        [Fact]
        public void APropLeftOnTheFloorLandsWithItsSoundAndGoesHomeAfterTenSeconds()
        {
            Load();
            var prop = Find<HappoProp>("BubbleGun");
            Vector3 home = prop.transform.position;
            // Clearing the records first means the prop_drop line checked below can only come from
            // this throw.
            EngineHost.Records.Clear();
            Player.Commands.Drag(At("BubbleGun"), At("BubbleGun") + new Vector2(250f, 300f), 0.5f);
            // By 1.5 s the thrown prop has landed away from home; by 11 s in all it is back within
            // 0.01 of home.
            EngineHost.RunSeconds(1.5f);
            Assert.True(Harness.Logged("[audio] play prop_drop"));
            Assert.True(Vector3.Distance(home, prop.transform.position) > 0.1f);
            EngineHost.RunSeconds(9.5f);
            Assert.True(Vector3.Distance(home, prop.transform.position) < 0.01f);
        }

        [Fact]
        public void ThePulserPulsesTheNextPropEveryFiveSeconds()
        {
            Load();
            var first = Find<HappoProp>("Vuvuzela");
            var second = Find<HappoProp>("BubbleGun");
            Vector3 scale = first.transform.localScale;
            // At 5.5 s only the first prop is scaled up by more than 1.2 times; five seconds later
            // the second one is.
            EngineHost.RunSeconds(5.5f);
            Assert.True(first.transform.localScale.x > scale.x * 1.2f);
            Assert.Equal(scale, second.transform.localScale);
            EngineHost.RunSeconds(5f);
            Assert.True(second.transform.localScale.x > scale.x * 1.2f);
        }

        // A character let go on a target while its idea bulb fades in: the bulb is hidden and stays so, and the next
        // lift over a target shows it again; a bulb shown at once while it fades out stays shown.
        [Fact]
        public void TheIdeaBulbKeepsTheLastStateItWasGivenDuringAFade()
        {
            FootballScreen screen = Load();
            HappoIdeaBulb bulb = screen.happos[0].happoIdeaBulb;
            // A 0.1 s drag drops the character on the task while the bulb is still fading in, and
            // Escape then closes the task.
            Drag("Happo1", "CutGrassTask", 0.1f);
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunSeconds(1f);
            Assert.False(bulb.IsActive() || bulb.gameObject.activeSelf);
            // Hide followed at once by Show: the later call wins and the bulb ends up shown.
            bulb.Hide(false);
            bulb.Show(true);
            EngineHost.RunSeconds(0.5f);
            Assert.True(bulb.IsActive() && bulb.gameObject.activeSelf);
        }

        // In a scene without a payoff, a tap once all tasks are done still reaches the tasks.
        [Fact]
        public void WithoutAPayoffATapAfterAllTasksStillBeginsATask()
        {
            FootballScreen screen = Load();
            // Removing the payoff and forcing PrePayoff stands for a scene whose tasks are all
            // done.
            screen.payoff = null;
            screen.gameState = GameScreen.GameState.PrePayoff;
            Player.Commands.Tap(At("CutGrassTask"));
            Assert.Same(screen.tasks[0], screen.activeTask);
            // No exception line may appear, so the tap path must cope with the null payoff.
            Assert.False(Has("[exception]"));
        }
    }
}
