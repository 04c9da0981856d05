/*
 * Runs a balloon-placing activity: a balloon is spawned on a pump, inflated and given the next
 * colour in a cycle. The player can drag it off the pump to place it, or tap it to pop it. Update
 * reads touch input each frame through HandleInput, which tracks one selected balloon from the
 * start of a touch to its release. LateUpdate lets the camera scroller react only while a balloon
 * is held. Placed balloons live in activeBalloons in placement order, and once the count passes
 * balloonCountMax the oldest is popped. A pump balloon that is popped or dragged off is replaced
 * two seconds later through a delayed call, which OnDisable cancels.
 */
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

public class BalloonSpawner : MonoBehaviour
{
    /// <summary>
    /// World z at which placed balloons are positioned; GetBalloonWorldPosForTouchPos turns it into
    /// a distance from the camera.
    /// </summary>
    public float placeBalloonPosZ = 1.5f;
    /// <summary>
    /// When a placement pushes the count above this value, the oldest placed balloon pops, so at
    /// most this many remain after each placement.
    /// </summary>
    public int balloonCountMax = 10;

    public CameraCanvasScroller cameraCanvasScroller;
    public Task parentTask;

    public PartyBalloon[] balloonPrefabs;
    /// <summary>
    /// Indexed in parallel with balloonPrefabs, so both arrays need the same length; each entry is
    /// the Euler rotation a spawned balloon starts with.
    /// </summary>
    public Vector3[] balloonDefaultRotations;
    public GameObject balloonHolder;

    public GameObject pumpBalloonHolder;
    public Collider pumpBalloonCollider;
    public Spline[] balloonPopSplinePrefabs;
    public Camera viewCamera;

    /// <summary>
    /// The balloon currently on the pump, or null between a pop or drag and the delayed refill.
    /// </summary>
    PartyBalloon attachedBalloon;
    /// <summary>
    /// The balloon grabbed when the current touch began; it is cleared when the touch ends.
    /// </summary>
    PartyBalloon currentlySelectedBalloon;
    /// <summary>
    /// Placed balloons only, oldest first; the pump balloon joins this list only when dragged off.
    /// </summary>
    List<PartyBalloon> activeBalloons = new List<PartyBalloon>();

    /// <summary>
    /// Start position and time of the current touch, used when it ends to tell a tap from a drag.
    /// </summary>
    Vector2 touchStartPos;
    float touchStartTime;

    /// <summary>
    /// Colour index for the next pump balloon; it wraps to 0 after the last colour.
    /// </summary>
    int currentColourIndex;
    /// <summary>
    /// -1 means no shape has been chosen, so SpawnBalloon picks one at random.
    /// </summary>
    int balloonPrefabIndex = -1;

    private void OnEnable()
    {
        AddNewBalloonToPump();
    }

    /// <summary>
    /// Only the balloon on the pump is destroyed here, and a pending refill is cancelled, since
    /// OnEnable fills the pump again; placed balloons remain until DestroyAllBalloons.
    /// </summary>
    private void OnDisable()
    {
        CancelInvoke("AddNewBalloonToPump");
        if (attachedBalloon != null)
        {
            if (activeBalloons.Contains(attachedBalloon))
                activeBalloons.Remove(attachedBalloon);
            attachedBalloon.DestroyBalloon();
            attachedBalloon = null;
        }
    }

    /// <summary>
    /// SpawnBalloon uses this choice for every later spawn; until it is made, each spawn picks a
    /// random shape.
    /// </summary>
    public void SetBalloonPrefabIndex(HappoType happoType)
    {
        switch (happoType)
        {
            case HappoType.Party:
                {
                    //Small balloon
                    balloonPrefabIndex = 0;
                }
                break;
            case HappoType.Super:
                {
                    //Bean Shaped Blalloon
                    balloonPrefabIndex = 1;
                }
                break;
            case HappoType.Star:
                {
                    //Long Balloon
                    balloonPrefabIndex = 2;
                }
                break;
            case HappoType.Striker:
                {
                    //Lumpy balloon
                    balloonPrefabIndex = 3;
                }
                break;
            default:
                {
                    balloonPrefabIndex = 0;
                }
                break;
        }
    }

    public void AddNewBalloonToPump()
    {
        // Returns without spawning while the component is disabled, so a direct call on a disabled
        // spawner adds nothing.
        if (!enabled)
        {
            return;
        }

        attachedBalloon = SpawnBalloon();
        if (attachedBalloon != null)
        {
            attachedBalloon.ConnectToPump(pumpBalloonHolder.transform, Vector3.zero);
            attachedBalloon.Inflate();

            // Colours cycle per spawn: with three colours the indices go 0, 1, 2, and then the
            // check below wraps back to 0. The bound is read from the balloon that was just
            // spawned.
            SetBalloonColour(attachedBalloon, currentColourIndex);
            currentColourIndex++;
            if (currentColourIndex > attachedBalloon.colours.Length - 1)
            {
                currentColourIndex = 0;
            }
        }
    }

    void Update()
    {
        HandleInput();

    }

    void LateUpdate()
    {
        // Camera scroll checks run only while a balloon is held, after Update has moved it this
        // frame.
        if (currentlySelectedBalloon != null)
        {
            cameraCanvasScroller.CheckApplyCameraScrollMovement();
        }
    }

    void HandleInput()
    {
        // Each frame takes one of three exclusive branches. A touch end (reported as a non-zero
        // position) handles taps and release. A touch begin picks a balloon. A held touch drags
        // it. A balloon must be selected on the begin frame before held frames can move anything.
        Vector2 touchPos = MPInput.GetTouchLocation();

        Vector2 lastTouchPos = MPInput.GetTouchEnded();

        if (lastTouchPos != Vector2.zero)
        {
            float touchHeldDuration = Time.time - touchStartTime;
            float touchTravelDist = Vector2.Distance(touchStartPos, lastTouchPos);
            // A tap lasts under 0.75 s and travels less than a quarter inch; at 320 dpi that is
            // under 80 pixels. Any other touch end is only a release.
            if (touchHeldDuration < 0.75f && touchTravelDist < Screen.dpi * 0.25f)
            {
                // CLICK: tapping the selected balloon on the pump pops it and a new one follows
                if (currentlySelectedBalloon != null && currentlySelectedBalloon == attachedBalloon)
                {
                    if (MPInput.TouchingGameObject(lastTouchPos, viewCamera, pumpBalloonCollider.gameObject, true) && !attachedBalloon.IsInflating())
                    {
                        // Popping the pump balloon leaves the pump empty until the refill two
                        // seconds later; the release block below still runs on the popped balloon.
                        PopBalloon(attachedBalloon);
                        attachedBalloon = null;
                        Invoke("AddNewBalloonToPump", 2.0f);
                    }
                }
                else
                {
                    // CLICK DELETE prev balloon
                    for (int i = 0; i < activeBalloons.Count; i++)
                    {
                        PartyBalloon balloon = activeBalloons[i];
                        // Only the first placed balloon under the tap is considered. It pops only
                        // if it is the balloon grabbed when this touch began, so tapping a
                        // different balloon does nothing.
                        if (MPInput.TouchingGameObject(lastTouchPos, viewCamera, balloon.gameObject, true))
                        {
                            if (balloon == currentlySelectedBalloon)
                            {
                                PopBalloon(balloon);
                            }
                            break;
                        }
                    }
                }
            }

            // RELEASE SELECTED
            if (currentlySelectedBalloon != null)
            {
                // Every touch end, tap or not, releases the selection and re-enables the complete
                // button when a task is set. Horizontal camera movement is restored even when
                // nothing was selected.
                currentlySelectedBalloon.TouchReleased();
                currentlySelectedBalloon = null;

                if (parentTask != null)
                    parentTask.ShowCompleteButton(true);
            }

            cameraCanvasScroller.SetEnableHorizontalMovement(true);
        }
        else if (MPInput.GetTouchBegan())
        {
            touchStartPos = touchPos;
            touchStartTime = Time.time;

            // FIRST CLICK: get selected balloon
            for (int i = 0; i < activeBalloons.Count; i++)
            {
                PartyBalloon balloon = activeBalloons[i];
                // Placed balloons are tested before the pump and the first hit wins; horizontal
                // camera scrolling stays off while one is held.
                if (MPInput.TouchingGameObject(touchPos, viewCamera, balloon.gameObject, false, Mathf.Infinity, LayerMask.NameToLayer("TouchPlane")))
                {
                    currentlySelectedBalloon = balloon;
                    currentlySelectedBalloon.SetIsTouched(true);
                    currentlySelectedBalloon.PlayBalloonGrabSFX();

                    cameraCanvasScroller.SetEnableHorizontalMovement(false);
                    break;
                }
            }

            // FIRST CLICK: Select new balloon from pump
            if (currentlySelectedBalloon == null && attachedBalloon != null && !attachedBalloon.IsInflating())
            {
                // The pump balloon can be grabbed only when no placed balloon was hit and it has
                // finished inflating.
                if (MPInput.TouchingGameObject(touchPos, viewCamera, pumpBalloonCollider.gameObject, false, Mathf.Infinity, LayerMask.NameToLayer("TouchPlane")))
                {
                    currentlySelectedBalloon = attachedBalloon;
                    currentlySelectedBalloon.SetIsTouched(true);

                    cameraCanvasScroller.SetEnableHorizontalMovement(false);
                }
            }
        }
        else if (MPInput.GetTouched())
        {
            if (attachedBalloon != null && currentlySelectedBalloon == attachedBalloon)
            {
                // While the grabbed balloon is still on the pump it stays put until the touch
                // leaves the pump collider. Then it is detached, moved to the touch point and
                // counted as placed. currentlySelectedBalloon still refers to it, so later held
                // frames take the else branch and keep dragging it.
                if (!MPInput.TouchingGameObject(touchPos, viewCamera, pumpBalloonCollider.gameObject, false, Mathf.Infinity, LayerMask.NameToLayer("TouchPlane")))
                {
                    //Drag new balloon from pump
                    attachedBalloon.RemoveFromPump(balloonHolder.transform);
                    attachedBalloon.MoveToPosition(GetBalloonWorldPosForTouchPos(touchPos), 30.0f);
                    activeBalloons.Add(attachedBalloon);
                    attachedBalloon = null;
                    Invoke("AddNewBalloonToPump", 2.0f);

                    // With balloonCountMax at 10, the eleventh placement pops activeBalloons[0],
                    // the earliest balloon still placed.
                    if (activeBalloons.Count > balloonCountMax)
                    {
                        DestroyEarliestPlacedBalloon();
                    }
                }
            }
            else if (currentlySelectedBalloon != null)
            {
                currentlySelectedBalloon.MoveToPosition(GetBalloonWorldPosForTouchPos(touchPos), 30.0f);
            }
        }
    }

    public PartyBalloon SpawnBalloon()
    {
        // Random.Range with int bounds excludes the upper bound, so the random pick covers every
        // prefab index.
        int prefabIndex = balloonPrefabIndex < 0 ? Random.Range(0, balloonPrefabs.Length) : balloonPrefabIndex;

        return Instantiate(balloonPrefabs[prefabIndex], Vector3.zero, Quaternion.Euler(balloonDefaultRotations[prefabIndex]), pumpBalloonHolder.transform);
    }

    void SetBalloonColour(PartyBalloon balloon, int colourIndex)
    {
        balloon.SetColour(colourIndex);
    }


    Vector3 GetBalloonWorldPosForTouchPos(Vector2 touchPos)
    {
        // ScreenToWorldPoint takes z as a distance from the camera. With the camera at z -10 and
        // placeBalloonPosZ at 1.5 the distance is 11.5, which lands on world z 1.5 when the camera
        // looks straight along the z axis.
        return viewCamera.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, placeBalloonPosZ - viewCamera.transform.position.z));
    }

    void PopBalloon(PartyBalloon balloon)
    {
        // Removing the balloon from the placed list does nothing for the pump balloon. The balloon
        // then gets a fresh copy of a random pop path whose first anchor is moved onto it, so the
        // flight starts where the balloon is.
        activeBalloons.Remove(balloon);

        int randVal = Random.Range(0, balloonPopSplinePrefabs.Length);
        Spline balloonSpline = balloonPopSplinePrefabs[randVal];
        Spline newSpline = Instantiate(balloonSpline, transform);
        newSpline.transform.position = new Vector3(0, 0, -2);
        newSpline.transform.rotation = Quaternion.identity;

        newSpline.Anchors[0].transform.position = balloon.transform.position;

        balloon.PlayPopBalloon(newSpline);

        //Audio
        string balloonPopVO = "party_balloon_release_0" + (randVal + 1).ToString();
        // The clip name reuses the chosen spline index plus one, so path 0 pairs with the clip
        // ending in 01.
        AudioController.Play(balloonPopVO);
    }

    void DestroyEarliestPlacedBalloon()
    {
        if (activeBalloons.Count > 0)
        {
            PartyBalloon balloon = activeBalloons[0];
            PopBalloon(balloon);
        }
    }

    public void DestroyAllBalloons()
    {
        // Destroys placed balloons at once, without the pop path or sound; the pump balloon is
        // left alone.
        for (int i = 0; i < activeBalloons.Count; i++)
        {
            Destroy(activeBalloons[i].gameObject);
        }

        activeBalloons.Clear();
    }
}
