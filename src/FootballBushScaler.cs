/*
 * Wobbles a bush when the ball passes through its trigger. It tweens the scale toward the starting
 * scale times scaleFactor, starts the leaf particles if set and plays a tap sound.
 */
using Pixelplacement;
using UnityEngine;

public class FootballBushScaler : MonoBehaviour
{
    public ParticleSystem leafPS;

    private Vector3 defaultScale;
    public float scaleFactor = 1.025f;

    private bool isScaling;

    private void Awake()
    {
        defaultScale = transform.localScale;
    }

    /*===============================================================
    EVENTS
    ===============================================================*/
    private void OnTriggerEnter(Collider other)
    {
        // isScaling stays true until the 0.5 s tween completes, so touches during a wobble don't
        // restart it.
        if(other.transform.tag == "Football" && !isScaling)
        {
            PlayScaleAnimation();
        }
    }

    /*===============================================================
    GENERAL
    ===============================================================*/
    public virtual void PlayScaleAnimation()
    {
        isScaling = true;

        // The target comes from the scale stored in Awake, so repeated hits don't grow the bush
        // cumulatively.
        Tween.LocalScale(transform, defaultScale * scaleFactor, 0.5f, 0, Tween.EaseWobble, Tween.LoopType.None, null, () => {
            isScaling = false;
        });

        if(leafPS != null)
        {
            leafPS.Play();
        }

        AudioController.Play("bush_tap");
    }
}
