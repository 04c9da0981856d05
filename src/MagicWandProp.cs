/*
 * A wand prop that, on the Happo's animation event, hides the wand mesh and shows flowers;
 * detaching always resets it and restores the wand.
 */
using UnityEngine;

public class MagicWandProp : HappoProp
{
	public GameObject flowers;
    public Renderer wandRenderer;

	public override void DetachFromHappo(Happo happo, bool reset = false)
	{
        // Passes true whatever reset value was given, so the wand always returns to its start.
        base.DetachFromHappo(happo, true);

		wandRenderer.enabled = true;
		flowers.SetActive(false);
	}
	
    public override void PropAnimationEventTriggered()
    {
		wandRenderer.enabled = false;
		flowers.SetActive(true);
	}

	public override void PlayPropSFX()
	{
		if (sfxID != string.Empty)
		{
			AudioController.Play(sfxID, 1.0f, 0.8f);
		}

		// The wand-trick clip plays even when sfxID is empty.
		AudioController.Play("performance_wand_trick", 1.0f, 2.6f);
	}
}
