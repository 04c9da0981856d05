// Replacement for I2 Localization (I2.Loc): the Localize component, which runs its callback when its object is localised.
using UnityEngine;
using UnityEngine.Events;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public UnityEvent LocalizeEvent = new UnityEvent();
        private string lastLanguage;

        void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
            OnLocalize();
        }

        void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }

        // As in I2, an object is localised again only when the language changed since its last localisation.
        public void OnLocalize()
        {
            string language = LocalizationManager.CurrentLanguage;
            if (language == lastLanguage)
            {
                return;
            }
            lastLanguage = language;
            LocalizeEvent.Invoke();
        }
    }
}
