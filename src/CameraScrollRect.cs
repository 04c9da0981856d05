/*
 * A ScrollRect whose drag handling can be switched off. While input is disabled, begin-drag, drag
 * and end-drag events return before the base scroll logic sees them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CameraScrollRect : ScrollRect
{
    private bool userInputEnabled = true;

    public void SetEnableUserInput (bool enabled)
    {
        userInputEnabled = enabled;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (!userInputEnabled) return;
        base.OnBeginDrag(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
	{
        if (!userInputEnabled) return;
        base.OnDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (!userInputEnabled) return;
        base.OnEndDrag(eventData);
    }

    /// <summary>
    /// Exposes the protected UpdatePrevData so code outside the class can refresh the stored
    /// previous scroll state.
    /// </summary>
    public void UpdateScrollRectPrevData()
    {
        base.UpdatePrevData();
    }
}
