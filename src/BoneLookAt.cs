/*
 * Turns a bone toward a target in LateUpdate, after animation has posed it, and blends between the
 * animated pose and the look-at pose with an eased timer. Setting a target eases in, and clearing
 * it eases out over the same duration while the last look-at rotation is held.
 */
using UnityEngine;

public class BoneLookAt : MonoBehaviour
{
    public const float PropLookAtDistance = 2f;

    public Transform bone;
    public Vector3 offset = new Vector3(0, -90, -105);
    public float duration = .5f;

    public bool lookAt;

    private Transform _target;
    private float _targetOffsetZ;
    /// <summary>
    /// Rises to duration while looking and falls back to zero afterwards, and it acts as the blend
    /// weight.
    /// </summary>
    private float _timer;

    private Quaternion _previousRotation;

    public void SetLookAtTarget(Transform target, float offsetZ = 0f)
    {
        _target = target;
        _targetOffsetZ = offsetZ;

        lookAt = target != null;
    }

	public Transform GetLookAtTarget()
	{
		return _target;
	}

	private void LateUpdate()
    {
        // When idle and fully eased out, the animated pose is left untouched.
        if (!lookAt && _timer <= 0f)
            return;

        if(lookAt) // Ease in
        {
            _timer = Mathf.Min(_timer + Time.deltaTime, duration);
        }
        else if(_timer > 0f) // Ease out
        {
            _timer = Mathf.Max(_timer - Time.deltaTime, 0f);
        }

        // This frame's animated pose, which is the start of the blend.
        Quaternion storedRotation = bone.localRotation;

        if (_target != null)
        {
            bone.LookAt(_target.position + new Vector3(0f, 0f, _targetOffsetZ));
            bone.Rotate(offset);
            _previousRotation = bone.localRotation;
        }
        else
        {
            bone.localRotation = _previousRotation;
        }
        
        if (_timer < duration)
        {
            // Example: with duration 0.5 and timer 0.25, the ratio is 0.5 before easing.
            float storedRotationRatio = Mathf.Clamp01(_timer / duration);
            float easedStoredRotationRatio = Easing.EaseInOut(storedRotationRatio, EasingType.Quadratic);
            bone.localRotation = Quaternion.Lerp(storedRotation, bone.localRotation, easedStoredRotationRatio);
        }
    }
}
