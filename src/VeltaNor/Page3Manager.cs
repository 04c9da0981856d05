/*
 * Each call flips notificationsEnabled between 1 and 0 and saves it in PlayerPrefs under
 * allow_gdpr_notifications.
 */
using UnityEngine;

namespace VeltaNor
{
    public class Page3Manager : PageManager
    {
        public int notificationsEnabled;
        
        public void ToggleNotifications()
        {
            notificationsEnabled = notificationsEnabled == 0 ? 1 : 0;
            PlayerPrefs.SetInt("allow_gdpr_notifications", notificationsEnabled);
        }
    }
}
