/*
 * Runs a four-digit confirmation popup. Each time it is enabled, it picks a random code, shows it
 * as localized number words joined by dashes, and clears the entry slots. KeypadButtonPressed and
 * DeleteButtonPressed fill and clear slots, moving from the last slot toward the first when the
 * current language is Arabic. Once the final slot is filled, CheckEnteredCode compares all digits.
 * A match reports success through the base Popup after 0.75 seconds; a mismatch shows a fresh code
 * after the same delay.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class KeypadPopup : Popup 
{
    public Text[] entries;
    public Text statusText;
    public Text targetText;

    public Font defaultFont;
    public Font arabicFont;
    
    /// <summary>
    /// Entered digits use -1 for an empty slot; both arrays are indexed like entries, so entries is
    /// expected to hold four Text slots.
    /// </summary>
    int[] enteredCode = new int[4];
    int[] targetCode = new int[4];

    string[] numberNames;

    int currentEntryIndex;
    private bool inputEnabled;
    
    private void OnEnable() 
    {
        if (LocalizationManager.CurrentLanguage == "Arabic")
        {
            targetText.font = arabicFont;
            statusText.font = arabicFont;
        }
        else
        {
            targetText.font = defaultFont;
            statusText.font = defaultFont;
        }
        // Index i holds the word for digit i, so a code digit indexes it directly.
        numberNames = new string[]
            {
            LocalizationManager.GetTranslation("parental_lock_zero"),
            LocalizationManager.GetTranslation("parental_lock_one"),
            LocalizationManager.GetTranslation("parental_lock_two"),
            LocalizationManager.GetTranslation("parental_lock_three"),
            LocalizationManager.GetTranslation("parental_lock_four"),
            LocalizationManager.GetTranslation("parental_lock_five"),
            LocalizationManager.GetTranslation("parental_lock_six"),
            LocalizationManager.GetTranslation("parental_lock_seven"),
            LocalizationManager.GetTranslation("parental_lock_eight"),
            LocalizationManager.GetTranslation("parental_lock_nine")
            };
        Reset();
    }

    void Reset() 
    {
        bool rtlLanguage = LocalizationManager.CurrentLanguage == "Arabic";
        // Arabic starts at the last slot, so with four slots the first digit goes into entries[3].
        currentEntryIndex = rtlLanguage ? entries.Length - 1 : 0;
        for (int i = 0; i < entries.Length; i++) 
        {
            entries[i].text = string.Empty;
        }
        for (int i = 0; i < enteredCode.Length; i++)
        {
            enteredCode[i] = -1;
        }

        statusText.text = string.Empty;
        statusText.color = Color.white;

        for (int i = 0; i < targetCode.Length; i++) 
        {
            // Random.Range with int bounds excludes the upper bound, giving digits 0 to 9.
            targetCode[i] = Random.Range(0, 10);
        }
        targetText.text = string.Empty;
        for (int i = 0; i <= targetCode.Length - 1; i++)
        {
            targetText.text += numberNames[targetCode[i]];
            if (i < targetCode.Length - 1)
            {
                targetText.text += "-";
            }
        }

        inputEnabled = true;
    }

    void CheckEnteredCode() 
    {
        // Input stays off until Reset re-enables it, so presses during the 0.75-second delay are
        // ignored.
        inputEnabled = false;
        bool success = true;
        for (int i = 0; i < enteredCode.Length; i++) 
        {
            if (enteredCode[i] != targetCode[i]) 
            {
                success = false;
                break;
            }
        }

        if (success) 
        {
            statusText.text = LocalizationManager.GetTranslation("parental_lock_correct");
            statusText.color = Color.green;
            Invoke("Complete", 0.75f);
            AudioController.Play("ui_keypad_correct");
        }
        else 
        {
            statusText.text = LocalizationManager.GetTranslation("parental_lock_error");
            statusText.color = Color.red;
            Invoke("Reset", 0.75f);
            AudioController.Play("ui_keypad_incorrect");
        }
    }

    void Complete() 
    {
        ButtonPressed(true);
    }

    public void KeypadButtonPressed(int index) 
    {
        if(!inputEnabled) {return;}
        
        // The slot is written before the index moves; for left-to-right entry, the fourth press
        // fills entries[3], moves the index to 4 and triggers the check.
        entries[currentEntryIndex].text = index.ToString();
        enteredCode[currentEntryIndex] = index;
        
        bool rtlLanguage = LocalizationManager.CurrentLanguage == "Arabic";
        if (rtlLanguage)
        {
            currentEntryIndex--;
            if (currentEntryIndex < 0)
            {
                CheckEnteredCode();
            }
        }
        else
        {
            currentEntryIndex++;
            if (currentEntryIndex >= entries.Length) 
            {
                CheckEnteredCode();
            }
        }
        AudioController.Play("ui_keypad_digit");
        
    }

    public void DeleteButtonPressed() 
    {
        if(!inputEnabled) {return;}
        
        bool rtlLanguage = LocalizationManager.CurrentLanguage == "Arabic";
        if (rtlLanguage)
        {
            // Deleting steps back to the previously filled slot and clears it; with nothing
            // entered, the index sits at its starting slot and the call returns.
            if (currentEntryIndex >= entries.Length - 1)
                return;
            currentEntryIndex++;
        }
        else
        {
            if (currentEntryIndex <= 0)
                return;
            currentEntryIndex--;
        }

        entries[currentEntryIndex].text = string.Empty;
        enteredCode[currentEntryIndex] = -1;
        
        AudioController.Play("ui_keypad_backspace");
    }

    private void Update() {
    }
}
