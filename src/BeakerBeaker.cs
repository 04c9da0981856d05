/*
 * Moves one draggable beaker and drives its liquid shader. Callers set targetPos and targetRot,
 * and LateUpdate eases the local transform toward them each frame. ChangeParent sets a zero target
 * under a new parent, so the beaker glides onto the holder or an anchor, and Reset glides it back
 * to the pose recorded in Awake. EmptyBeaker and FillBeaker tween the _FillAmount value; the
 * connected and held flags are only stored here for the task to read.
 */
using UnityEngine;
using Pixelplacement;

public class BeakerBeaker : MonoBehaviour
{
    private const float UpdateThreshold = 0.01f;
    private const float DistanceThreshold = 0.001f;

    public int index;
    public Vector3 targetPos = Vector3.zero;
    public Quaternion targetRot = Quaternion.identity;
    public Renderer liquidRenderer;
    public float liquidFillDefault = 0.35f;
    /// <summary>
    /// Min is larger than max: EmptyBeaker tweens _FillAmount toward liquidFillMin and FillBeaker
    /// toward liquidFillMax.
    /// </summary>
    public float liquidFillMin = 0.425f;
    public float liquidFillMax = 0.3f;

    private bool isConnected;
    private bool isPulsing;
    private bool isHeld;
    private Collider hitCollider;
    private Transform defaultParent;
    private Vector3 defaultPosition;
    private Quaternion defaultRotation;

    private void Awake()
    {
        defaultParent = transform.parent;
        defaultPosition = transform.localPosition;
        defaultRotation = transform.localRotation;

        targetPos = defaultPosition;
        targetRot = defaultRotation;

        hitCollider = GetComponent<Collider>();
    }

    private void OnEnable()
    {
        SetBeakerFillLevel(liquidFillDefault);
    }

    private void LateUpdate()
    {
        // Only x and y are compared, so a change in z alone never moves the beaker; once both axes
        // are within 0.01 the easing stops, even if the snap below has not fired.
        if (Mathf.Abs(targetPos.x - transform.localPosition.x) > UpdateThreshold ||
            Mathf.Abs(targetPos.y - transform.localPosition.y) > UpdateThreshold)
        {
            // At 60 frames per second pace is about 0.13, so each frame closes roughly 13% of the
            // remaining gap.
            float pace = Time.deltaTime * 8f;

            transform.localPosition = Vector3.Lerp(transform.localPosition, targetPos, pace);
            transform.localRotation = Quaternion.Lerp(transform.localRotation, targetRot, pace);

            if (Mathf.Abs(targetPos.x - transform.localPosition.x) < DistanceThreshold &&
                Mathf.Abs(targetPos.y - transform.localPosition.y) < DistanceThreshold)
            {
                transform.localPosition = targetPos;
                transform.localRotation = targetRot;
            }
        }
    }

    public void ChangeParent(Transform parent)
    {
        this.transform.SetParent(parent);
        // The collider is switched off so that a beaker that is held or placed cannot be hit by
        // the grab raycast again.
        hitCollider.enabled = false;
        targetPos = Vector3.zero;
        targetRot = Quaternion.identity;
    }

    public void SetConnected(bool connected)
    {
        isConnected = connected;
    }

    public bool IsConnected()
    {
        return isConnected;
    }

    public void EmptyBeaker(float duration)
    {
        // Connected is set when draining starts, not when the beaker is placed on its anchor.
        isConnected = true;

        // Animate liquid beaker level shader
        Tween.Value(liquidRenderer.material.GetFloat("_FillAmount"), liquidFillMin, SetBeakerFillLevel, duration, 0f);
    }

    public void FillBeaker(float duration)
    {
        // Animate liquid beaker level shader
        Tween.Value(liquidRenderer.material.GetFloat("_FillAmount"), liquidFillMax, SetBeakerFillLevel, duration, 0f);
    }

    private void SetBeakerFillLevel(float value)
    {
        liquidRenderer.material.SetFloat("_FillAmount", value);
    }

    public void PlayPulseBeaker()
    {
        Tween.LocalScale(transform, Vector3.one * 1.3f, 0.25f, 0f, Tween.EaseOut, Tween.LoopType.None, null, PlayPulseBeakerBack);
        isPulsing = true;
    }

    private void PlayPulseBeakerBack()
    {
        Tween.LocalScale(transform, Vector3.one, 0.25f, 0f, Tween.EaseIn, Tween.LoopType.None, null, PulseComplete);
    }

    private void PulseComplete()
    {
        isPulsing = false;
    }

    public void SetIsHeld(bool held)
    {
        isHeld = held;
    }

    public bool IsHeld()
    {
        return isHeld;
    }

    public void Reset(bool instant=false)
    {
        transform.SetParent(defaultParent);
        hitCollider.enabled = true;
        SetConnected(false);
        SetIsHeld(false);

        targetPos = defaultPosition;
        targetRot = defaultRotation;
        transform.localScale = Vector3.one;

        // Without instant, LateUpdate glides the beaker back from wherever it currently is.
        if (instant)
        {
            transform.localPosition = defaultPosition;
            transform.localRotation = defaultRotation;
        }
    }
}
