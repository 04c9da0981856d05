/*
 * Plays a magnet animation each time the tower is tapped. The next object in attractObjects
 * appears five units along negative x with a random rotation and flies back to its resting pose in
 * half a second. It then waits 1.25 seconds and drops two units, after which it is hidden,
 * restored to its stored pose, the index advances cyclically and the bush scale animation plays.
 * isAnimating blocks taps from the start of the fly-in until the object is hidden.
 */
using UnityEngine;
using Pixelplacement;

public class MagnetTower : MonoBehaviour
{
    public Camera viewCamera;
    public GameObject[] attractObjects;
    public TapToScaleObject bushScaler;

    private int currentObjectIndex;
    private Vector2 touchStartPos;
    private bool isAnimating;
    /// <summary>
    /// Resting poses captured at Start; after each fall the object is put back here, so the next
    /// fly-in targets the same pose.
    /// </summary>
    private Vector3[] targetPositions;
    private Quaternion[] targetRotations;

    private void Start()
    {
        targetPositions = new Vector3[attractObjects.Length];
        targetRotations = new Quaternion[attractObjects.Length];
        for (int i = 0; i < attractObjects.Length; i++)
        {
            targetPositions[i] = attractObjects[i].transform.position;
            targetRotations[i] = attractObjects[i].transform.rotation;
        }
    }

    private void Update()
    {
        if (viewCamera.gameObject.activeInHierarchy)
        {
            ProcessInput();
        }
    }

    private void ProcessInput()
    {
        // A zero vector means no touch ended this frame.
        Vector2 touchEnd = MPInput.GetTouchEnded();

        if (MPInput.GetTouchBegan())
        {
            touchStartPos = MPInput.GetTouchLocation();
        }
        else if (touchEnd != Vector2.zero && Vector2.Distance(touchEnd, touchStartPos) < Screen.dpi && !isAnimating && MPInput.TouchingGameObject(touchEnd, viewCamera, gameObject, false, float.PositiveInfinity, LayerMask.NameToLayer("TouchPlane")))
        {
            // A tap counts only if the release lands within Screen.dpi pixels of the press (about
            // one inch), nothing is animating, and the release touches this object; on a 300 dpi
            // screen the finger may move up to 300 pixels. Where Screen.dpi reports 0, no tap
            // passes.
            PlayAttractObject();
        }
    }

    public void PlayAttractObject()
    {
        GameObject attractObject = attractObjects[currentObjectIndex];

        // The current pose is the flight target; FallToBushMovementComplete restores the stored
        // pose before the next use, so the two match.
        Vector3 attractObjTargetPos = attractObject.transform.position;
        Quaternion attractObjTargetRot = attractObject.transform.rotation;
        Vector3 attractObjStartingPos = attractObjTargetPos;
        attractObjStartingPos.x -= 5f;

        attractObject.transform.position = attractObjStartingPos;
        attractObject.transform.rotation = Random.rotation;
        attractObject.SetActive(true);

        // Movement and rotation share the 0.5-second duration, and only the movement's completion
        // starts the fall.
        Tween.Position(attractObject.transform, attractObjTargetPos, 0.5f, 0f, Tween.EaseIn, Tween.LoopType.None, null, ObjectAttractMovementComplete);
        Tween.Rotation(attractObject.transform, attractObjTargetRot, 0.5f, 0f, Tween.EaseLinear);

        isAnimating = true;

        AudioObject magnetChargeObject = AudioController.Play("science_magnet_electricity", transform.position, transform);
        if (magnetChargeObject != null)
        {
            AudioSource magnetChargeSource = magnetChargeObject.GetComponent<AudioSource>();
            magnetChargeSource.minDistance = 8f;
            magnetChargeSource.maxDistance = 15f;
            magnetChargeSource.spatialBlend = 1f;
            magnetChargeSource.rolloffMode = AudioRolloffMode.Linear;
        }

        AudioObject magentSwooshObject = AudioController.Play("science_magnet_swish", attractObject.transform.position, attractObject.transform, 1f, 0.25f, 0f);
        if (magentSwooshObject != null)
        {
            AudioSource magentSwooshSource = magentSwooshObject.GetComponent<AudioSource>();
            magentSwooshSource.minDistance = 13f;
            magentSwooshSource.maxDistance = 18f;
            magentSwooshSource.spatialBlend = 1f;
            magentSwooshSource.rolloffMode = AudioRolloffMode.Linear;
        }

        // Indices 0 and 1 have their own sounds; every later index uses the anchor sound.
        string soundName = "science_magnet_";
        switch (currentObjectIndex)
        {
            case 0:
                soundName += "spoon";
                break;
            case 1:
                soundName += "can";
                break;
            default:
                soundName += "anchor";
                break;
        }
        AudioObject objectAttractObject = AudioController.Play(soundName, attractObject.transform.position, attractObject.transform, 1f, 0.5f, 0f);
        if (objectAttractObject != null)
        {
            AudioSource objectAttractSource = objectAttractObject.GetComponent<AudioSource>();
            objectAttractSource.minDistance = 13f;
            objectAttractSource.maxDistance = 18f;
            objectAttractSource.spatialBlend = 1f;
            objectAttractSource.rolloffMode = AudioRolloffMode.Linear;
        }
    }

    private void ObjectAttractMovementComplete()
    {
        PlayFallToBushMovement();
    }

    private void PlayFallToBushMovement()
    {
        GameObject attractObject = attractObjects[currentObjectIndex];
        Vector3 fallPos = attractObject.transform.position;
        fallPos.y -= 2f;
        // Waits 1.25 seconds before the 0.5-second fall.
        Tween.Position(attractObject.transform, fallPos, 0.5f, 1.25f, Tween.EaseIn, Tween.LoopType.None, null, FallToBushMovementComplete);
    }

    private void FallToBushMovementComplete()
    {
        GameObject attractObject = attractObjects[currentObjectIndex];
        attractObject.SetActive(false);

        attractObject.transform.position = targetPositions[currentObjectIndex];
        attractObject.transform.rotation = targetRotations[currentObjectIndex];

        // Wraps to the first object, so the objects repeat in order.
        currentObjectIndex++;
        if (currentObjectIndex >= attractObjects.Length)
        {
            currentObjectIndex = 0;
        }

        bushScaler.PlayScaleAnimation();

        isAnimating = false;
    }
}
