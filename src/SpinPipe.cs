/*
 * Pipe piece that turns a further -90 degrees about Z each time a released touch lands on its
 * collider, counting as correct only at step 0.
 */
using UnityEngine;
using Pixelplacement;

public class SpinPipe : MonoBehaviour {

    public Camera touchCamera;
    public int startIndex;

    private Collider m_collider;
    private int rotateIndex;

    private void Start () {
        m_collider = GetComponent<Collider>();
        rotateIndex = startIndex;
        // Start snaps to startIndex without tweening; e.g. startIndex 1 sets -90 degrees.
        transform.localEulerAngles = Vector3.forward * -90f * rotateIndex;
    }

    private void Update () {
        if (MPInput.GetTouchEnded() != Vector2.zero) {
            Ray ray = touchCamera.ScreenPointToRay(MPInput.GetTouchEnded());
            RaycastHit hit;
            if (m_collider.Raycast(ray, out hit, Mathf.Infinity)) {
                RotateToNextStep();
            }
        }
    }

    private void RotateToNextStep () {
        // Wraps within 0..3, so four taps return to the start; from 3 it goes to 0, which
        // IsCorrect accepts.
        rotateIndex = (rotateIndex + 1) % 4;
        Tween.LocalRotation(transform, Vector3.forward * -90f * rotateIndex, 0.25f, 0f, Tween.EaseInOut);
    }

    public bool IsCorrect () {
        return rotateIndex == 0;
    }
}
