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
        // Divides by Time.deltaTime, so a zero delta, as while timeScale is 0, makes the
        // derivative infinite or NaN.
        float derivative = (error - lastError) / Time.deltaTime;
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
