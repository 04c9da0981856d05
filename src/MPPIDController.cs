using UnityEngine;

/// <summary>
/// Set input and target, call Tick once per frame, then read output.
/// </summary>
public class MPPIDController
{
    public float pGain = 0.05f;
    public float iGain = 0.9f;
    public float dGain = 0.0001f;

    public float input;
    public float target;

    public float output;

    private float integral;
    private float lastError;

    public void Tick()
    {
        // make the error 
        float error = target - input;
        integral += error * Time.deltaTime;
        // A zero delta, as while timeScale is 0, gives no derivative rather than an infinite or
        // NaN one.
        float derivative = Time.deltaTime > 0f ? (error - lastError) / Time.deltaTime : 0f;
        //add forces
        output = pGain * error + iGain * integral + dGain * derivative;
        lastError = error;
    }

    public void Reset()
    {
        integral = 0;
        lastError = 0;
    }
}
