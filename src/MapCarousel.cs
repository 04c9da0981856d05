/*
 * Scrolls a row of entries by moving parentCamera along entryDirection and settles it on one of
 * snapPositions. While a touch is held, the camera follows the finger. On release, the average of
 * the last five per-frame finger deltas projects a fling, and the nearest snap position becomes
 * the target of a PID controller that accelerates the camera toward it. Each Update runs
 * UpdateVelocity, then UpdateIndex to raise CarouselIndexChangedEvent when the nearest snap
 * changes, then PostUpdate to hide entries outside the frustum.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapCarousel : MonoBehaviour 
{
    public Camera parentCamera;
    public RectTransform touchArea;
    public float[] snapPositions;
    public GameObject[] entries;
    public int selectedIndex;

    /// <summary>
    /// Gains are copied from the three public fields every frame, so changing them at runtime takes
    /// effect on the next Update.
    /// </summary>
    public MPPIDController pidController = new MPPIDController();
    public float proportionalGain = 20f;
    public float integralGain = 0.04f;
    public float derivativeGain = 6f;
    public float projectionDistance = 10f;
    public bool disableOffscreenEntries = true;

    public float maxVelocity = 1500f;
    public float swipeVelocityMultiplier = 3f;
    public float clampDistance = Mathf.Infinity;
    public float entrySeparationDistance = 8.0f;
    
    /// <summary>
    /// The newest delta sits at index 0 and older ones shift toward the end, so the array holds the
    /// last five frames.
    /// </summary>
    protected float[] dragHistory = new float[5];
    protected Vector3 touchDragStart = Vector3.zero;
    protected Vector3 touchDragLast = Vector3.zero;
    protected Vector3 anchorDragStart = Vector3.zero;
    protected Vector2 entryDirection = Vector2.right;

    protected float distance;
    protected float velocity;
    protected int lastIndex;
    protected float touchScalar;
    protected bool inputEnabled = true;

    public float Distance
    {
        get { return distance; }
    }
    
    public delegate void CarouselHandlerDelegate(int index);
    public event CarouselHandlerDelegate CarouselIndexChangedEvent;
    
    protected virtual void Start()
    {
        if (parentCamera == null)
        {
            parentCamera = Camera.main;
        }

        float startX = parentCamera.ScreenToWorldPoint(new Vector3(0f, Screen.height * 0.5f, projectionDistance)).x;
        float endX = parentCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height * 0.5f, projectionDistance)).x;
        // This is world units per screen pixel at projectionDistance; for example, if the screen
        // is 1000 pixels wide and spans 20 world units there, touchScalar is 0.02.
        touchScalar = (endX - startX) / Screen.width;
    }

    protected virtual void OnEnable()
    {
        if (parentCamera == null)
        {
            parentCamera = Camera.main;
        }
        // OnEnable runs before Start, so the carousel snaps to the selected position before
        // touchScalar is first computed.
        ResetCarousel();
    }

    protected virtual void Update()
    {
        selectedIndex = Mathf.Clamp(selectedIndex, 0, snapPositions.Length - 1);

        UpdateVelocity();
        UpdateIndex();
        PostUpdate();
    }

    protected void UpdateVelocity()
    {
        Vector3 touchVector = new Vector3(MPInput.GetTouchLocation().x * touchScalar, 0f, 0f);
        float touchDistance = Vector2.Dot(touchVector, entryDirection);
        
        distance = Vector2.Dot(parentCamera.transform.localPosition, entryDirection);
        if (MPInput.GetTouchBegan() && !MPUtilities.IsPointerOverUIObject() && inputEnabled)
        {
            // record where our drag began
            ClearDragHistory();
            touchDragStart = touchVector;
            touchDragLast = touchVector;
            anchorDragStart = parentCamera.transform.localPosition;
            // A touch that starts outside touchArea leaves touchDragStart at zero, which the
            // release and drag branches treat as no drag in progress.
            if (touchArea != null && !RectTransformUtility.RectangleContainsScreenPoint(touchArea, MPInput.GetTouchLocation(), parentCamera))
            {
                touchDragStart = Vector3.zero;
            }
        }
        else if (MPInput.GetTouchEnded() != Vector2.zero && touchDragStart != Vector3.zero && inputEnabled)
        {
            // released after touching, get the average delta finger movement
            float dragAverage = 0f;
            // This is the average of the last five per-frame deltas, in world units per frame.
            foreach (float val in dragHistory) {
                dragAverage += val;
            }
            dragAverage /= dragHistory.Length;
            
            // find the snap position closest to distance - average*Multiplier
            float projectedDistance = distance - (dragAverage * swipeVelocityMultiplier);
            // Subtracting the scaled average projects the fling the way the camera moves, opposite
            // the finger; with average 0.5 and multiplier 3, a distance of 10 projects to 8.5.
            float projectedSnapPosition = snapPositions[0];
            for (int i = 1; i < snapPositions.Length; i++) {
                // The scan stops at the first snap position that is no closer, so it relies on
                // snapPositions rising in order.
                if (Mathf.Abs(snapPositions[i] - projectedDistance) <
                    Mathf.Abs(projectedSnapPosition - projectedDistance)) 
                {
                    projectedSnapPosition = snapPositions[i];
                }
                else {break;}
            }
            pidController.target = projectedSnapPosition;
            foreach (GameObject entry in entries) {
                EnableButton(entry.transform, true);
            }
            touchDragStart = Vector3.zero;
        }

        // set up the pid controller to our set values
        pidController.pGain = proportionalGain;
        pidController.iGain = integralGain;
        pidController.dGain = derivativeGain;

        if (MPInput.GetTouched() && touchDragStart != Vector3.zero && inputEnabled)
        {
            // touching; move the carousel by the difference from drag start
            float anchorDistance = Vector2.Dot(anchorDragStart, entryDirection);
            float startDistance = Vector2.Dot(touchDragStart, entryDirection);
            // The camera moves opposite the finger: with anchor 8, drag start 2 and current touch
            // 3, the new distance is 7.
            float newDistance = anchorDistance - (touchDistance - startDistance);
            // Limits the camera to between -clampDistance and clampDistance past the last snap
            // position; the default Infinity leaves it unbounded.
            newDistance = Mathf.Clamp(newDistance, -clampDistance, (snapPositions[snapPositions.Length - 1]) + clampDistance);
            parentCamera.transform.localPosition += (Vector3)entryDirection * (newDistance - distance);
            Vector3 dragVector = touchVector - touchDragStart;
            // Buttons switch off only once the finger has moved more than 5% of projectionDistance
            // from the start, 0.5 world units at the default 10, so small jitter still allows a
            // tap.
            if (dragVector.sqrMagnitude > (projectionDistance * 0.05) * (projectionDistance * 0.05))
            {
                foreach (GameObject entry in entries) {
                        EnableButton(entry.transform, false);
                }
            }
        }
        else
        {
            // An outside change of selectedIndex retargets the PID to that snap position.
            if (selectedIndex != lastIndex)
            {
                pidController.target = snapPositions[selectedIndex];
            }

            pidController.input = distance;
            pidController.Tick();
            float pidValue = pidController.output;
            // Position advances with the previous frame's velocity before the PID output is added,
            // and velocity is then capped at maxVelocity in either direction.
            parentCamera.transform.localPosition += (Vector3)entryDirection * (velocity * Time.deltaTime);
            velocity += pidValue * Time.deltaTime;
            velocity = Mathf.Clamp(velocity, -maxVelocity, maxVelocity);
        }
        // save the delta drag for average calculation
        float lastDistance = Vector2.Dot(touchDragLast, entryDirection);
        // A delta is recorded every frame; because ClearDragHistory runs and touchDragLast is
        // reset at touch start, the first delta of a drag is zero.
        float deltaDrag = touchDistance - lastDistance;
        for (int i = dragHistory.Length - 1; i > 0; i--) {
            dragHistory[i] = dragHistory[i-1];
        }
        dragHistory[0] = deltaDrag;
        touchDragLast = touchVector;
    }

    protected void UpdateIndex() 
    {
        distance = Vector2.Dot(parentCamera.transform.localPosition, entryDirection);
        int newIndex = GetClosestSnapIndex(distance, snapPositions);
        newIndex = Mathf.Clamp(newIndex, 0, snapPositions.Length - 1);
        // The event fires each time the camera's nearest snap position changes, so a long scroll
        // reports every position it passes, and selectedIndex follows the camera.
        if (newIndex != lastIndex) {
            this.selectedIndex = newIndex;
            lastIndex = selectedIndex;
            if (CarouselIndexChangedEvent != null) 
            {
                CarouselIndexChangedEvent(selectedIndex);
            }
        }
    }

    protected int GetClosestSnapIndex(float position, float[] positions) 
    {
        // Ties keep the earlier index because only a strictly smaller difference replaces the
        // current one; for positions 0, 8, 16 and a position of 4, index 0 is returned.
        int currentSnapDirectionIndex = 0;
        float currentSnapDirectionValue = positions[currentSnapDirectionIndex];
        float currentDiff = Mathf.Abs(position - currentSnapDirectionValue);
        for (int i = 0; i < positions.Length; i++) {
            float newDiff = Mathf.Abs(position - positions[i]);
            if (newDiff < currentDiff) {
                currentDiff = newDiff;
                currentSnapDirectionValue = positions[i];
                currentSnapDirectionIndex = i;
            }
        }
        
        return currentSnapDirectionIndex;
    }

    protected void PostUpdate() 
    {
        distance = Vector2.Dot(parentCamera.transform.localPosition, entryDirection);
        Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(parentCamera);
        for (int i = 0; i < entries.Length; i++) 
        {
            GameObject entry = entries[i];
            if (entry == null) 
            {
                continue;
            }
            if (disableOffscreenEntries)
            {
                // Each entry is tested as a cube of side entrySeparationDistance centred on it, so
                // an entry partly inside the view stays active.
                bool isOffscreen = !GeometryUtility.TestPlanesAABB(frustumPlanes, 
                    new Bounds( entry.transform.position, Vector3.one * entrySeparationDistance));
                if (isOffscreen)
                {
                    entry.SetActive(false);
                }
                else 
                {
                    entry.SetActive(true);
                }
            }
        }
    }

    protected virtual void UpdateEntry(GameObject entry, float ratio, float side, float entryValue) {
    }

    [ContextMenu("Reset Carousel")]
    public virtual void ResetCarousel()
    {
        // lastIndex is synced first so the next UpdateVelocity does not treat the reset as an
        // outside index change.
        lastIndex = selectedIndex;
        velocity = 0f;
        ClearDragHistory();
        Vector3 newPosition = parentCamera.transform.localPosition;
        newPosition.x = snapPositions[selectedIndex];
        parentCamera.transform.localPosition = newPosition;
        pidController.target = snapPositions[selectedIndex];
        pidController.Reset();
        SetInputEnabled(true);
    }

    public void ClearDragHistory() {
        for (int i = 0; i < dragHistory.Length; i++) {
            dragHistory[i] = 0f;
        }
    }

    public void ClearVelocity() {
        velocity = 0;
    }
    
    /// <summary>
    /// Disables both the LevelButton script and the collider, which makes LevelButton drop any
    /// pending press; with recursive set, every descendant is handled too.
    /// </summary>
    protected void EnableButton(Transform target, bool enabled, bool recursive = false) 
    {
        LevelButton button = target.GetComponent<LevelButton>();
        if (button != null) 
        {
            button.enabled = enabled;
        }
        Collider collider = target.GetComponent<Collider>();
        if (collider != null) 
        {
            collider.enabled = enabled;
        }
        if (recursive) 
        {
            foreach (Transform child in target) {
                EnableButton(child, enabled, recursive);
            }
        }
    }

    /// <summary>
    /// Unlike EnableButton, this touches only the LevelButton script on each entry and leaves
    /// colliders as they are.
    /// </summary>
    public void EnableEntryButtons(bool enabled) 
    {
        foreach (GameObject entry in entries) 
        {
            LevelButton button = entry.GetComponent<LevelButton>();
            if (button != null) 
            {
                button.enabled = enabled;
            }
        }
    }
    
    public void IncrementIndex()
    {
        selectedIndex++;
        Mathf.Clamp(selectedIndex, 0, entries.Length - 1);
    }
    
    public void DecrementIndex()
    {
        selectedIndex--;
        Mathf.Clamp(selectedIndex, 0, entries.Length - 1);
    }

    public void SetInputEnabled(bool enabled)
    {
        inputEnabled = enabled;
    }
}
