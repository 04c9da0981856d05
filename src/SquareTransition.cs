/*
 * Animates a cover built from the object's child squares: on grows them from nothing, off shrinks
 * them away. Each square starts a little after the previous one in array order. Update advances
 * one shared timer, applies the current direction's scales and spins every square. It fires the
 * matching completion event once when the timer reaches duration, and after an off transition the
 * object deactivates itself.
 */
using UnityEngine;

public class SquareTransition : MonoBehaviour {

    public delegate void TransitionHandlerDelegate();
    public event TransitionHandlerDelegate TransitionOnCompleteEvent;
    public event TransitionHandlerDelegate TransitionOffCompleteEvent;

    public float duration = 1f;
    public float step = 0.75f;

    public float rotationMaxOffset = 15f;
    public float rotationSpeed = 1f;

    Transform[] squares = new Transform[0];

    private float offset = 0.1f;
    private float timer = 0f;
    private bool on = false;

    private int transitionSFXIndex = 1;

    void Awake () {
        squares = new Transform[transform.childCount];
        for(int i = 0; i < transform.childCount; i++)
        {
            squares[i] = transform.GetChild(i);
        }
        MPUtilities.Shuffle(squares);

        // Staggers start times so the last square still gets a full step before duration. With
        // duration 1, step 0.75 and 10 squares, offset is 0.025, so square 9 runs from 0.225 to
        // 0.975.
        offset = (duration - step) / squares.Length;

        // Starts an off transition and then jumps the timer to the end. No event fires, and the
        // next Update sees it off and finished and deactivates the object.
        StartTransition(false);

        timer = duration;
    }
	
	void Update () {
	    if(timer < duration)
        {
            timer += Time.deltaTime;

            if(on)
                UpdateOn();
            else
                UpdateOff();

            // Checked after the increment, so each event fires only on the frame the timer crosses
            // duration.
            if(timer >= duration)
            {
                if(on)
                {
                    if(TransitionOnCompleteEvent != null)
                        TransitionOnCompleteEvent();
                }
                else
                {
                    if(TransitionOffCompleteEvent != null)
                        TransitionOffCompleteEvent();
                }
            }
        }
        else
        {
            // If off then deactivate transitioner
            if(!on)
                gameObject.SetActive(false);
        }

        // Rotate
        for(int i = 0; i < squares.Length; i++)
        {
            // Spins by rotationSpeed degrees per second around z. Assigning only forward * z
            // resets x and y to zero.
            float z = squares[i].localEulerAngles.z + Time.deltaTime * rotationSpeed;
            squares[i].localEulerAngles =  Vector3.forward * z;
        }
	}

    private void UpdateOn()
    {
        for(int i = 0; i < squares.Length; i++)
        {
            // Square i lags by offset * i. For example, timer 0.4, offset 0.025 and i 4 give t
            // 0.3, so ct is 0.4.
            float t = timer - offset * i;
            float ct = Mathf.Clamp01(t / step);
            float scale = MPUtilities.easeOutBack(0f, 1f, ct, 1f);

            squares[i].localScale = Vector3.one * scale;
        }
    }

    private void UpdateOff()
    {
        for(int i = 0; i < squares.Length; i++)
        {
            float t = timer - offset * i;
            float ct = Mathf.Clamp01(t / step);
            float scale = MPUtilities.easeOutBack(0f, 1f, 1 - ct, 1f);

            squares[i].localScale = Vector3.one * scale;
        }
    }

    [ContextMenu("On")]
    public void InvokeOn()
    {
        Invoke("On", 0.5f);
    }

    public void On()
    {
        On(false);
    }

    public void On(bool instant = false)
    {
        // Integer Random.Range excludes its upper bound, so the index is 1 to 4. Off reuses it so
        // the out sound matches the in sound.
        transitionSFXIndex = Random.Range(1, 5);
        StartTransition(true);

        if(instant)
        {
            // Jumps timer to duration and applies the scales at once, with no sound.
            timer = duration;
            UpdateOn();
        }
        else
        {
            AudioController.Play("transition_in_0" + transitionSFXIndex.ToString());
        }
    }

    [ContextMenu("Off")]
    public void Off()
    {
        Off(false);
    }

    public void Off(bool instant = false)
    {
        StartTransition(false);
        if(instant)
        {
            // Because timer equals duration, Update neither animates nor fires
            // TransitionOffCompleteEvent.
            timer = duration;
            UpdateOff();
        }
        else
        {
            AudioController.Play("transition_out_0" + transitionSFXIndex.ToString());
        }
    }

    public void StartTransition(bool transOn = true)
    {
        gameObject.SetActive(true);

        on = transOn;
        timer = 0;

        for(int i = 0; i < squares.Length; i++)
        {
            // Only on transitions start from zero scale and get a random tilt.
            squares[i].localScale = on ? Vector3.zero : Vector3.one;

            if(on)
            {
                // Rotate
                float z = Random.Range(-rotationMaxOffset, rotationMaxOffset);
                squares[i].localEulerAngles = Vector3.forward * z;
            }
        }
    }



}
