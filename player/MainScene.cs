using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using VeltaNor;

namespace Player
{
    // The Main scene: the menu flow under ScreenManager, as the inspector had wired it.
    public static partial class MainScene
    {
        public static float IntroVideoLength = 5f;

        public static void Build()
        {
            Player.Build.Camera("Main Camera", new Vector3(0f, 1f, -10f), true);
            Player.Build.Add<EventSystem>("EventSystem");
            Player.Build.Add<AudioController>("AudioController");
            Player.Build.Add<AnalyticsInitialiser>("AnalyticsInitialiser");
            Player.Build.Add<AudioSettingsChecker>("AudioSettingsChecker");
            Transform canvas = Player.Build.Canvas("Canvas").transform;

            IntroVideoScreen intro = Screen<IntroVideoScreen>("IntroVideoScreen", canvas);
            intro.videoPlayer = intro.gameObject.AddComponent<VideoPlayer>();
            intro.videoPlayer.clip = new VideoClip { name = "intro", length = IntroVideoLength };
            intro.audioSource = intro.gameObject.AddComponent<AudioSource>();

            GDPRScreen gdpr = Screen<GDPRScreen>("GDPRScreen", canvas);
            gdpr.gdprPopupCanvas = Player.Build.Canvas("GDPR Popup Canvas", gdpr.transform, 10);
            gdpr.gdprPopupCanvas.gameObject.SetActive(false);
            gdpr.gdprPageManager = PrivacyPopup(gdpr.gdprPopupCanvas.transform);

            TutorialScreen tutorial = Screen<TutorialScreen>("TutorialScreen", canvas);
            MainMenuScreen mainMenu = Screen<MainMenuScreen>("MainMenuScreen", canvas);
            mainMenu.gdprPopupCanvas = gdpr.gdprPopupCanvas;
            mainMenu.gdprPageManager = gdpr.gdprPageManager;
            SettingsScreen settings = Screen<SettingsScreen>("SettingsScreen", canvas);
            LevelSelectScreen levelSelect = Screen<LevelSelectScreen>("LevelSelectScreen", canvas);
            KeypadPopup keypad = Player.Build.Fill(Player.Build.Stretch("KeypadPopup", canvas).gameObject.AddComponent<KeypadPopup>());

            var manager = Player.Build.Add<ScreenManager>("ScreenManager");
            manager.introVideoScreen = intro;
            manager.gdprScreen = gdpr;
            manager.tutorialScreen = tutorial;
            manager.mainMenuScreen = mainMenu;
            manager.settingsScreen = settings;
            manager.levelSelectScreen = levelSelect;
            manager.keypadPopup = keypad;
            manager.squareTransition = Squares(canvas);
            Tutorial(tutorial);
            LevelSelect(levelSelect);
            foreach (BaseScreen screen in new BaseScreen[] { intro, gdpr, tutorial, mainMenu, settings, levelSelect })
            {
                Player.Build.Fill(screen, 3);
            }
        }

        static T Screen<T>(string name, Transform canvas) where T : BaseScreen
        {
            RectTransform rect = Player.Build.Stretch(name, canvas);
            var screen = rect.gameObject.AddComponent<T>();
            screen.canvasGroup = rect.gameObject.AddComponent<CanvasGroup>();
            return screen;
        }

        // The privacy pages popup: pages "Popup Page 1..3" under the PopUpManager.
        static PopUpManager PrivacyPopup(Transform canvas)
        {
            RectTransform root = Player.Build.Stretch("GDPR Popup", canvas);
            var popup = root.gameObject.AddComponent<PopUpManager>();
            popup.IncludePermissionsPage = true;
            popup.IncludeNotificationsPage = true;
            popup.background = Player.Build.Stretch("Background", root, typeof(Image)).gameObject.AddComponent<FadeOutBack>();
            popup.background.back = popup.background.GetComponent<Image>();
            for (int i = 1; i <= 3; i++)
            {
                RectTransform page = Player.Build.Stretch("Popup Page " + i, root);
                var fade = page.gameObject.AddComponent<FadeOutPage>();
                fade.isFirstPage = i == 1;
                Player.Build.Fill(fade);
                Player.Build.Fill(page.gameObject.AddComponent<PageManager>());
            }
            popup.webViewManager = Player.Build.Add<WebViewObject>("WebView", root);
            popup.exitWebView = Player.Build.Button("Exit Web View", root, new Vector2(0f, 400f), popup.OnWebExit);
            return Player.Build.Fill(popup);
        }

        // The square-tile wipe that covers the screen between menus.
        public static SquareTransition Squares(Transform canvas)
        {
            RectTransform root = Player.Build.Stretch("SquareTransition", canvas);
            for (int i = 0; i < 12; i++)
            {
                Player.Build.Rect("Square " + i, root, new Vector2(-750f + (i % 6) * 300f, i < 6 ? 270f : -270f), new Vector2(320f, 540f), typeof(Image));
            }
            return root.gameObject.AddComponent<SquareTransition>();
        }
    }

    // LoadScene: the loading screen with its own square transition, loaded additively between locations.
    public static class LoadScene
    {
        public static void Build()
        {
            Transform canvas = Player.Build.Canvas("Loading Canvas", null, 100).transform;
            var loading = Player.Build.Add<LoadingScreen>("LoadingScreen");
            loading.transition = MainScene.Squares(canvas);
        }
    }
}
