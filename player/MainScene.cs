/*
 * Builds the Main scene's menus in code. It makes a main camera and the shared event, audio and
 * analytics objects, then one canvas holding every screen, and a ScreenManager referencing each
 * screen, the keypad and a square transition. Build is the only entry point. It creates the
 * screens first so later steps can cross-wire them: the main menu reuses the GDPR popup canvas and
 * page manager. It then fills the tutorial and level select screens and passes each screen to Fill
 * with 3. The two fonts are static fields set at the top of Build and read by Keypad, Settings and
 * Btn, so those must run after them. Small factories fix each element's size and components.
 * LoadScene reuses Squares for its own canvas.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using VeltaNor;

namespace Player
{
    // The Main scene: the menu flow under ScreenManager, as the inspector had wired it.
    public static partial class MainScene
    {
        /// <summary>
        /// Read once, when Build makes the intro clip. Changing it afterwards does not alter a clip
        /// already built.
        /// </summary>
        public static float IntroVideoLength = 5f;
        static Font defaultFont, arabicFont;

        public static void Build()
        {
            Player.Build.Camera("Main Camera", new Vector3(0f, 1f, -10f), true);
            // Both fonts must exist before Keypad, Settings and Btn read them below.
            defaultFont = new Font("Default Font");
            arabicFont = new Font("Arabic Font");
            Player.Build.Add<EventSystem>("EventSystem");
            Player.Build.Add<AudioController>("AudioController");
            Player.Build.Add<AnalyticsInitialiser>("AnalyticsInitialiser");
            Player.Build.Add<AudioSettingsChecker>("AudioSettingsChecker");
            Transform canvas = Player.Build.Canvas("Canvas").transform;

            IntroVideoScreen intro = Screen<IntroVideoScreen>("IntroVideoScreen", canvas);
            intro.videoPlayer = intro.gameObject.AddComponent<VideoPlayer>();
            // The clip's length comes from IntroVideoLength.
            intro.videoPlayer.clip = new VideoClip { name = "intro", length = IntroVideoLength };
            intro.audioSource = intro.gameObject.AddComponent<AudioSource>();

            GDPRScreen gdpr = Screen<GDPRScreen>("GDPRScreen", canvas);
            gdpr.gdprPopupCanvas = Player.Build.Canvas("GDPR Popup Canvas", gdpr.transform, 10);
            // Anchors from 0 to 1 with a zero sizeDelta make the popup canvas fill its parent
            // exactly.
            var popupRect = (RectTransform)gdpr.gdprPopupCanvas.transform;
            popupRect.anchorMin = Vector2.zero;
            popupRect.anchorMax = Vector2.one;
            popupRect.sizeDelta = Vector2.zero;
            // Kept hidden until something activates it.
            gdpr.gdprPopupCanvas.gameObject.SetActive(false);
            gdpr.gdprPageManager = PrivacyPopup(gdpr.gdprPopupCanvas.transform);

            TutorialScreen tutorial = Screen<TutorialScreen>("TutorialScreen", canvas);
            MainMenuScreen mainMenu = Screen<MainMenuScreen>("MainMenuScreen", canvas);
            // The main menu gets the same popup canvas and page manager as the GDPR screen, so
            // both open a single popup.
            mainMenu.gdprPopupCanvas = gdpr.gdprPopupCanvas;
            mainMenu.gdprPageManager = gdpr.gdprPageManager;
            SettingsScreen settings = Screen<SettingsScreen>("SettingsScreen", canvas);
            LevelSelectScreen levelSelect = Screen<LevelSelectScreen>("LevelSelectScreen", canvas);
            KeypadPopup keypad = Keypad(canvas);
            MainMenu(mainMenu);
            Settings(settings);

            var manager = Player.Build.Add<ScreenManager>("ScreenManager");
            manager.introVideoScreen = intro;
            manager.gdprScreen = gdpr;
            manager.tutorialScreen = tutorial;
            manager.mainMenuScreen = mainMenu;
            manager.settingsScreen = settings;
            manager.levelSelectScreen = levelSelect;
            manager.keypadPopup = keypad;
            // The square transition is created after all screens and the keypad, so it is the last
            // child of the canvas and draws over them.
            manager.squareTransition = Squares(canvas);
            // Tutorial runs after the manager holds the tutorial screen. It pulls that screen out
            // of the canvas into world space.
            Tutorial(tutorial);
            LevelSelect(levelSelect);
            // Only these six screens are passed to Fill. The keypad and the help screen made in
            // Settings are not.
            foreach (BaseScreen screen in new BaseScreen[] { intro, gdpr, tutorial, mainMenu, settings, levelSelect })
            {
                Player.Build.Fill(screen, 3);
            }
        }

        /// <summary>
        /// Every screen gets a CanvasGroup, stored in its canvasGroup field.
        /// </summary>
        static T Screen<T>(string name, Transform canvas) where T : BaseScreen
        {
            RectTransform rect = Player.Build.Stretch(name, canvas);
            var screen = rect.gameObject.AddComponent<T>();
            screen.canvasGroup = rect.gameObject.AddComponent<CanvasGroup>();
            return screen;
        }

        // The privacy pages popup: pages "Popup Page 1..3" under the PopUpManager, page 1 drawn on top, their texts
        // filled by the LocalisationManager from the veltanor JSON and given fonts by the FontManager.
        static PopUpManager PrivacyPopup(Transform canvas)
        {
            RectTransform root = Player.Build.Stretch("GDPR Popup", canvas);
            var popup = root.gameObject.AddComponent<PopUpManager>();
            popup.IncludePermissionsPage = true;
            popup.IncludeNotificationsPage = true;
            popup.background = Player.Build.Stretch("Background", root, typeof(Image)).gameObject.AddComponent<FadeOutBack>();
            popup.background.back = popup.background.GetComponent<Image>();
            var loc = popup.localisationManager = Player.Build.Add<LocalisationManager>("LocalisationManager", root);
            var fonts = loc.fontManager = Player.Build.Add<FontManager>("FontManager", root);
            fonts.localisationManager = loc;
            // Four empty font assets: a header and a body font for the "default" and "ar" codes.
            fonts.fontsByCountry = new[] { TmpFont("default", FontGroup.HEADER), TmpFont("default", FontGroup.BODY), TmpFont("ar", FontGroup.HEADER), TmpFont("ar", FontGroup.BODY) };
            var aspect = Player.Build.Add<AspectRatioCalculator>("AspectRatioCalculator", root);
            aspect.minAspectRatio = 1.33f;
            aspect.maxAspectRatio = 2.2f;
            // Pages are built from 3 down to 1, so page 1 is the last sibling. Unity UI draws
            // later siblings on top.
            for (int i = 3; i >= 1; i--)
            {
                PrivacyPage(popup, root, i);
            }
            // Collected only after all three pages exist, and including inactive objects, so every
            // page's texts are registered.
            var boxes = root.GetComponentsInChildren<LocalisedText>(true);
            loc.localisedTextBoxes = boxes;
            // Texts are split by object name. Those named "Header" get header fonts, and every
            // other localised text (bodies, button labels, toggle labels, links) gets body fonts.
            fonts.headTextBoxes = System.Array.FindAll(boxes, b => b.name == "Header").Select(b => b.GetComponent<TMPro.TextMeshProUGUI>()).ToArray();
            fonts.bodyTextBoxes = System.Array.FindAll(boxes, b => b.name != "Header").Select(b => b.GetComponent<TMPro.TextMeshProUGUI>()).ToArray();
            popup.webViewManager = Player.Build.Add<WebViewObject>("WebView", root);
            // The exit button sits 400 above centre and calls OnWebExit.
            popup.exitWebView = Player.Build.Button("ExitWebView", root, new Vector2(0f, 400f), popup.OnWebExit);
            return popup;
        }

        /// <summary>
        /// Makes a new empty TMP font asset for one code and group. For example, ("ar",
        /// FontGroup.BODY) gives an asset named "ar BODY" listed for the "ar" code only.
        /// </summary>
        static AssociatedFont TmpFont(string code, FontGroup group)
        {
            var asset = ScriptableObject.CreateInstance<TMPro.TMP_FontAsset>();
            asset.name = code + " " + group;
            return new AssociatedFont { fontAsset = asset, fontGroup = group, countryCodes = new[] { code } };
        }

        // A page: a panel with its header and a scroll view of body text, laid out by the page's fitters, and its
        // Next button; page 1 has the terms toggle and the policy links, page 3 the notifications toggle. The panel hangs
        // from the page's top, where its justification counts from (so it centres the panel); the body stacks from the
        // top of the scroll content.
        static void PrivacyPage(PopUpManager popup, RectTransform root, int number)
        {
            RectTransform page = Player.Build.Stretch("Popup Page " + number, root);
            var fade = page.gameObject.AddComponent<FadeOutPage>();
            fade.isFirstPage = number == 1;
            // Page 1 gets a Page1Manager, page 3 a Page3Manager and page 2 the base PageManager.
            // The casts further down rely on this choice.
            PageManager manager = number == 1 ? page.gameObject.AddComponent<Page1Manager>() : number == 3 ? page.gameObject.AddComponent<Page3Manager>() : page.gameObject.AddComponent<PageManager>();
            RectTransform panel = Player.Build.Rect("Panel", page, new Vector2(0f, 60f), new Vector2(1200f, 700f), typeof(Image));
            panel.anchorMin = panel.anchorMax = panel.pivot = new Vector2(0.5f, 1f);
            RectTransform header = Localised("Header", panel, new Vector2(0f, 280f), "page" + number + "_title");
            RectTransform scroll = Player.Build.Rect("Scroll View", panel, new Vector2(0f, 0f), new Vector2(1100f, 400f));
            // The content starts with zero height. The positioner and adaptive scroll below handle
            // its layout.
            RectTransform content = Player.Build.Rect("Content", scroll, Vector2.zero, new Vector2(1100f, 0f));
            content.gameObject.AddComponent<ResetRectTransform>();
            RectTransform body = Localised("Body", content, Vector2.zero, "page" + number + "_body");
            // The body is 1100 by 240 and anchored to the top centre of the content.
            body.sizeDelta = new Vector2(1100f, 240f);
            body.anchorMin = body.anchorMax = new Vector2(0.5f, 1f);
            manager.elementPositioner = content.gameObject.AddComponent<ElementPositioner>();
            manager.elementPositioner.spacing = 20;
            manager.elementPositioner.container = manager.elementPositioner.contentParent = content;
            manager.adaptiveScroll = scroll.gameObject.AddComponent<AdaptiveScrollRect>();
            manager.adaptiveScroll.scrollRect = scroll;
            manager.adaptiveScroll.contentRect = content;
            // The scroll's maximum size equals the scroll view's own 1100 by 400.
            manager.adaptiveScroll.scrollMaxSize = new Vector2(1100f, 400f);
            manager.panelFitter = panel.gameObject.AddComponent<FitToContent>();
            manager.panelFitter.panel = panel;
            // The panel fitter is given only the header and the scroll view.
            manager.panelFitter.content = new List<RectTransform> { header, scroll };
            manager.verticalJustifier = panel.gameObject.AddComponent<VerticalJustification>();
            // GetComponentInParent searches upward from root, so it finds the nearest Canvas
            // there, which holds the page.
            manager.verticalJustifier.canvas = root.GetComponentInParent<Canvas>();
            manager.verticalJustifier.rectTransform = panel;
            manager.verticalJustifier.container = page;
            // Next is passed no label, so Btn adds no UI Text. A localised TMP label is added
            // instead: "continue" on page 1 and "next" on the others.
            Button next = Btn("Page" + number + "Next", page, new Vector2(600f, -400f), popup.GoNextPage, null);
            Localised("Label", next.transform, Vector2.zero, number == 1 ? "continue" : "next").GetComponent<LocalisedText>().isButton = true;
            next.gameObject.AddComponent<EndButtonManager>();
            var size = next.gameObject.AddComponent<ScaleRect>();
            size.isButton = true;
            // The button's scale is kept between 260 by 90 and 320 by 110.
            size.minSize = new Vector2(260f, 90f);
            size.maxSize = new Vector2(320f, 110f);
            if (number == 1)
            {
                var first = (Page1Manager)manager;
                first.continueButton = next;
                // The terms toggle reports each change to the page manager's OnTermsToggle, and
                // the page keeps its Next button as continueButton.
                Player.Build.Rect("TermsToggle", page, new Vector2(-400f, -400f), new Vector2(80f, 80f), typeof(Image)).gameObject.AddComponent<Toggle>().onValueChanged.AddListener(first.OnTermsToggle);
                Localised("TermsToggleLabel", page, new Vector2(-100f, -400f), "terms_toggle");
                Link("PrivacyLink", page, new Vector2(-300f, -300f), "privacy_policy", popup);
                Link("TermsLink", page, new Vector2(300f, -300f), "terms_of_use", popup);
            }
            else if (number == 3)
            {
                var third = (Page3Manager)manager;
                // The toggle's new value is dropped. ToggleNotifications is called on every
                // change.
                Player.Build.Rect("NotificationsToggle", page, new Vector2(-400f, -400f), new Vector2(80f, 80f), typeof(Image)).gameObject.AddComponent<Toggle>().onValueChanged.AddListener(on => third.ToggleNotifications());
                Localised("NotificationsToggleLabel", page, new Vector2(-100f, -400f), "notifications_toggle");
            }
            // Gathered last, including inactive children, so the fade covers the button, toggles
            // and links added above.
            fade.graphics = page.GetComponentsInChildren<Image>(true);
            fade.text = page.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true);
        }

        static RectTransform Localised(string name, Transform parent, Vector2 pos, string key)
        {
            // Each localised text is 500 by 80, with its font size capped at 40.
            RectTransform rect = Player.Build.Rect(name, parent, pos, new Vector2(500f, 80f), typeof(TMPro.TextMeshProUGUI));
            rect.gameObject.AddComponent<LocalisedText>().key = key;
            rect.gameObject.AddComponent<ScaleFont>().maxFontSize = 40;
            return rect;
        }

        // A link in the page text: its label, and the URL key it opens in the web view.
        static void Link(string name, Transform page, Vector2 pos, string key, PopUpManager popup)
        {
            var link = Localised(name, page, pos, key).gameObject.AddComponent<OpenHyperlinks>();
            // The URL key is the label key plus "_link", so "privacy_policy" opens
            // "privacy_policy_link".
            link.key = key + "_link";
            link.popUpManager = popup;
        }

        // The title screen: the two characters, anchored to their camera, and the menu buttons.
        static void MainMenu(MainMenuScreen menu)
        {
            Transform t = menu.transform;
            menu.happoCamera = Player.Build.Camera("Happo Camera", new Vector3(0f, 1f, -10f));
            Transform stage = Player.Build.Go("Happo Stage", t).transform;
            // The stage is scaled to one hundredth, so the models are shrunk inside the canvas.
            stage.localScale = Vector3.one * 0.01f;
            GameObject prefabRoot = Player.Build.Go("Happo Prefabs");
            EngineHost.MakePrefab(prefabRoot);
            // Ten prefabs, where prefab i is made for HappoType i. Indexing with
            // (int)HappoType.Bash and (int)HappoType.Bella below depends on that.
            HappoPrefab[] prefabs = new HappoPrefab[10];
            for (int i = 0; i < prefabs.Length; i++)
            {
                prefabs[i] = Player.Build.Add<HappoPrefab>(((HappoType)i).ToString(), prefabRoot.transform);
                prefabs[i].happoType = (HappoType)i;
                prefabs[i].lookAtBone = Player.Build.Go("Head", prefabs[i].transform);
            }
            // The two characters are anchored to the bottom left (0, 0) and the bottom right (1,
            // 0) of the happo camera.
            menu.happoLeft = Happo("Happo Left", stage, prefabs[(int)HappoType.Bash], new Vector2(0f, 0f), menu.happoCamera);
            menu.happoRight = Happo("Happo Right", stage, prefabs[(int)HappoType.Bella], new Vector2(1f, 0f), menu.happoCamera);
            menu.titleImage = Player.Build.Rect("TitleImage", t, new Vector2(0f, 300f), new Vector2(800f, 300f), typeof(Image)).GetComponent<Image>();
            Btn("SettingsButton", t, new Vector2(-840f, 440f), menu.SettingsButtonPressed, "Settings");
            Btn("LevelSelectButton", t, new Vector2(0f, -300f), menu.LevelSelectButtonPressed, "Play");
            Btn("ReplayTutorialButton", t, new Vector2(840f, 440f), menu.ReplayTutorialButtonPressed, "Tutorial");
        }

        static HappoPrefabController Happo(string name, Transform stage, HappoPrefab first, Vector2 anchor, Camera camera)
        {
            var happo = Player.Build.Add<HappoPrefabController>(name, stage);
            // The outfit list is every prefab under the given one's parent, inactive ones
            // included, so both characters share all ten.
            happo.prefabs = first.transform.parent.GetComponentsInChildren<HappoPrefab>(true);
            happo.activePrefabChild = Object.Instantiate(first, happo.transform);
            var anchorTo = happo.gameObject.AddComponent<AnchorObjectToCamera>();
            anchorTo.viewCamera = camera;
            anchorTo.anchor = anchor;
            happo.gameObject.AddComponent<BoneLookAt>().bone = happo.activePrefabChild.lookAtBone.transform;
            return happo;
        }

        // The parental keypad: the code in words, the status line, four entry slots, the digits, Delete and Close.
        static KeypadPopup Keypad(Transform canvas)
        {
            RectTransform t = Player.Build.Stretch("KeypadPopup", canvas, typeof(Image));
            var keypad = t.gameObject.AddComponent<KeypadPopup>();
            keypad.background = t.GetComponent<Image>();
            keypad.panel = Player.Build.Rect("Keypad Panel", t, Vector2.zero, new Vector2(900f, 1000f), typeof(Image)).GetComponent<Image>();
            keypad.defaultFont = defaultFont;
            keypad.arabicFont = arabicFont;
            keypad.targetText = Label("KeypadTarget", t, new Vector2(0f, 420f));
            keypad.statusText = Label("KeypadStatus", t, new Vector2(0f, 340f));
            keypad.entries = new Text[4];
            for (int i = 0; i < 4; i++)
            {
                // The four slots sit 150 apart, at x = -225, -75, 75 and 225.
                keypad.entries[i] = Label("KeypadEntry" + i, t, new Vector2(-225f + 150f * i, 240f));
            }
            for (int d = 0; d <= 9; d++)
            {
                // The for loop's variable is shared by all iterations. Without this copy, every
                // key's lambda would see its final value, 10.
                int digit = d;
                // Keys 1 to 9 form a 3 by 3 grid. Column (d-1)%3 gives x = -220, 0 or 220, and row
                // (d-1)/3 gives y = 120, -30 or -180. For example, d = 5 lands at (0, -30). Key 0
                // sits below at (0, -330), beside Delete.
                Vector2 pos = d == 0 ? new Vector2(0f, -330f) : new Vector2(-220f + 220f * ((d - 1) % 3), 120f - 150f * ((d - 1) / 3));
                Btn("Key" + d, t, pos, () => keypad.KeypadButtonPressed(digit), null);
            }
            Btn("KeyDelete", t, new Vector2(220f, -330f), keypad.DeleteButtonPressed, null);
            Btn("KeypadClose", t, new Vector2(-840f, 440f), keypad.CloseButtonPressed, null);
            return keypad;
        }

        // Settings: the menu of sound toggle and buttons, the language and rate popups, the privacy/terms popup over
        // the web view, and Back on top of them all.
        static void Settings(SettingsScreen settings)
        {
            Transform t = settings.transform;
            settings.rootMenu = Player.Build.Stretch("Settings Menu", t).gameObject;
            Transform menu = settings.rootMenu.transform;
            // The sound button also carries the toggle switch, whose thumb slides 100 to each side
            // of centre.
            Button sound = Btn("SoundButton", menu, new Vector2(0f, 300f), settings.SoundButtonPressed, null);
            ToggleSwitch toggle = settings.soundToggle = sound.gameObject.AddComponent<ToggleSwitch>();
            toggle.thumb = Player.Build.Rect("Sound Thumb", sound.transform, Vector2.zero, new Vector2(100f, 100f), typeof(Image));
            toggle.thumbText = Label("Sound Thumb Label", toggle.thumb, Vector2.zero);
            toggle.onPosition = new Vector3(100f, 0f, 0f);
            toggle.offPosition = new Vector3(-100f, 0f, 0f);
            toggle.defaultFont = defaultFont;
            toggle.arabicFont = arabicFont;
            Btn("LanguageButton", menu, new Vector2(0f, 150f), settings.LanguageButtonPressed, "Language");
            settings.languageText = Label("LanguageText", menu, new Vector2(400f, 150f));
            Btn("RateButton", menu, new Vector2(0f, 0f), settings.RateButtonPressed, "Rate");
            Btn("PrivacyButton", menu, new Vector2(0f, -150f), settings.PrivacyButtonPressed, "Privacy");
            Btn("TermsButton", menu, new Vector2(0f, -300f), settings.TermsButtonPressed, "Terms");
            // Help opens over the canvas in place of Settings; its Back rolls the state stack back from Settings.
            Button helpButton = Btn("HelpButton", menu, new Vector2(0f, -450f), settings.Disable, "Help");
            // Help is parented to the canvas, not to Settings, so disabling Settings does not hide
            // it.
            HelpScreen help = Screen<HelpScreen>("HelpScreen", t.parent);
            Btn("HelpBackButton", help.transform, new Vector2(-840f, 440f), help.BackButtonPressed, "Back");
            help.gameObject.SetActive(false);
            // Added after settings.Disable, so one press first disables Settings and then enables
            // Help.
            helpButton.onClick.AddListener(help.Enable);
            // The language buttons pass the codes "en" and "ar".
            settings.languagePopup = MakePopup("Language Popup", t, ("English", p => p.ButtonPressed("en")), ("Arabic", p => p.ButtonPressed("ar")));
            settings.ratePopup = MakePopup("Rate Popup", t, ("RateYes", p => p.ButtonPressed(true)), ("RateNo", p => p.ButtonPressed(false)));
            // With no button tuples, this popup gets only its background and panel.
            settings.privacyTermsPopup = MakePopup("Privacy Terms Popup", t);
            settings.webViewManager = Player.Build.Add<WebViewObject>("Settings WebView", t);
            Btn("SettingsBackButton", t, new Vector2(-840f, 440f), settings.BackButtonPressed, "Back");
        }

        /// <summary>
        /// The buttons are laid out 400 apart starting at x = -200, so two buttons land at -200 and
        /// 200. With none, the panel stays empty.
        /// </summary>
        static Popup MakePopup(string name, Transform parent, params (string name, System.Action<Popup> press)[] buttons)
        {
            RectTransform rect = Player.Build.Stretch(name, parent, typeof(Image));
            var popup = rect.gameObject.AddComponent<Popup>();
            popup.background = rect.GetComponent<Image>();
            popup.panel = Player.Build.Rect("Panel", rect, Vector2.zero, new Vector2(1000f, 600f), typeof(Image)).GetComponent<Image>();
            for (int i = 0; i < buttons.Length; i++)
            {
                // These are fresh locals on each pass, so each lambda captures its own press and
                // the popup.
                var (label, press) = buttons[i];
                Btn(label, popup.panel.transform, new Vector2(-200f + 400f * i, 0f), () => press(popup), label);
            }
            return popup;
        }

        // A menu button: a MultiImageButton that tints its image and label together; a label follows the language
        // through the I2 Localize callback that the inspector wired to its ArabicFontSwitcher.
        static Button Btn(string name, Transform parent, Vector2 pos, UnityAction onClick, string label)
        {
            // Every button is 300 by 100, with its Image as the target graphic.
            RectTransform rect = Player.Build.Rect(name, parent, pos, new Vector2(300f, 100f), typeof(Image));
            var button = rect.gameObject.AddComponent<MultiImageButton>();
            button.targetGraphic = rect.GetComponent<Image>();
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            if (label != null)
            {
                Text text = Label(name + "Label", rect, Vector2.zero);
                text.text = label;
                var switcher = text.gameObject.AddComponent<ArabicFontSwitcher>();
                switcher.defaultFont = defaultFont;
                switcher.arabicFont = arabicFont;
                // Each localisation change reaches the font switcher through this event, so the
                // label's font can follow the language.
                text.gameObject.AddComponent<I2.Loc.Localize>().LocalizeEvent.AddListener(switcher.OnLocalisedTextChanged);
            }
            return button;
        }

        static Text Label(string name, Transform parent, Vector2 pos)
        {
            var text = Player.Build.Rect(name, parent, pos, new Vector2(300f, 80f), typeof(Text)).GetComponent<Text>();
            // Labels ignore raycasts, so a click on a button's text still reaches the button.
            text.raycastTarget = false;
            return text;
        }

        // The square-tile wipe that covers the screen between menus.
        public static SquareTransition Squares(Transform canvas)
        {
            RectTransform root = Player.Build.Stretch("SquareTransition", canvas);
            for (int i = 0; i < 12; i++)
            {
                // Twelve 320 by 540 tiles in two rows of six, 300 apart, so neighbours overlap by
                // 20. The rows at y = ±270 together span 1080 in height, and the columns span x
                // from -910 to 910.
                Player.Build.Rect("Square " + i, root, new Vector2(-750f + (i % 6) * 300f, i < 6 ? 270f : -270f), new Vector2(320f, 540f), typeof(Image));
            }
            // The transition component is added after its tiles exist.
            return root.gameObject.AddComponent<SquareTransition>();
        }
    }

    // LoadScene: the loading screen with its own square transition, loaded additively between locations.
    public static class LoadScene
    {
        public static void Build()
        {
            // The loading canvas is passed 100 where the main canvases get nothing or smaller
            // numbers. It receives its own square transition from Squares.
            Transform canvas = Player.Build.Canvas("Loading Canvas", null, 100).transform;
            var loading = Player.Build.Add<LoadingScreen>("LoadingScreen");
            loading.transition = MainScene.Squares(canvas);
        }
    }
}
