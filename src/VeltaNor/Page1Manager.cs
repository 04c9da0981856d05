/*
 * Keeps the continue button disabled until the terms toggle reports true, and disables it again
 * whenever the toggle reports false.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VeltaNor
{
    public class Page1Manager : PageManager
    {
        public Button continueButton;
        
        // Start is called before the first frame update
        void Start()
        {
            continueButton.interactable = false;
        }

        public void OnTermsToggle(bool toggle)
        {
            continueButton.interactable = toggle;
        }

    }
}
