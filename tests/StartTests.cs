/*
 * Two xUnit tests boot the game through Harness and run engine time just past the intro video's
 * length, then check the screen that follows. On a fresh run this is the privacy popup; with the
 * seen_gdpr_popup entry supplied, it is the main menu.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstRunPlaysTheIntroVideoThenShowsThePrivacyPopup()
        {
            Harness.Boot();
            Assert.Equal(ScreenState.IntroVideo, ScreenManager.Instance.CurrentState);
            // The extra second lets the end-of-video handling run before anything is asserted.
            EngineHost.RunSeconds(Player.MainScene.IntroVideoLength + 1f);
            Assert.True(Harness.Logged("[analytics] TrackState boomerang_video_screen"));
            Assert.Contains(EngineHost.Records, r => r.StartsWith("[video] end"));
            Assert.Equal(ScreenState.GDPR, ScreenManager.Instance.CurrentState);
            Assert.True(ScreenManager.Instance.gdprScreen.gdprPopupCanvas.gameObject.activeInHierarchy);
        }

        [Fact]
        public void SeenPrivacyPopupGoesToTheMainMenuAfterTheIntro()
        {
            Harness.Boot(1, ("seen_gdpr_popup", 1));
            EngineHost.RunSeconds(Player.MainScene.IntroVideoLength + 1f);
            Assert.Equal(ScreenState.MainMenu, ScreenManager.Instance.CurrentState);
        }
    }
}
