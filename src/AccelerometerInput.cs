using UnityEngine;

 /// <summary>
 /// Plain singleton, not a MonoBehaviour. Call AccelerationOverThresholdUpdate once per frame,
 /// since every call advances the filter.
 /// </summary>
 public class AccelerometerInput
{

    #region Singleton function
    private static AccelerometerInput _instance;

    public static AccelerometerInput Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AccelerometerInput();
            }
            return _instance;
        }
    }
    #endregion

    private Vector3 _inputAcceleration;
    public Vector3 _inputAccelerationDelta;

    public float SensitivityThreshold = 1.5f;

    //Controls how predictive the low pass filter is
    private float _lowPassFilterFactor = 0.016f;
    private Vector3 _lowPassValue = Vector3.zero;

    public bool AccelerationOverThresholdUpdate()
    {
        _inputAcceleration = Input.acceleration;
        // Subtracting the slow moving average leaves sudden changes such as shakes and drops
        // steady tilt and gravity.
        _inputAccelerationDelta = _inputAcceleration - LowPassFilter(_inputAcceleration);

        // True when any axis jumps by at least SensitivityThreshold, which is 1.5 g by default.
        if (Mathf.Abs(_inputAccelerationDelta.x) >= SensitivityThreshold || Mathf.Abs(_inputAccelerationDelta.x) <= -SensitivityThreshold)
        {
            return true;
        }
        else
        if (Mathf.Abs(_inputAccelerationDelta.y) >= SensitivityThreshold || Mathf.Abs(_inputAccelerationDelta.y) <= -SensitivityThreshold)
        {
            return true;
        }
        else
        if (Mathf.Abs(_inputAccelerationDelta.z) >= SensitivityThreshold || Mathf.Abs(_inputAccelerationDelta.z) <= -SensitivityThreshold)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    

    //Low pass filter updated every sample. The more cutoff the better the acceleration data will work but the more input lag will arise.
    //Edit _lowPassFilterFactor to alter cuttoff.
    private Vector3 LowPassFilter(Vector3 newSample)
    {
        // Each sample pulls the average 1.6% toward the reading. From zero under a steady 1.0 it
        // reaches 0.016 after one call and about 0.8 after 100.
        _lowPassValue = Vector3.Lerp(_lowPassValue, newSample, _lowPassFilterFactor);
        return _lowPassValue;
    }
}
