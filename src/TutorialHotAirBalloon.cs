/*
 * Tutorial drop target that forwards a successful drop to the tutorial screen. Interaction depends
 * only on the canInteractWithHappo flag, whatever the pickup's type.
 */
using UnityEngine;

public class TutorialHotAirBalloon : PickerTarget
{
    public TutorialScreen tutorialScreen;
    public bool canInteractWithHappo;

    public override bool TryInteract(PickerObject pickup)
    {
        if (CanInteract(pickup))
        {
            tutorialScreen.UserDroppedHappoOnBalloon();
            return true;
        }
        return false;
    }

    public override bool CanInteract(PickerObject pickup)
    {
        return canInteractWithHappo;
    }
}
