/*
 * Checks the main-scene menus: the privacy pages, title screen, parental keypad, settings, help
 * and the language code and text shaping used for localised texts. Most tests boot the player
 * build, let the intro video finish, then tap named objects through Harness.Tap and read
 * ScreenManager's state, PlayerPrefs and the EngineHost.Records log. Language, culture, data path
 * and the current localisation language are process-wide, so tests that change them put them back
 * in finally blocks for the tests that follow. UnlockSettings reads the keypad's shown code, maps
 * each localised word back to a digit and types it, which lets the settings tests open Settings
 * whatever code was drawn.
 */
using System;
using System.Globalization;
using System.Linq;
using I2.Loc;
using Player;
using UnityEngine;
using UnityEngine.UI;
using VeltaNor;
using Xunit;
using static Tests.Harness;

namespace Tests
{
    public class MenuTests
    {
        static GameObject Find(string name)
        {
            // Searches inactive objects too and returns the last match in hierarchy order; Last
            // throws if no object has the name.
            GameObject[] roots = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects();
            return roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Last(t => t.name == name).gameObject;
        }

        // A second run: privacy pages and tutorial seen, the intro over, the title screen showing.
        static void BootToTitle(params (string, int)[] prefs)
        {
            // The caller's prefs come first, followed by the two seen flags that skip the privacy
            // pages and the tutorial.
            Harness.Boot(1, prefs.Concat(new[] { ("seen_gdpr_popup", 1), ("seen_intro_tutorial", 1) }).ToArray());
            EngineHost.RunSeconds(MainScene.IntroVideoLength + 1f);
        }

        static void UnlockSettings()
        {
            Tap("SettingsButton");
            // The target text is words joined by '-', one per digit, each the translation of a
            // parental_lock_ key.
            string[] words = ScreenManager.Instance.keypadPopup.targetText.text.Split('-');
            foreach (string word in words)
            {
                // The digit whose translated word equals the shown word; First throws if none of
                // the ten matches.
                int digit = Enumerable.Range(0, 10).First(d => LocalizationManager.GetTranslation("parental_lock_" + new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" }[d]) == word);
                Tap("Key" + digit);
            }
            // 3.5 seconds lets the correct code be accepted and Settings open.
            EngineHost.RunSeconds(3.5f);
        }

        [Fact]
        public void PrivacyPagesGoOneTwoThreeWithTheTermsAcceptedThenTheTutorialStarts()
        {
            Harness.Boot();
            EngineHost.RunSeconds(MainScene.IntroVideoLength + 1f);
            // Each page's header and body lie on the screen, above its toggle, links and Next button.
            var corners = new Vector3[4];
            float Edge(int page, string path, int corner)
            {
                ((RectTransform)Find("Popup Page " + page).transform.Find(path)).GetWorldCorners(corners);
                return corners[corner].y;
            }
            void OnScreen(int page, params string[] below)
            {
                // 1080 is taken as the top of the screen in world units.
                Assert.True(Edge(page, "Panel/Header", 1) <= 1080f);
                float bottom = Edge(page, "Panel/Scroll View/Content/Body", 0);
                // The body starts at or below the header's bottom and ends at or above 0.
                Assert.True(Edge(page, "Panel/Scroll View/Content/Body", 1) <= Edge(page, "Panel/Header", 0) && bottom >= 0f);
                // Each named element and the page's Next button start at or below the body's
                // bottom.
                Assert.All(below.Append("Page" + page + "Next"), name => Assert.True(Edge(page, name, 1) <= bottom));
            }
            OnScreen(1, "TermsToggle", "PrivacyLink", "TermsLink");
            OnScreen(2);
            OnScreen(3, "NotificationsToggle");
            // Next without the terms toggle keeps page 1 open.
            Tap("Page1Next");
            Assert.True(Find("Popup Page 1").activeSelf);
            Tap("TermsToggle");
            Tap("PrivacyLink");
            // Opening the privacy link loads the English page; the exit button closes the web
            // view.
            Assert.True(Harness.Logged("[webview] load https://example.com/en/privacy"));
            Tap("ExitWebView");
            Assert.False(Find("ExitWebView").activeSelf);
            Tap("Page1Next");
            // 1.5 seconds covers the page fade before page 1 is checked as hidden.
            EngineHost.RunSeconds(1.5f);
            Assert.False(Find("Popup Page 1").activeSelf);
            Assert.Equal(ScreenState.GDPR, ScreenManager.Instance.CurrentState);
            Tap("Page2Next");
            EngineHost.RunSeconds(1.5f);
            Tap("NotificationsToggle");
            Tap("Page3Next");
            // The notifications toggle is saved as 1 and the seen flag is written when page 3 is
            // finished.
            Assert.Equal(1, PlayerPrefs.GetInt("allow_gdpr_notifications"));
            Assert.Equal(1, PlayerPrefs.GetInt(GDPRScreen.SeenGDPRPopupSaveKey));
            Assert.False(ScreenManager.Instance.gdprScreen.gdprPopupCanvas.gameObject.activeSelf);
            Assert.Equal(ScreenState.Tutorial, ScreenManager.Instance.CurrentState);
            // The header text left after the pages close is the English one.
            Assert.Equal("Your privacy", Find("Header").GetComponent<TMPro.TextMeshProUGUI>().text);
        }

        [Fact]
        public void OnlyShowOnceClosesThePopupAtOnceWhenItWasShownBefore()
        {
            // The older GDPR Shown pref together with OnlyShowOnce, set before the intro ends,
            // skips the popup straight to the tutorial and still sets the seen flag.
            Harness.Boot(1, ("GDPR Shown", 1));
            ScreenManager.Instance.gdprScreen.gdprPageManager.OnlyShowOnce = true;
            EngineHost.RunSeconds(MainScene.IntroVideoLength + 1f);
            Assert.Equal(ScreenState.Tutorial, ScreenManager.Instance.CurrentState);
            Assert.Equal(1, PlayerPrefs.GetInt(GDPRScreen.SeenGDPRPopupSaveKey));
        }

        [Theory]
        [InlineData(SystemLanguage.Portuguese, "pt-BR", "PT-BR")]
        [InlineData(SystemLanguage.Portuguese, "pt-PT", "PT")]
        [InlineData(SystemLanguage.Spanish, "es-MX", "ES-419")]
        [InlineData(SystemLanguage.Spanish, "es-ES", "ES")]
        [InlineData(SystemLanguage.English, "en-MY", "MS")]
        [InlineData(SystemLanguage.Hebrew, "he-IL", "IW")]
        public void LanguageHelperPicksTheFileCodeFromSystemLanguageAndLocale(SystemLanguage language, string culture, string code)
        {
            // The current culture is saved so the finally block can restore it for later tests.
            CultureInfo before = CultureInfo.CurrentCulture;
            try
            {
                EngineHost.Language = language;
                CultureInfo.CurrentCulture = new CultureInfo(culture);
                // The same system language can map to different codes by locale, for example
                // Spanish gives ES-419 under es-MX and ES under es-ES, and English under en-MY
                // gives MS.
                Assert.Equal(code, LanguageHelper.Get2LetterISOCodeFromSystemLanguage());
            }
            finally
            {
                EngineHost.Language = SystemLanguage.English;
                CultureInfo.CurrentCulture = before;
            }
        }

        [Fact]
        public void ArabicSystemLanguageGivesShapedRightToLeftPagesAndArabicLinks()
        {
            try
            {
                // A script with a single wait for the intro, run through Program.Main with a fresh
                // prefs file and the Arabic language switch.
                string script = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllText(script, "wait " + (MainScene.IntroVideoLength + 1f));
                EngineHost.Output = null;
                Player.Program.Main(new[] { script, "--prefs", System.IO.Path.GetTempFileName(), "--language", "Arabic" });
                var header = Find("Header").GetComponent<TMPro.TextMeshProUGUI>();
                Assert.True(header.isRightToLeftText);
                Assert.Equal(TMPro.TextAlignmentOptions.TopRight, header.alignment);
                // The expected header is the Arabic text shaped and then reversed, drawn right to
                // left and aligned top right with its own font.
                Assert.Equal(I2Utils.ReverseText(ArabicSupport.ArabicFixer.Fix("خصوصيتك")), header.text);
                Assert.Equal("ar HEADER", header.font.name);
                Tap("TermsLink");
                Assert.True(Harness.Logged("[webview] load https://example.com/ar/terms"));
            }
            finally
            {
                // The engine language and the localisation language are both reset, because
                // Program.Main changed both.
                EngineHost.Language = SystemLanguage.English;
                LocalizationManager.CurrentLanguage = "English";
            }
        }

        [Fact]
        public void TitleScreenShowsARandomPairSwapsThemAndPlayMovesToLevelSelect()
        {
            BootToTitle();
            MainMenuScreen menu = ScreenManager.Instance.mainMenuScreen;
            Assert.True(Harness.Logged("[audio] play music_title"));
            Assert.True(menu.happoLeft.gameObject.activeInHierarchy && menu.happoRight.gameObject.activeInHierarchy);
            // The left character comes from one set of seven types and the right one from a
            // separate set of three.
            Assert.Contains(menu.happoLeft.GetCurrentHappoType(), new[] { HappoType.Bash, HappoType.Captain, HappoType.Doc, HappoType.Fixit, HappoType.Party, HappoType.Striker, HappoType.Super });
            Assert.Contains(menu.happoRight.GetCurrentHappoType(), new[] { HappoType.Bella, HappoType.Luna, HappoType.Star });
            Vector3 left = menu.happoCamera.WorldToViewportPoint(menu.happoLeft.transform.position);
            Vector3 right = menu.happoCamera.WorldToViewportPoint(menu.happoRight.transform.position);
            // In viewport terms the left character is in the left half and the right one in the
            // right half, clear of the edges.
            Assert.InRange(left.x, 0.01f, 0.5f);
            Assert.InRange(right.x, 0.5f, 0.99f);
            var drawn = new System.Collections.Generic.HashSet<HappoType>();
            // Eight samples 15.7 seconds apart must show at least two left types, and only two
            // characters may exist afterwards, so a swap replaces rather than adds.
            for (int i = 0; i < 8; i++)
            {
                drawn.Add(menu.happoLeft.GetCurrentHappoType());
                EngineHost.RunSeconds(15.7f);
            }
            Assert.True(drawn.Count > 1);
            Assert.Equal(2, menu.GetComponentsInChildren<HappoPrefab>().Length);
            // A button navigated to takes the selected tint.
            GameObject play = Find("LevelSelectButton");
            // Selecting the button through the event system and waiting half a second lets the
            // tint transition reach the selected colour.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(play);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(play.GetComponent<Button>().colors.selectedColor, play.GetComponent<Image>().canvasRenderer.GetColor());
            Tap("LevelSelectButton");
            EngineHost.RunSeconds(2f);
            Assert.Equal(ScreenState.LevelSelect, ScreenManager.Instance.CurrentState);
            Assert.True(Harness.Logged("[audio] stop music_title"));
        }

        [Fact]
        public void ReplayTutorialMovesToTheTutorial()
        {
            BootToTitle();
            Tap("ReplayTutorialButton");
            // The tap alone switches the state, with no wait.
            Assert.Equal(ScreenState.Tutorial, ScreenManager.Instance.CurrentState);
        }

        [Fact]
        public void KeypadRefusesAWrongCodeDeletesAndClosesThenOpensSettingsOnTheRightOne()
        {
            BootToTitle();
            KeypadPopup keypad = ScreenManager.Instance.keypadPopup;
            MainMenuScreen menu = ScreenManager.Instance.mainMenuScreen;
            Tap("SettingsButton");
            Assert.True(keypad.gameObject.activeSelf);
            EngineHost.RunSeconds(0.5f);
            // Opening the keypad moves the left character below -150 local y.
            Assert.True(menu.happoLeft.transform.localPosition.y < -150f);
            string code = keypad.targetText.text;
            // The shown code has four words, one per digit.
            Assert.Equal(4, code.Split('-').Length);
            Tap("Key1");
            Tap("KeyDelete");
            // Delete clears the one digit typed, leaving the first box empty.
            Assert.Equal(string.Empty, keypad.entries[0].text);
            // The wrong code is chosen to differ from the target, so 2222 is used only when the
            // target is all ones.
            string wrong = code == "one-one-one-one" ? "2222" : "1111";
            foreach (char c in wrong)
            {
                Tap("Key" + c);
            }
            Assert.Equal("Wrong code, try again", keypad.statusText.text);
            Assert.Equal(Color.red, keypad.statusText.color);
            // One second after the wrong code, the boxes are cleared again, the last one included.
            EngineHost.RunSeconds(1f);
            Assert.Equal(string.Empty, keypad.entries[3].text);
            Tap("KeypadClose");
            Assert.False(keypad.gameObject.activeSelf);
            Assert.Equal(ScreenState.MainMenu, ScreenManager.Instance.CurrentState);
            // Closing the keypad brings back the title characters and the MainMenu state.
            Assert.True(menu.happoLeft.gameObject.activeSelf);
            UnlockSettings();
            Assert.Equal("Correct!", keypad.statusText.text);
            Assert.Equal(Color.green, keypad.statusText.color);
            Assert.Equal(ScreenState.Settings, ScreenManager.Instance.CurrentState);
        }

        [Fact]
        public void SoundOffIsSavedAndSilencesPlayingAudioThenAppliesAtTheNextStart()
        {
            BootToTitle();
            UnlockSettings();
            // Settings plays music_menu_02; that playing object's own volume is checked after
            // sound is turned off.
            AudioObject music = AudioController.GetPlayingAudioObjects().First(a => a.audioID == "music_menu_02");
            Tap("SoundButton");
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled"));
            Assert.Equal(0f, AudioController.GetGlobalVolume());
            Assert.Equal(0f, music.volume);
            Assert.Equal("SOUND OFF", ScreenManager.Instance.settingsScreen.soundToggle.thumbText.text);
            // A new boot with SoundEnabled saved as 0 starts with the global volume at 0.
            BootToTitle(("SoundEnabled", 0));
            Assert.Equal(0f, AudioController.GetGlobalVolume());
        }

        [Fact]
        public void ArabicFromSettingsSwitchesFontsKeypadAndLinksThenBackReturnsToTheTitle()
        {
            try
            {
                BootToTitle();
                UnlockSettings();
                Tap("PrivacyButton");
                Assert.True(Harness.Logged("[webview] load https://example.com/en/privacy"));
                Tap("SettingsBackButton");
                // Back from the privacy page hides the web view.
                Assert.True(Harness.Logged("[webview] visible false"));
                Tap("LanguageButton");
                Tap("Arabic");
                Assert.Equal("Arabic", LocalizationManager.CurrentLanguage);
                // Choosing Arabic switches the language and the label's font at once, and later
                // links use the Arabic pages.
                Assert.Equal("Arabic Font", Find("LanguageButtonLabel").GetComponent<Text>().font.name);
                Tap("TermsButton");
                Assert.True(Harness.Logged("[webview] load https://example.com/ar/terms"));
                Tap("SettingsBackButton");
                Tap("RateButton");
                Tap("RateYes");
                Assert.True(Harness.Logged("[log] True"));
                Tap("SettingsBackButton");
                EngineHost.RunSeconds(2f);
                Assert.Equal(ScreenState.MainMenu, ScreenManager.Instance.CurrentState);
                // Back from settings stops the settings music and returns to the title.
                Assert.True(Harness.Logged("[audio] stop music_menu_02"));
                KeypadPopup keypad = ScreenManager.Instance.keypadPopup;
                Tap("SettingsButton");
                Assert.Equal("Arabic Font", keypad.targetText.font.name);
                Tap("Key5");
                // In Arabic the first digit typed fills the last box, leaving the first one empty.
                Assert.Equal("5", keypad.entries[3].text);
                Assert.Equal(string.Empty, keypad.entries[0].text);
                // Booting again on the same prefs file keeps Arabic, so the choice was saved.
                Player.Game.Boot(EngineHost.PrefsPath, 1);
                Assert.Equal("Arabic", LocalizationManager.CurrentLanguage);
            }
            finally
            {
                LocalizationManager.CurrentLanguage = "English";
            }
        }

        [Fact]
        public void AnalyticsLifecycleStartsOnceAndFollowsPauseAndResume()
        {
            BootToTitle();
            // Exactly one launch line, even though the title was reached through a full boot.
            Assert.Single(EngineHost.Records, r => r == "[analytics] CollectLifecycleData launch.data=added");
            // The console's pause commands stand in for the app being paused and resumed.
            new Commands().Run("pause on");
            new Commands().Run("pause off");
            Assert.Contains("[analytics] PauseCollectingLifecycleData", EngineHost.Records);
            // The last analytics line must be a plain collect call, showing collection resumed
            // after the pause.
            Assert.Equal("[analytics] CollectLifecycleData", EngineHost.Records.Last(r => r.StartsWith("[analytics]")));
        }

        [Fact]
        public void HelpFromSettingsPlaysItsMusicAndBackOrEscapeClosesItOnTheTitle()
        {
            BootToTitle();
            HelpScreen help = Find("HelpScreen").GetComponent<HelpScreen>();
            // The first pass leaves Help with its back button and the second with Escape.
            foreach (bool escape in new[] { false, true })
            {
                UnlockSettings();
                Tap("HelpButton");
                Assert.True(Harness.Logged("[audio] play music_menu_03"));
                EngineHost.RunSeconds(0.5f);
                if (escape)
                {
                    EngineHost.PressKey(KeyCode.Escape);
                    // One step lets Escape be read before the wait.
                    EngineHost.Step();
                }
                else
                {
                    Tap("HelpBackButton");
                }
                EngineHost.RunSeconds(3f);
                Assert.Equal(ScreenState.MainMenu, ScreenManager.Instance.CurrentState);
                Assert.False(help.gameObject.activeSelf);
            }
        }

        [Fact]
        public void PrivacyPageShowsAgainAfterFadingOutAndAHiddenListedElementIsLaidOutOnceShown()
        {
            Harness.Boot();
            EngineHost.RunSeconds(MainScene.IntroVideoLength + 1f);
            Tap("TermsToggle");
            Tap("Page1Next");
            EngineHost.RunSeconds(1.5f);
            GameObject first = Find("Popup Page 1");
            Assert.False(first.activeSelf);
            // Reactivating the hidden page and fading it in must leave it shown after two seconds.
            first.SetActive(true);
            first.GetComponent<FadeOutPage>().FadeIn();
            EngineHost.RunSeconds(2f);
            Assert.True(first.activeSelf);
            // Page 2's body with two more elements in a hand-made list: the middle one hidden and shown again.
            ElementPositioner positioner = Find("Popup Page 2").GetComponent<PageManager>().elementPositioner;
            RectTransform body = (RectTransform)positioner.contentParent.Find("Body");
            // Two 1100 by 100 elements are added under the page's content parent.
            RectTransform middle = Player.Build.Rect("Middle", positioner.contentParent, Vector2.zero, new Vector2(1100f, 100f));
            RectTransform last = Player.Build.Rect("Last", positioner.contentParent, Vector2.zero, new Vector2(1100f, 100f));
            // With useParentChildren off, the positioner lays out only the elements list.
            positioner.useParentChildren = false;
            positioner.elements = new System.Collections.Generic.List<RectTransform> { body, middle, last };
            EngineHost.Step();
            middle.gameObject.SetActive(false);
            EngineHost.Step();
            // The hidden middle element is skipped, so the last one sits 20 below the body's
            // bottom; for a body at y 0 with height 500 that is -520.
            Assert.Equal(body.anchoredPosition.y - body.sizeDelta.y - 20f, last.anchoredPosition.y);
            middle.gameObject.SetActive(true);
            EngineHost.Step();
            Assert.Equal(3, positioner.elements.Count);
            Assert.Equal(body.anchoredPosition.y - body.sizeDelta.y - 20f, middle.anchoredPosition.y);
            // Shown again, the middle element takes that place and the last one moves down its 100
            // height plus the 20 gap.
            Assert.Equal(middle.anchoredPosition.y - 120f, last.anchoredPosition.y);
        }

        [Fact]
        public void PrivacyTextsShowTheMissingTextWithoutAFileAndArabicKeepsItsUnderline()
        {
            string dataPath = EngineHost.DataPath;
            // A temporary data folder whose localisation folder holds only the Arabic file.
            string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(data, "StreamingAssets", "gdpr_localisation"));
            System.IO.File.WriteAllText(System.IO.Path.Combine(data, "StreamingAssets", "gdpr_localisation", "veltanor_ar.json"),
                "{\"items\":[{\"key\":\"page1_body\",\"value\":\"اقرأ <u>الشروط</u> هنا\"}]}");
            try
            {
                // No veltanor_fr.json: the boxes are still filled, with the missing-text string.
                EngineHost.Language = SystemLanguage.French;
                // French has no file there, so every box is filled with the missing-text string.
                Harness.Boot();
                EngineHost.RunSeconds(MainScene.IntroVideoLength + 1f);
                Assert.Equal("localised text not found", Find("Header").GetComponent<TMPro.TextMeshProUGUI>().text);
                EngineHost.Language = SystemLanguage.Arabic;
                // The data path points at the temporary folder only for the reload, then goes back
                // at once.
                EngineHost.DataPath = data;
                ScreenManager.Instance.gdprScreen.gdprPageManager.localisationManager.LoadLocalisedText();
                EngineHost.DataPath = dataPath;
                string shaped = I2Utils.ReverseText(ArabicSupport.ArabicFixer.Fix("اقرأ الشروط هنا"));
                // The underline tags stay around the shaped words: after the first 5 characters,
                // around the next 6, then the rest.
                Assert.Equal(shaped.Substring(0, 5) + "<u>" + shaped.Substring(5, 6) + "</u>" + shaped.Substring(11), Find("Body").GetComponent<TMPro.TextMeshProUGUI>().text);
            }
            finally
            {
                EngineHost.Language = SystemLanguage.English;
                EngineHost.DataPath = dataPath;
                // The temporary folder is removed even when an assertion fails.
                System.IO.Directory.Delete(data, true);
            }
        }
    }
}
