/*
 * Tests of the intro tutorial drive the game with simulated mouse drags, presses and engine time
 * steps, then check screen state, logged analytics lines and object activity. Each test starts
 * from BootToTutorial, so it runs from a fresh boot with the popup closed. Within a test, the
 * steps depend on the ones before, because each drag is only valid once the previous task has
 * finished.
 */
using UnityEngine;
using Xunit;
using static Player.Commands;

namespace Tests
{
    public class TutorialTests
    {
        // A fresh run up to the tutorial: the intro, then the privacy popup closed.
        static TutorialScreen BootToTutorial()
        {
            Harness.Boot();
            EngineHost.RunSeconds(Player.MainScene.IntroVideoLength + 1f);
            // Closing the popup starts the change to the tutorial, and two seconds let it finish.
            ScreenManager.Instance.gdprScreen.gdprPageManager.ClosePopup();
            EngineHost.RunSeconds(2f);
            Assert.Equal(ScreenState.Tutorial, ScreenManager.Instance.CurrentState);
            return ScreenManager.Instance.tutorialScreen;
        }

        [Fact]
        public void LiftingDroppingOnTheCrossPanningAndBoardingTheBalloonEndsInLevelSelect()
        {
            TutorialScreen tutorial = BootToTutorial();
            // The -1 default makes the check fail if the stored happo type was never written.
            Assert.Equal((int)tutorial.happo.happoPrefabController.GetCurrentHappoType(), PlayerPrefs.GetInt("intro_tutorial_happo_type", -1));

            Vector2 happo = ScreenPointOf("Happo");
            // A 300-pixel upward drag completes the lift task, but the balloon stays hidden until
            // the drop on the cross.
            Drag(happo, happo + new Vector2(0f, 300f), 1f);
            EngineHost.RunSeconds(1f);
            Assert.True(Harness.Logged("[analytics] TrackAction completed_task task_name=tutorial_move_happo_up"));
            Assert.False(tutorial.hotAirBalloon.gameObject.activeSelf);

            // Dropping 100 pixels above the cross shows the balloon and disables picking. Three
            // more seconds let the balloon settle within 0.01 of its target.
            Drag(ScreenPointOf("Happo"), ScreenPointOf("Cross") + new Vector2(0f, 100f), 2f);
            EngineHost.RunSeconds(1f);
            Assert.True(tutorial.hotAirBalloon.gameObject.activeSelf);
            Assert.False(tutorial.picker.enabled);
            EngineHost.RunSeconds(3f);
            Assert.True(Vector3.Distance(new Vector3(4.83f, 0.327f, 2.665f), tutorial.hotAirBalloon.transform.localPosition) < 0.01f);
            Assert.False(tutorial.startingWorldRightCollider.gameObject.activeSelf);

            // A right-to-left drag across the screen completes the pan task and enables picking
            // again.
            Drag(new Vector2(1700f, 500f), new Vector2(200f, 500f), 1f);
            EngineHost.RunSeconds(1f);
            Assert.True(Harness.Logged("[analytics] TrackAction completed_task task_name=tutorial_pan_camera"));
            Assert.True(tutorial.picker.enabled);

            // Six seconds cover the balloon's departure, after which level select is shown, the
            // seen flag is stored and the tutorial world is hidden.
            Drag(ScreenPointOf("Happo"), ScreenPointOf("HotAirBalloon"), 2f);
            Assert.True(tutorial.balloonHappoPrefabController.gameObject.activeSelf);
            EngineHost.RunSeconds(6f);
            Assert.Equal(ScreenState.LevelSelect, ScreenManager.Instance.CurrentState);
            Assert.Equal(1, PlayerPrefs.GetInt("seen_intro_tutorial", 0));
            Assert.False(tutorial.tutorialWorldRoot.activeSelf);
        }

        [Fact]
        public void HintsFollowIdleTime()
        {
            TutorialScreen tutorial = BootToTutorial();
            EngineHost.RunSeconds(2f);
            Assert.True(tutorial.liftHappoSpline.IsHandHelperActive());
            Vector2 happo = ScreenPointOf("Happo");
            // Holding the mouse on Happo hides the hand within two frames. After release, the hint
            // is still off at 1.5 seconds and back by 2.5.
            EngineHost.SetMouse(happo, true);
            EngineHost.Step(2);
            Assert.False(tutorial.liftHappoSpline.handHelper.IsActive());
            EngineHost.SetMouse(happo, false);
            EngineHost.RunSeconds(1.5f);
            Assert.False(tutorial.liftHappoSpline.IsHandHelperActive());
            EngineHost.RunSeconds(1f);
            Assert.True(tutorial.liftHappoSpline.IsHandHelperActive());
            // A growing count of records ending in " wave" shows the hint keeps repeating while
            // idle.
            int waves = EngineHost.Records.FindAll(r => r.EndsWith(" wave")).Count;
            EngineHost.RunSeconds(6f);
            Assert.True(EngineHost.Records.FindAll(r => r.EndsWith(" wave")).Count > waves);
        }

        [Fact]
        public void ATouchWhileTheHintHandWaitsToLoopAgainDoesNotStopTheHints()
        {
            TutorialScreen tutorial = BootToTutorial();
            TutorialHelpSpline spline = tutorial.liftHappoSpline;
            // Stepping for up to 600 frames finds the gap where the hint is active but the hand is
            // hidden between loops.
            for (int i = 0; i < 600 && !(spline.IsHandHelperActive() && !spline.handHelper.IsActive()); i++)
            {
                EngineHost.Step();
            }
            Assert.True(spline.IsHandHelperActive() && !spline.handHelper.IsActive());
            EngineHost.SetMouse(new Vector2(1700f, 900f), true);
            EngineHost.Step(2);
            EngineHost.SetMouse(new Vector2(1700f, 900f), false);
            Assert.False(spline.IsHandHelperActive());
            // Three idle seconds after the touch are enough for the hand to show again.
            EngineHost.RunSeconds(3f);
            Assert.True(spline.handHelper.IsActive());
        }
    }
}
