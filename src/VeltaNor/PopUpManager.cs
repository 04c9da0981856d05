/*
 * Runs a multi-page GDPR popup: it builds the page list from its children, fades pages in turn,
 * opens localised links in a web view, and raises GDPRClosedEvent when the popup closes. Awake can
 * skip the whole popup when it was shown before. Start sets up the web view and refreshes page
 * layouts after a short delay. GoNextPage advances currentPage and closes the popup once the last
 * page is reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VeltaNor
{
    public class PopUpManager : MonoBehaviour
    {
        public delegate void GDPRClosedDelegate();
        public event GDPRClosedDelegate GDPRClosedEvent;

        public LocalisationManager localisationManager;
        public WebViewObject webViewManager;
        public Button exitWebView;

        public FadeOutBack background;
        private List<GameObject> pages = new List<GameObject>();
        private int currentPage = 0;
        private int pageCount;

        [Header("Settings")]
        public bool IncludePermissionsPage;
        public bool IncludeNotificationsPage;
        public bool OnlyShowOnce;

        void Awake()
        {
            if(OnlyShowOnce)
            {
                // The flag is stored as soon as the popup first appears, so it counts as shown
                // even if the app quits before the popup is closed.
                bool alreadyShown = PlayerPrefs.GetInt("GDPR Shown", 0) == 1;
                Debug.Log(alreadyShown);

                if (alreadyShown)
                {
                    // Only handlers attached before this Awake runs receive this call.
                    if (GDPRClosedEvent != null)
                        GDPRClosedEvent();

                    gameObject.SetActive(false);
                }
                else
                {
                    PlayerPrefs.SetInt("GDPR Shown", 1);
                }
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            webViewManager.Init(null, false, string.Empty, null, null, false);
            webViewManager.SetMargins(200, 80, 200, 80);

            exitWebView.gameObject.SetActive(false);

            StartCoroutine(InitialPageRefresh());
        }

        IEnumerator InitialPageRefresh()
        {
            yield return new WaitForSeconds(0.1f);
            RefreshPages();
        }

        /// <summary>
        /// Unity calls this when the rect's size changes, which can happen before Start, so this
        /// call may be the one that first builds the page list.
        /// </summary>
        void OnRectTransformDimensionsChange()
        {
            RefreshPages();
        }

        public void GoNextPage()
        {
            // With three pages, the first call fades page 0 out and page 1 in, and the second
            // fades 1 out and 2 in. The third call sees currentPage 2, which is not below 2, and
            // closes.
            if(currentPage < pageCount - 1)
            {
                SetPage(currentPage);
            }
            else
            {
                ClosePopup();
            }

            currentPage++;
        }

        public void SetPage(int page)
        {
            pages[page].GetComponent<FadeOutPage>().FadeOut();

            if(page + 1 < pages.Count)
            {
                pages[page + 1].GetComponent<FadeOutPage>().FadeIn();
            }
        }

        public void ClosePopup()
        {
            pages[currentPage].GetComponent<FadeOutPage>().FadeOut();
            background.FadeOut();

            if (GDPRClosedEvent != null)
                GDPRClosedEvent();
        }

        public void RefreshPages()
        {
            // The list is built only once. Children must be named Popup Page 1 to 3, page 1 is
            // always included, excluded pages are hidden, and each page needs FadeOutPage and
            // PageManager components.
            if(pages.Count == 0)
            {
                pages.Add(transform.Find("Popup Page 1").gameObject);
                GameObject page2 = transform.Find("Popup Page 2").gameObject;
                GameObject page3 = transform.Find("Popup Page 3").gameObject;

                if (IncludePermissionsPage)
                {
                    pages.Add(page2);
                }
                else
                {
                    page2.SetActive(false);
                }

                if (IncludeNotificationsPage)
                {
                    pages.Add(page3);
                }
                else
                {
                    page3.SetActive(false);
                }
                pageCount = pages.Count;
            }

            for(int i = 0; i < pages.Count; i++)
            {
                if(pages[i] != null)
                {
                    pages[i].GetComponent<PageManager>().UpdatePanelObjects();
                }
            }
        }

        public void OpenURL(string urlKey)
        {
            // urlKey names a localisation entry whose value is the URL.
            string url = localisationManager.GetLocalisedValue(urlKey);

            webViewManager.LoadURL(url);
            Debug.Log(url);

            webViewManager.SetVisibility(true);
            exitWebView.gameObject.SetActive(true);
        }

        public void OnWebExit()
        {
            webViewManager.SetVisibility(false);
            exitWebView.gameObject.SetActive(false);
        }
    }
}
