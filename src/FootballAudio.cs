/*
 * Plays sounds for the ball's impacts. Each frame it shifts a 10-frame history of vertical
 * velocity. When it hits the floor or a Happo-layer object while the average is falling or still,
 * it plays a bounce whose volume grows with that speed. When it hits a GoalPost-tagged object, it
 * picks a material sound from the GoalPart type and adds an extra hit sound.
 */
using UnityEngine;

public class FootballAudio : MonoBehaviour
{
    private Rigidbody rb;

    private float[] velocityHistory = new float[10];

    private void Awake()
    {
        // The same GameObject needs a Rigidbody, or Update throws.
        rb = GetComponent<Rigidbody>();
    }

    /*===============================================================
    EVENTS
    ===============================================================*/
    private void Update()
    {
        // Shifts every entry one slot older. The oldest value at index 9 is dropped and index 0
        // takes the newest.
        for(int i = velocityHistory.Length-1; i > 0; i--)
        {
            velocityHistory[i] = velocityHistory[i - 1];
        }
        velocityHistory[0] = rb.velocity.y;
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == "Floor" || other.gameObject.layer == LayerMask.NameToLayer("Happo"))
        {
            float vel = GetVelocityAverage();
            // Averaging ten frames includes the descent before contact. A zero or negative average
            // means the ball was mostly falling, and rising contacts stay silent.
            if (vel <= 0)
            {
                float volume = GetAudioVolumeFromVelocity(Mathf.Abs(vel));
                AudioController.Play("football_bounce", volume, 0, 0);
            }
        }
        else if (other.gameObject.tag == "GoalPost")
        {
            // Assumes every GoalPost-tagged object has a GoalPart. Any other type leaves the name
            // as the bare prefix.
            GoalPart goalpart = other.gameObject.GetComponent<GoalPart>();
            string audioName = "football_hit_";
            switch (goalpart.type)
            {
                case GoalPart.GoalPartType.Branch:
                case GoalPart.GoalPartType.Plank:
                case GoalPart.GoalPartType.Post:
                    audioName += "wood";
                    break;
                case GoalPart.GoalPartType.Flag:
                    audioName += "white_tube";
                    break;
                case GoalPart.GoalPartType.Pipe:
                    audioName += "pipe";
                    break;
            }
            AudioController.Play(audioName);
            AudioController.Play("football_hit_post_extra");
        }
    }

    /*===============================================================
    GENERAL
    ===============================================================*/
    private float GetVelocityAverage()
    {
        float velocityAverage = 0;

        foreach(float vel in velocityHistory)
        {
            velocityAverage += vel;
        }

        return velocityAverage / velocityHistory.Length;
    }

    private float GetAudioVolumeFromVelocity(float vel)
    {
        float inMin = 0;
        float inMax = 5;
        float inRange = inMax - inMin;

        vel = Mathf.Clamp(vel, inMin, inMax);

        float outMin = 0;
        float outMax = 1;
        float outRange = outMax - outMin;

        // Linear map of 0..5 onto 0..1 volume. An average of -2.5 gives 0.5, and -7 clamps to 5
        // for full volume.
        return (vel - inMin) * outRange / inRange + outMin;
    }
}
