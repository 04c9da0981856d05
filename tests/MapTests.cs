/*
 * Checks the level-select map on a run that has already seen the privacy pages and the tutorial,
 * opened from the main menu by switching ScreenManager to LevelSelect. The map's carousel moves a
 * camera along x between snapPositions, one for each entry in carousel.entries, so most checks
 * compare the camera's local x with a snap position. Scene changes are checked through the [scene]
 * lines in EngineHost.Records, which give the order of loads and unloads. xUnit's precision
 * argument in these Assert.Equal calls is a count of decimal places, so 1 means the two values
 * must match once rounded to one decimal.
 */
using UnityEngine;
using Xunit;
using static Player.Commands;

namespace Tests
{
    public class MapTests
    {
        // A later run (privacy and tutorial seen) that opens the map from the main menu.
        static LevelSelectScreen OpenMap()
        {
            // Setting both prefs to 1 lets the boot skip the privacy pages and the tutorial and
            // land on the title after the intro.
            Harness.Boot(1, ("seen_gdpr_popup", 1), ("seen_intro_tutorial", 1));
            EngineHost.RunSeconds(Player.MainScene.IntroVideoLength + 1f);
            ScreenManager.Instance.SetState(ScreenState.LevelSelect, true);
            // Gives the map 1.5 seconds to open before it is returned.
            EngineHost.RunSeconds(1.5f);
            return ScreenManager.Instance.levelSelectScreen;
        }

        static float CameraX(LevelSelectScreen map)
        {
            // Only local x is compared, because the carousel moves the camera along x.
            return map.carousel.parentCamera.transform.localPosition.x;
        }

        [Fact]
        public void FirstLoadPansFromTheLastEntryToTheSecondWithTheButtonsOff()
        {
            LevelSelectScreen map = OpenMap();
            // The first load starts on the last entry, index 7, with the buttons disabled while
            // the camera pans.
            Assert.Equal(map.carousel.snapPositions[7], CameraX(map), 1);
            Assert.False(map.carousel.entries[1].GetComponent<LevelButton>().enabled);
            Assert.True(map.carousel.entries[7].activeSelf);
            // After 13 seconds the pan rests on entry 1, the buttons are on and entry 7 is hidden;
            // three more seconds bring the balloon to entry 0's x.
            EngineHost.RunSeconds(13f);
            Assert.Equal(map.carousel.snapPositions[1], CameraX(map), 2);
            Assert.True(map.carousel.entries[1].GetComponent<LevelButton>().enabled);
            Assert.False(map.carousel.entries[7].activeSelf);
            EngineHost.RunSeconds(3f);
            Assert.Equal(map.carousel.snapPositions[0], map.hotAirBalloon.localPosition.x, 2);
        }

        [Fact]
        public void TheRocketEntryShowsTheRocketColoursPaintedInThisRun()
        {
            Harness.Boot(1, ("seen_gdpr_popup", 1), ("seen_intro_tutorial", 1));
            // The cone colour is set before the map opens, so it reaches renderer 0 while renderer
            // 3 keeps the default colour.
            SettingsModule.Instance.rocketConeColour = Color.red;
            EngineHost.RunSeconds(Player.MainScene.IntroVideoLength + 1f);
            ScreenManager.Instance.SetState(ScreenState.LevelSelect, true);
            EngineHost.RunSeconds(1.5f);
            MeshRenderer[] rocket = ScreenManager.Instance.levelSelectScreen.rocketMeshRenderers;
            Assert.Equal(Color.red, rocket[0].material.GetColor("_Color"));
            Assert.Equal(SettingsModule.Instance.rocketDefaultColour, rocket[3].material.GetColor("_Color"));
        }

        [Fact]
        public void ADragOverAnEntryFlingsToTheNextWithoutPressingIt()
        {
            LevelSelectScreen map = OpenMap();
            EngineHost.RunSeconds(13f);
            // A 300 px leftward drag in 0.3 s starting on an entry moves the selection from 1 to 2
            // and never starts a scene load.
            Drag(new Vector2(1200f, 500f), new Vector2(900f, 500f), 0.3f);
            EngineHost.RunSeconds(3f);
            Assert.Equal(2, map.carousel.selectedIndex);
            Assert.Equal(map.carousel.snapPositions[2], CameraX(map), 1);
            Assert.DoesNotContain(EngineHost.Records, r => r.StartsWith("[scene] load LoadScene"));
            // Idle hints: a wiggle after 8 s, then the hand pressing the current entry 8 s later.
            int presses = EngineHost.Records.FindAll(r => r == "[animator] Hand Animator press").Count;
            // Seventeen seconds covers the 8 s wiggle and the 8 s wait before the hand presses, so
            // at least one new press is logged.
            EngineHost.RunSeconds(17f);
            Assert.True(EngineHost.Records.FindAll(r => r == "[animator] Hand Animator press").Count > presses);
        }

        [Fact]
        public void BackGoesToTheMainMenuAndSettingsOpensTheKeypad()
        {
            LevelSelectScreen map = OpenMap();
            EngineHost.RunSeconds(13f);
            Tap(ScreenPointOf("Settings Button"));
            Assert.True(ScreenManager.Instance.keypadPopup.gameObject.activeSelf);
            // The keypad is closed by hand so the Back tap reaches the map.
            ScreenManager.Instance.keypadPopup.gameObject.SetActive(false);
            Tap(ScreenPointOf("Back Button"));
            EngineHost.RunSeconds(2f);
            Assert.Equal(ScreenState.MainMenu, ScreenManager.Instance.CurrentState);
            Assert.False(map.gameObject.activeSelf);
        }

        [Fact]
        public void TheFootballEntryLoadsFootballThroughLoadSceneAndBackReturnsToTheMap()
        {
            LevelSelectScreen map = OpenMap();
            EngineHost.RunSeconds(13f);
            // Tapping the Football entry first loads LoadScene, which exists two steps later.
            Tap(ScreenPointOf("Football"));
            EngineHost.Step(2);
            Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("LoadScene").IsValid());
            // A second LoadLevel call during that load does not change the target: the scene
            // records below show Football loading.
            LoadingScreen.LoadLevel("Party");
            EngineHost.RunSeconds(4f);
            Assert.True(Harness.Logged("[analytics] TrackState football_screen"));
            string[] loads = EngineHost.Records.FindAll(r => r.StartsWith("[scene]")).ToArray();
            // The exact order: LoadScene is added, Main unloaded, Football added, then LoadScene
            // unloaded.
            Assert.Equal(new[] { "[scene] load Main", "[scene] load LoadScene (additive)", "[scene] unload Main", "[scene] load Football (additive)", "[scene] unload LoadScene" }, loads);
            Assert.Equal("Football", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Contains(EngineHost.Records, r => r.StartsWith("[audio] play transition_out_0"));

            // The location frame's placeholder task would take Back; a location starts with none open.
            Object.FindObjectOfType<GameScreen>().activeTask = null;
            // Escape from the location unloads Football and returns to Main with the map open and
            // the camera on snap position 2.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunSeconds(4f);
            Assert.True(Harness.Logged("[scene] unload Football"));
            Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(ScreenState.LevelSelect, ScreenManager.Instance.CurrentState);
            Assert.Equal(map.carousel.snapPositions[2], CameraX(ScreenManager.Instance.levelSelectScreen), 1);
            // The entry the camera came back to is pressable, and Back from that location also returns to the map.
            Tap(ScreenPointOf("Party"));
            EngineHost.RunSeconds(4f);
            Assert.Equal("Party", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Object.FindObjectOfType<GameScreen>().activeTask = null;
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunSeconds(4f);
            Assert.Equal(ScreenState.LevelSelect, ScreenManager.Instance.CurrentState);
            // Calling the map's Back handler directly returns to the main menu the same way the
            // button does.
            ScreenManager.Instance.levelSelectScreen.BackButtonPressed();
            EngineHost.RunSeconds(2f);
            Assert.Equal(ScreenState.MainMenu, ScreenManager.Instance.CurrentState);
        }

        [Fact]
        public void TheCarouselCameraKeepsItsHeightAndDepthAndItsPlaceThroughAZeroTimeScale()
        {
            Harness.Boot(1, ("seen_gdpr_popup", 1), ("seen_intro_tutorial", 1));
            EngineHost.RunSeconds(Player.MainScene.IntroVideoLength + 1f);
            LevelSelectScreen map = ScreenManager.Instance.levelSelectScreen;
            Transform camera = map.carousel.parentCamera.transform;
            // Height 0.5 and depth -1 are set before the map opens; the checks below show the
            // carousel moves only x.
            camera.localPosition = new Vector3(0f, 0.5f, -1f);
            ScreenManager.Instance.SetState(ScreenState.LevelSelect, true);
            EngineHost.RunSeconds(14.5f);
            Assert.Equal(0.5f, camera.localPosition.y, 3);
            Drag(new Vector2(1200f, 500f), new Vector2(900f, 500f), 0.3f);
            EngineHost.RunSeconds(3f);
            Assert.Equal(0.5f, camera.localPosition.y, 3);
            Assert.Equal(-1f, camera.localPosition.z, 3);
            // Three frames at a zero time scale must not move the camera off entry 2 once time
            // runs again.
            Time.timeScale = 0f;
            EngineHost.Step(3);
            Time.timeScale = 1f;
            EngineHost.RunSeconds(1f);
            Assert.Equal(map.carousel.snapPositions[2], CameraX(map), 1);

            // A carousel with no camera set takes the main camera as soon as it is enabled.
            var go = new GameObject("Carousel");
            // The object is inactive while the component is added, so snapPositions and an empty
            // entries array are in place before it is enabled.
            go.SetActive(false);
            MapCarousel carousel = go.AddComponent<MapCarousel>();
            carousel.snapPositions = map.carousel.snapPositions;
            carousel.entries = new GameObject[0];
            go.SetActive(true);
            Assert.DoesNotContain(EngineHost.Records, r => r.StartsWith("[exception]"));
            Assert.Equal(Camera.main, carousel.parentCamera);
        }
    }
}
