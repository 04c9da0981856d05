using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public float shakeAmount = .7f;
    public float decreaseFactor = 1f;

    public Transform camTransform;

    float shakeDuration;
    float shakeTimer;
    Vector3 shakeStartPos;

    private void Awake()
    {
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
    }

    public void ShakeCamera(float duration)
    {
        bool wasShaking = shakeTimer > 0;
        shakeDuration = duration;
        shakeTimer = shakeDuration ;
        // The rest position is captured at the start, so moving the camera while it shakes is
        // undone when the shake ends; a shake started during another keeps the first one's.
        if (!wasShaking)
        {
            shakeStartPos = camTransform.localPosition;
        }
    }

    private void Update()
    {
        if (shakeTimer > 0)
        {
            camTransform.localPosition = shakeStartPos + Random.insideUnitSphere * GetEasedValueOverTime() * shakeAmount;
            
            // decreaseFactor scales time: a value of 2 ends a 1 second shake after 0.5 seconds.
            shakeTimer -= Time.deltaTime * decreaseFactor;
            if(shakeTimer <= 0f)
            {
                // Snaps back to the exact start position so no random offset is left over.
                camTransform.localPosition = shakeStartPos;
            }
        }
    }

    private float GetEasedValueOverTime()
    {
        // The ratio goes from 1 down to 0, so the shake is strongest at the start and fades out.
        float normalizedValue = Mathf.Clamp01(shakeTimer / shakeDuration);
        return Easing.PennerEaseOut(normalizedValue, PennerEasingType.Sine);
    }
}
