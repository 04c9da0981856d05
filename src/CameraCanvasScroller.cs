using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using Pixelplacement;

public class CameraCanvasScroller : MonoBehaviour
{
    public const float HappoWorldPositionZ = 0f;
    public const float PropWorldPositionZ = -.75f;

    public Camera scrollCamera;
    public CameraScrollRect scrollRect;

    public float minPosX = -3f;
    public float maxPosX = 3f;

    public float autoScrollSpeed = .5f; // Speed at which the camera pans via code. (I.E: Holding out a prop or panning to the start)
    public float holdingObjectScrollPadAreaWidth = 0.2f; // Screen Space width where camera will auto scroll when holding a prop
    public float holdingObjectScrollSpeedMax = 1f; // Maximum speed the camera will move when holding an object near a side

    public bool setMinPosXScreenLeft;
    public bool setMaxPosXScreenRight;

    public bool ignoreScrollRectUpdates;

    public Transform cutsceneCameraHolder;

    private bool userInputEnabled = true;

    private float _minCameraPosX;
    private float _maxCameraPosX;

    // Cutscenes
    private Action panAcrossSceneCompleteCallback;

    private void Awake()
    {
        if(scrollRect == null)
        {
            scrollRect = GetComponent<CameraScrollRect>();
        }

        // Runs in Awake so the camera limits exist before any scroll event reaches
        // SetCameraPosition.
        UpdateBounds(minPosX, maxPosX);
    }

    public void UpdateBounds(float minX, float maxX)
    {
        minPosX = minX;
        maxPosX = maxX;

        float halfCameraWorldWidth = GetHalfCameraWorldWidth();

        if (setMinPosXScreenLeft)
        {
            // These flags override the given bound with the current screen edge, so the camera
            // cannot scroll past where it starts.
            minPosX = scrollCamera.transform.position.x - halfCameraWorldWidth;
        }

        if (setMaxPosXScreenRight)
        {
            maxPosX = scrollCamera.transform.position.x + halfCameraWorldWidth;
        }

        // The camera limits are narrowed by half a view so the view edges stay inside the bounds:
        // with bounds -3..3 and a half width of 1, the camera centre moves within -2..2.
        _minCameraPosX = minPosX + halfCameraWorldWidth;
        _maxCameraPosX = maxPosX - halfCameraWorldWidth;

        if (cutsceneCameraHolder != null)
        {
            Vector3 pos = cutsceneCameraHolder.transform.position;
            // The cutscene holder is parked at the rightmost camera position, the same place the
            // pan-across sequence starts from.
            pos.x = _maxCameraPosX;
            cutsceneCameraHolder.transform.position = pos;
        }
    }

    public float GetHalfCameraWorldWidth()
    {
        // The width is measured at the depth halfway to the prop plane, measured from the camera.
        float camDistance = Mathf.Abs((-PropWorldPositionZ * 0.5f) + scrollCamera.transform.position.z);
        float camWidth = GetWorldPointFromCameraViewport(new Vector3(1f, 0.5f, camDistance)).x;
        // This is correct only while the camera has no rotation, since it subtracts the camera x
        // from the viewport's right edge.
        return (camWidth - scrollCamera.transform.position.x);
    }

    public Vector3 GetWorldPointFromCameraViewport(Vector3 pos)
    {
        return scrollCamera.ViewportToWorldPoint(pos);
    }

    public void SetUserInputEnabled(bool enabled)
    {
        scrollRect.SetEnableUserInput(enabled);
        SetViewportEnabled(enabled);

        userInputEnabled = enabled;
    }

    public bool IsUserInputEnabled()
    {
        return userInputEnabled;
    }

    private void SetViewportEnabled(bool enabled)
    {
        scrollRect.viewport.gameObject.SetActive(enabled);
    }

    public void OnScrollRectValueChanged(Vector2 val) // ScrollRect Event Function
    {
        if (ignoreScrollRectUpdates) return;

        // From 0-1 to 1,-1 (left->middle->right)
        float ratio = (val.x * 2f) - 1;
        SetCameraPosition(ratio);
    }

    private void SetCameraPosition(float ratio)
    {
        // For camera limits -2..2 the centre is 0 and the half range is 2, so a ratio of 0.5 puts
        // the camera at x = 1.
        float centerCamera = (_maxCameraPosX + _minCameraPosX) * 0.5f;
        float leftRightDistance = (_maxCameraPosX - _minCameraPosX) / 2f;
        Vector3 localPos = scrollCamera.transform.localPosition;
        localPos.x = centerCamera + (ratio * leftRightDistance);
        scrollCamera.transform.localPosition = localPos;
    }

    public void SetEnableHorizontalMovement(bool enable)
    {
        scrollRect.horizontal = enable;
    }

    // Applies a local world to screen space offset
    public void ApplyHorizontalMovement(float deltaX)
    {
        // deltaX is in normalized scroll units, not world units; there is no clamping here, so the
        // scroll rect has to limit it.
        float posX = scrollRect.horizontalNormalizedPosition;

        posX += deltaX;

        scrollRect.horizontalNormalizedPosition = posX; // Setting horizontal normalized position doesn't set the scrollrect velocity, therefore we don't need to reset velocity here
    }

    public void CheckApplyCameraScrollMovement()
    {
        if (!userInputEnabled) return;
        
        float touchX = MPInput.GetTouchLocation().x;
        float touchViewportX = Mathf.Clamp01(touchX / Screen.width);
        if(touchViewportX < holdingObjectScrollPadAreaWidth || touchViewportX > 1f - holdingObjectScrollPadAreaWidth)
        {
            // The offset is negative in the left pad and positive in the right, and its size is
            // the depth into the pad, from 0 up to the pad width.
            float offset = touchViewportX < holdingObjectScrollPadAreaWidth ? touchViewportX - holdingObjectScrollPadAreaWidth : touchViewportX - (1f - holdingObjectScrollPadAreaWidth);
            float scrollAmount = CalculateScrollAmount(offset);

            ApplyHorizontalMovement(scrollAmount * Time.deltaTime);
        }
    }

    // NOTE: This assumes an existing space left by the viewport to reach the desired position. Calculating left and right side of the screen
    private float CalculateScrollAmount(float offset)
    {
        float horizontalNormalizedPos = GetHorizontalNormalizedPosition();

        // Y = (x – A)(D – C)/(B – A) + C
        // x is the input value, A and B are the bounds of the input value and C and D are the bounds of the output range.
        float range01A = 0f;
        float range01B = holdingObjectScrollSpeedMax;
        float range01Dif = range01B - range01A;
        float range02A = 0f;
        float range02B = holdingObjectScrollPadAreaWidth;
        float range02Dif = range02B - range02A;

        // This maps the pad depth linearly to speed: depth 0 gives 0 and the full pad width gives
        // holdingObjectScrollSpeedMax.
        float yValue = ((Mathf.Abs(offset) - range02A) * range01Dif) / range02Dif + range01A;
        float finalYValue = yValue * Mathf.Sign(offset); // Adding direction of value offset

        // The full speed is used only while the scroll position is still outside the pad band on
        // the side being scrolled toward.
        if (offset < 0f && horizontalNormalizedPos > holdingObjectScrollPadAreaWidth)
        {
            return finalYValue;
        }
        else if(offset > 0f && horizontalNormalizedPos < 1f - holdingObjectScrollPadAreaWidth)
        {
            return finalYValue;
        }

        // Manually scroll scene to correct side, then enable script control
        float range03A = offset < 0f ? 0f : 1f;
        float range03B = offset < 0f ? holdingObjectScrollPadAreaWidth : 1f - holdingObjectScrollPadAreaWidth;
        float range03Dif = range03B - range03A;
        float range04A = 0f;
        float range04B = finalYValue;
        float range04Dif = range04B - range04A;

        // Near the end of the scroll range, speed falls linearly to zero at position 0 or 1. With
        // a pad of 0.2, position 0.1 scrolling left gives half speed.
        return ((horizontalNormalizedPos - range03A) * range04Dif) / range03Dif + range04A;
    }

    public void PlayMoveToHorizonalPos(float posX, float duration = -1f, float delay = 0f, AnimationCurve easeType = null, Action startCallback = null, Action completeCallback = null)
    {
        float maxMinCameraDis = _maxCameraPosX - _minCameraPosX; // A
        // posX is a camera x position; values outside the camera limits clamp to the ends.
        float normalizedTargetPos = Mathf.Clamp01((posX - _minCameraPosX) / maxMinCameraDis); // B

        // A duration of -1 means the time comes from distance and speed: moving 0.5 of the range
        // at speed 0.5 takes 1 second.
        if (duration == -1f) duration = Mathf.Abs(scrollRect.horizontalNormalizedPosition - normalizedTargetPos) / autoScrollSpeed;
        if (easeType == null) easeType = Tween.EaseOut;
        Tween.Value(scrollRect.horizontalNormalizedPosition, normalizedTargetPos, HorizontalValueUpdated, duration, delay, easeType, Tween.LoopType.None, startCallback, completeCallback);
    }

    public void PlayPanAcrossSceneSequence(Action completeCallback)
    {
        panAcrossSceneCompleteCallback = completeCallback;

        // Start from right
        scrollRect.horizontalNormalizedPosition = 1f;
        SetCameraPosition(1f);

        PlayMoveToHorizonalPos(minPosX, 2f, 0f, Tween.EaseOut, null, PanAcrossSceneComplete);
    }

    private void PanAcrossSceneComplete()
    {
        // This second leg goes to camera x 0, not to the normalized centre, and then hands control
        // to the stored callback.
        PlayMoveToHorizonalPos(0f, 1f, 0f, Tween.EaseInOut, null, panAcrossSceneCompleteCallback);
    }

    private void HorizontalValueUpdated(float value)
    {
        SetHorizontalNormalizedPosition(value);
    }

    public void SetHorizontalNormalizedPosition(float posX)
    {
        scrollRect.horizontalNormalizedPosition = posX; // Setting horizontal normalized position doesn't set the scrollrect velocity, therefore we don't need to reset velocity here
    }

    public float GetHorizontalNormalizedPosition()
    {
        return scrollRect.horizontalNormalizedPosition;
    }

    public float GetMinCameraPosX()
    {
        return _minCameraPosX;
    }

    public float GetMaxCameraPosX()
    {
        return _maxCameraPosX;
    }
}
