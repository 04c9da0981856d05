/*
 * Switches to the menu music when shown, and on back restores the previous screen state before
 * disabling itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpScreen : BaseScreen {
    public override void Enable(System.Action callback, bool instant = false) {
        base.Enable(callback, instant);

        AudioController.StopCategory("Music");

        AudioController.Play("music_menu_03");
    }

    public void BackButtonPressed() {
        ScreenManager.Instance.RollbackStateStack();
        Disable();
    }
}
