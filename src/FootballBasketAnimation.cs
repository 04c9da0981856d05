/*
 * Slides this object from its starting local position to targetPos over 4 s with a sine ease-out,
 * with the Happo walking and a trolley sound playing. At the end it snaps to the target, stops the
 * walk and moves the Happo under this object's parent so it stays put independently. Disable hides
 * both.
 */
using Pixelplacement;
using Pixelplacement.TweenSystem;
using UnityEngine;

public class FootballBasketAnimation : MonoBehaviour
{
    public Vector3 targetPos;
    public HappoPrefabController happoPrefabController;

    private Vector3 startPos;

    private bool animate;
    private float timer;
    private const float MoveInDuration = 4;

    private void Awake()
    {
        startPos = transform.localPosition;
    }

    public void PlayMoveInBasket()
    {
        animate = true;
        Animator animator = happoPrefabController.GetAnimator();

        if (animator != null)
        {
            animator.SetBool("walk", true);
        }

        AudioController.Play("football_trolley", transform.position, transform, 1f, 0f, 0f);
    }

    public void Disable()
    {
        happoPrefabController.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    void Update()
    {
        if(animate)
        {
            timer += Time.deltaTime;
            // The input runs 0..1 across MoveInDuration, so at 2 s it is 0.5. Once the eased value
            // reaches 1, the else branch finishes the move.
            float t = Easing.EaseOut(timer / MoveInDuration, EasingType.Sine);
            if(t < 1)
            {
                transform.localPosition = Vector3.Lerp(startPos, targetPos, t);
            }
            else
            {
                transform.localPosition = targetPos;

                Animator animator = happoPrefabController.GetAnimator();
                if (animator != null)
                {
                    animator.SetBool("walk", false);
                }

                // After reparenting, the scale is reset to one because the Happo no longer
                // inherits this object's scale.
                happoPrefabController.transform.parent = transform.parent;
                happoPrefabController.transform.localScale = Vector3.one;

                animate = false;
            }
        }
    }
}
