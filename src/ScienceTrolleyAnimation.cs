/*
 * Rolls a trolley from its start position to `targetPos` over 4 s, with the happo visible and
 * walking. The same call spins the whiteboard 180° about its local X axis over 3 s and plays 3D
 * trolley and 2D whiteboard sounds. `Update` moves the trolley each frame while `animate` is set.
 * On arrival it stops the walk animation and moves the happo to the trolley's parent. `startPos`
 * is captured in `Awake`, so it is the local position the trolley had when it woke.
 */
using UnityEngine;
using Pixelplacement;

public class ScienceTrolleyAnimation : MonoBehaviour
{
    public Vector3 targetPos;
    public HappoPrefabController happoPrefabController;
    public Transform whiteBoardRotateTransform;

    private Vector3 startPos;
    private bool animate;
    private float timer;

    private const float MoveInDuration = 4.0f;

    private void Awake()
    {
        startPos = transform.localPosition;
    }

    public void PlayMoveInTrolley()
    {
        // Starts `Update`'s movement; `timer` is not reset here, so progress continues from any
        // earlier run.
        animate = true;
        happoPrefabController.gameObject.SetActive(true);
        Animator happoAnimator = happoPrefabController.GetAnimator();
        if(happoAnimator != null)
        {
            happoAnimator.SetBool("walk", true);
        }

        PlayRotateWhiteboard();

        // Passes the trolley's transform so the sound is tied to it, using 3D linear rolloff
        // between 5 and 10 units.
        AudioObject ao = AudioController.Play("football_trolley", transform.position, transform, 1.0f, 0.0f, 0.0f);
        if (ao != null)
        {
            AudioSource audioSource = ao.GetComponent<AudioSource>();
            audioSource.minDistance = 5.0f;
            audioSource.maxDistance = 10.0f;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
            audioSource.spatialBlend = 1.0f;
        }
    }

    public void Disable()
    {
        happoPrefabController.gameObject.SetActive(false);
        this.gameObject.SetActive(false);
    }

    private void PlayRotateWhiteboard()
    {
        Vector3 rot = new Vector3(-180.0f, 0.0f, 0.0f);
        Tween.Rotate(whiteBoardRotateTransform, rot, Space.Self, 3.0f, 0.0f, Tween.EaseInOut);

        AudioObject ao = AudioController.Play("science_whiteboard_spin");
        if (ao != null)
        {
            AudioSource audioSource = ao.GetComponent<AudioSource>();
            audioSource.spatialBlend = 0.0f;
        }
    }

    void Update()
    {
        if (animate == true)
        {
            timer += Time.deltaTime;
            // Progress is `timer` over 4 s, passed through a sine ease-out; the `else` branch
            // snaps to `targetPos` once the eased value reaches 1.
            float time = Easing.EaseOut(timer / MoveInDuration, EasingType.Sine);

            if (time < 1.0f)
            {
                transform.localPosition = Vector3.Lerp(startPos, targetPos, time);
            }
            else
            {
                transform.localPosition = targetPos;

                Animator happoAnimator = happoPrefabController.GetAnimator();
                if (happoAnimator != null)
                {
                    happoAnimator.SetBool("walk", false);
                }

                // Moves the happo under the trolley's parent and resets its scale to one, so it no
                // longer moves with the trolley.
                happoPrefabController.transform.parent = transform.parent;
                happoPrefabController.transform.localScale = Vector3.one;

                animate = false;
            }

        }
    }
}
