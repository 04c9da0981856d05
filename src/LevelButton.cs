/*
 * Turns a touch that both starts and ends over this object's collider, as seen from parentCamera,
 * into a LevelButtonPressed call on levelSelectScreen.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour 
{
    private const float MaxRaycastDistance = 1000f;
    private Collider buttonCollider;
    public LevelSelectScreen levelSelectScreen; 

    public Camera parentCamera;
    public string levelName;
    private bool isDown;
    
    private void Awake() 
    {
        buttonCollider = GetComponent<Collider>();
    }

    private void Update() 
    {
        if (buttonCollider.enabled)
        {
            // A touch that begins over a UI element does not arm the button; isDown records
            // whether the press started on the collider.
            if (MPInput.GetTouchBegan() && !MPUtilities.IsPointerOverUIObject()) 
            {
                Vector3 pressLocation = MPInput.GetTouchLocation();
                Ray ray = parentCamera.ScreenPointToRay(pressLocation);
                RaycastHit touchHit;
                isDown = buttonCollider.Raycast(ray, out touchHit, MaxRaycastDistance);
            }
            else if (isDown)
            {
                Vector3 releaseLocation = MPInput.GetTouchEnded();
                // A zero vector from GetTouchEnded is treated as no release this frame, so isDown
                // stays set until a release arrives.
                if (releaseLocation != Vector3.zero) {
                    Ray ray = parentCamera.ScreenPointToRay(releaseLocation);
                    RaycastHit touchHit;
                    if (buttonCollider.Raycast(ray, out touchHit, MaxRaycastDistance)) {
                        levelSelectScreen.LevelButtonPressed(this);
                    }
                    isDown = false;
                }
            }
        }
        else
        {
            // When the collider is disabled, for example by a carousel drag, any pending press is
            // dropped.
            isDown = false;
        }
    }
}
