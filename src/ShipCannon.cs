/*
 * Fires a cannon on tap or on request. Fire starts a 1.1 second cooldown, flies the cannonball
 * along a spline that ends at sea level, plays muzzle effects and sounds, and recoils the cannon.
 * Update counts down the cooldown and only afterwards, when handleFireInput is set and the view
 * camera is active, checks for a tap on this cannon. On landing, the spline is restored and a
 * splash plays where the ball ended.
 */
using Pixelplacement;
using UnityEngine;

public class ShipCannon : MonoBehaviour
{
    public Collider touchCollider;
    public Camera viewCamera;
    public Transform sceneryParent;
    public ParticleSystem firePS;
    public ParticleSystem splashPS;
    public GameObject cannonBall;
    public Spline cannonBallSplinePath;
    public bool handleFireInput = true;
    public float seaPosY = -1.5f;

    Vector2 touchStartPos = Vector2.zero;
    Vector3 defaultCannonPos;
    Vector3 defaultSplinePos;
    Vector3 defaultSplineRot;

    float timer;
    const float FireWaitDelay = 1.1f;

    void Start()
    {
        // Default poses are cached so the recoil and each shot's spline detachment can be undone.
        defaultCannonPos = transform.localPosition;
        defaultSplinePos = cannonBallSplinePath.transform.localPosition;
        defaultSplineRot = cannonBallSplinePath.transform.localEulerAngles;
        cannonBall.SetActive(false);
    }

    void Update()
    {
        if(timer > 0)
        {
            timer -= Time.deltaTime;
        }
        else
        {
            if(handleFireInput && viewCamera.gameObject.activeInHierarchy)
            {
                ProcessInput();
            }
        }
    }

    public bool ReadyToFire()
    {
        return (timer <= 0);
    }

    void ProcessInput()
    {
        Vector2 touchEndPos = MPInput.GetTouchEnded();

        if (MPInput.GetTouchBegan())
        {
            touchStartPos = MPInput.GetTouchLocation();
        }
        else if (touchEndPos != Vector2.zero && Vector2.Distance(touchEndPos, touchStartPos) < Screen.dpi)
        {
            if(MPInput.TouchingGameObject(touchEndPos, viewCamera, gameObject))
            {
                Fire();
            }
        }
    }

    public void Fire()
    {
        timer = FireWaitDelay;
        cannonBall.transform.position = cannonBallSplinePath.transform.position;
        PlayMoveCannonBallAlongPath();
        if(firePS != null)
        {
            firePS.Play();
        }
        AudioController.Play("pirate_cannon_fire", transform.position, transform, 1f, 0f, 0f);
        Invoke("PlayCannonFireDopplerSFX", 0.1f);
        MoveCannonBackwards();
    }

    void MoveCannonBackwards()
    {
        // The cannon's own right axis converted into its parent's space, so the 0.5 unit kick
        // follows the cannon's facing over 0.15 seconds; it then eases back over 0.35 seconds,
        // well inside the cooldown.
        Vector3 pushBackDirection = transform.parent.InverseTransformDirection(transform.right);
        Tween.LocalPosition(transform, transform.localPosition + (pushBackDirection * 0.5f), 0.15f, 0f, Tween.EaseOut, Tween.LoopType.None, null, MoveCannonForwards);
    }

    void MoveCannonForwards()
    {
        Tween.LocalPosition(transform, defaultCannonPos, 0.35f, 0f, Tween.EaseInOut);
    }

    void PlayCannonFireDopplerSFX()
    {
        AudioController.Play("pirate_cannon_doppler", transform.position, transform, 1f, 0f, 0f);
    }

    void PlayMoveCannonBallAlongPath()
    {
        Vector3 anchorPos = cannonBallSplinePath.Anchors[1].transform.position;
        // Pins the path's second anchor to seaPosY so every shot lands at sea level; the spline
        // needs at least two anchors.
        anchorPos.y = seaPosY;
        cannonBallSplinePath.Anchors[1].transform.position = anchorPos;

        cannonBall.SetActive(true);
        Tween.Spline(cannonBallSplinePath, cannonBall.transform, 0f, 1f, false, 1f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, CannonBallMovementComplete);
        // Reparented to sceneryParent after the tween starts, so the path stops following the
        // recoiling cannon during the flight.
        cannonBallSplinePath.transform.parent = sceneryParent;
    }

    void CannonBallMovementComplete()
    {
        cannonBall.SetActive(false);
        cannonBallSplinePath.transform.parent = transform;
        cannonBallSplinePath.transform.localPosition = defaultSplinePos;
        cannonBallSplinePath.transform.localEulerAngles = defaultSplineRot;

        if(splashPS != null)
        {
            // The ball is hidden but still at the path's end, so its position marks where the
            // splash plays.
            splashPS.transform.position = cannonBall.transform.position;
            splashPS.Play();
        }

        AudioObject splashAudio = AudioController.Play("pirate_cannon_splash", cannonBall.transform.position, transform, 1f, 0f, 0f);
        if (splashAudio == null)
        {
            return;
        }
        AudioSource source = splashAudio.GetComponent<AudioSource>();
        source.minDistance = 5f;
        source.maxDistance = 70f;
        source.spatialBlend = 1f;
        source.rolloffMode = AudioRolloffMode.Linear;
    }
}
