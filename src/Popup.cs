/*
 * A popup that hides itself when any of its buttons is pressed and passes the pressed value to the
 * PopupButtonEvent subscriber. The close button passes null and plays a back sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Pixelplacement;

public class Popup : MonoBehaviour
{
    public delegate void PopupHandlerDelegate(System.Object value);
    public PopupHandlerDelegate PopupButtonEvent;

    public Image background;
    public Image panel;

    void Update()
    {
    }

    public void TransitionOn()
    {
    }

    public void TransitionOff()
    {
    }

    public void CloseButtonPressed()
    {
        // The object is hidden before the handler runs, so a handler that reopens the popup is not
        // undone afterwards.
        gameObject.SetActive(false);

        if (PopupButtonEvent != null)
        {
            PopupButtonEvent(null);
        }
        AudioController.Play("ui_back_button");
    }

    public void ButtonPressed(string value)
    {
        gameObject.SetActive(false);

        if (PopupButtonEvent != null)
        {
            PopupButtonEvent(value);
        }
    }

    public void ButtonPressed(int value)
    {
        gameObject.SetActive(false);

        if (PopupButtonEvent != null)
        {
            PopupButtonEvent(value);
        }
    }

    public void ButtonPressed(bool value)
    {
        gameObject.SetActive(false);

        if (PopupButtonEvent != null)
        {
            PopupButtonEvent(value);
        }
    }

}
