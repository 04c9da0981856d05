/*
 * Handles touch on the pie filling. Init builds a fixed pattern of hidden cream swirls and
 * prepares the cherries. A touch that starts on a cherry's collider picks that cherry up.
 * Otherwise, unless the touch is over UI, it starts a cream spray that reveals each hidden swirl
 * it passes over. While the finger is held, the held cherry follows it at a fixed depth. On
 * release the cherry is placed if it is near this object's centre, otherwise it glides back, and
 * the spray sound stops. MakePieTask must call Init before any input is handled.
 */
using System.Collections.Generic;
using UnityEngine;

public class PieFilling : MonoBehaviour
{
    public Camera touchCamera;
    public CreamSwirl creamSwirlPrefab;
    public GameObject creamHolder;
    public PieCherry[] movableCherries;

    private MakePieTask parentTask;
    private PieCherry heldCherry;

    private AudioObject creamSprayLoopAudioObject;
    private bool isSquirtingCream;

    private List<CreamSwirl> creamSwirls = new List<CreamSwirl>();

    private int swirlRadiusCount = 7;

    public void Init(MakePieTask task)
    {
        parentTask = task;
        // Builds the swirls once. Reset later hides them again instead of rebuilding them.
        SetupPieFillingCircularLowRes();

        foreach (PieCherry movableCherry in movableCherries)
        {
            movableCherry.Init();
        }
    }

    private void SetupPieFillingCircularLowRes()
    {
        CreamSwirl centreCreamSwirl = Instantiate(creamSwirlPrefab, creamHolder.transform);
        centreCreamSwirl.Init(Vector3.zero, touchCamera, 0.52f, 0.52f);
        // One centre swirl, then rings of 6 swirls at radius 0.03, 12 at 0.068 and 24 at 0.1,
        // which makes 43 in all. Rings closer to the centre get larger scale ranges.
        creamSwirls.Add(centreCreamSwirl);

        //Outer circle
        SpawnCreamSwirlsCircular(0.03f, 60.0f, 0.4f, 0.44f);

        //Inner circle
        SpawnCreamSwirlsCircular(0.068f, 30.0f, 0.36f, 0.38f);

        //Inner circle
        SpawnCreamSwirlsCircular(0.100f, 15.0f, 0.32f, 0.34f);
    }

    /// <summary>
    /// Places the ring in the XZ plane around creamHolder's centre, starting at 0 degrees. For
    /// example, a separation of 45 degrees gives Floor(8) = 8 swirls. A separation that doesn't
    /// divide 360 leaves a wider gap before the first swirl.
    /// </summary>
    private void SpawnCreamSwirlsCircular(float radius, float angleSeparation, float scaleMin, float scaleMax)
    {
        float basex = 0f, basey = 0f;

        //Since we are always starting at 0 degrees, we can get an accurate number of iterations by dividing the total rotation (360) by the angle
        int swirlCount = (int)Mathf.Floor(360 / angleSeparation);

        for (int i = 0; i < swirlCount; ++i)
        {
            //x = BaseX + Radius*cos(iteration * SeparationAngle)
            //y = BaseY + Radius*sin(iteration * SeparationAngle)
            //where BaseX and BaseY is 0 from the centre of the pie
            float x = basex + radius * Mathf.Cos(i * angleSeparation * Mathf.PI / 180f);
            float y = basey + radius * Mathf.Sin(i * angleSeparation * Mathf.PI / 180f);

            //Spawn swirl
            CreamSwirl newCreamSwirl = Instantiate(creamSwirlPrefab, creamHolder.transform);
            // Passes (x, 0, y) so the computed 2D point lies flat on the pie.
            newCreamSwirl.Init(new Vector3(x, 0f, y), touchCamera, scaleMin, scaleMax);
            creamSwirls.Add(newCreamSwirl);
        }
    }

    private void Update()
    {
        ProcessInput();
    }

    private void ProcessInput()
    {
        // Began, ended and held are checked in that else-if order, so a frame handles only one of
        // the three phases.
        if (MPInput.GetTouchBegan())
        {
            Vector3 touch = MPInput.GetTouchLocation();
            Ray ray = touchCamera.ScreenPointToRay(touch);
            RaycastHit hit;

            bool touchingCherry = false;
            for (int i = 0; i < movableCherries.Length; ++i)
            {
                PieCherry movableCherry = movableCherries[i];
                // Collider.Raycast tests only that cherry's collider. Cherries are tried in array
                // order and the first hit wins.
                if (movableCherry.activeCollider.Raycast(ray, out hit, Mathf.Infinity))
                {
                    heldCherry = movableCherry;

                    AudioController.Play("performance_cherry_select");

                    touchingCherry = true;

                    break;
                }
            }

            if (touchingCherry == false)
            {
                // Spraying starts only off cherries and off UI. The isSquirtingCream flag it sets
                // decides whether later drag frames reveal swirls.
                if (MPUtilities.IsPointerOverUIObject() == false)
                {
                    // Checked on touch-down too, so a single tap reveals the swirl under it.
                    CheckTouchingCreamSwirl(touch);

                    AudioController.Play("performance_cream_spray_start");
                    creamSprayLoopAudioObject = AudioController.Play("performance_cream_spray_loop");

                    isSquirtingCream = true;
                }
            }

            // Any touch-down hides the hand helper hint, whatever it hit.
            if (parentTask.handHelper.IsActive())
            {
                parentTask.handHelper.Hide(false);
            }
        }
        else if (MPInput.GetTouchEnded() != Vector2.zero)
        {
            if (heldCherry != null)
            {
                // Distance is measured to this object's position. The 0.01 threshold on the
                // squared length is 0.1 units: a cherry 0.05 away (0.0025) is placed, one 0.2 away
                // (0.04) glides back.
                Vector3 diff = transform.position - heldCherry.transform.position;
                float sqrDist = diff.sqrMagnitude;

                if (sqrDist > 0.01f)
                {
                    heldCherry.MoveBackToEdge();

                    AudioController.Play("performance_cherry_drop");
                }
                else
                {
                    AudioController.Play("performance_cherry_place");
                }

                heldCherry = null;
            }

            // Runs on every release, even when a cherry was held and no spray had started.
            StopCreamSprayLoopSFX();
            isSquirtingCream = false;
        }
        else if (MPInput.GetTouched())
        {
            Vector3 touch = MPInput.GetTouchLocation();

            if (heldCherry != null)
            {
                // The z value makes ScreenToWorldPoint put the cherry 0.54 units in front of the
                // touch camera.
                touch.z = PieCherry.HoldingCherryRaycastDistance;

                Vector3 pieCherryTargetPos = touchCamera.ScreenToWorldPoint(touch);
                heldCherry.SetTargetPosition(pieCherryTargetPos);
            }
            else if (isSquirtingCream)
            {
                CheckTouchingCreamSwirl(touch);
            }
        }
    }

    private void CheckTouchingCreamSwirl(Vector2 touchPos)
    {
        foreach (CreamSwirl creamSwirl in creamSwirls)
        {
            // Only hidden swirls are tested, so each swirl scales up once until Reset.
            if (creamSwirl.IsVisible() == false)
            {
                if (MPInput.TouchingGameObject(touchPos, touchCamera, creamSwirl.gameObject, true))
                {
                    creamSwirl.PlayScaleUp();
                }
            }
        }
    }

    /// <summary>
    /// show toggles the GameObject. enable toggles the component, and a disabled cherry skips its
    /// Update easing.
    /// </summary>
    public void ShowAndEnableCherries(bool show, bool enable)
    {
        foreach (PieCherry movableCherry in movableCherries)
        {
            movableCherry.gameObject.SetActive(show);
            movableCherry.enabled = enable;
        }
    }

    public void StopCreamSprayLoopSFX()
    {
        if (creamSprayLoopAudioObject != null)
        {
            creamSprayLoopAudioObject.Stop(0.25f);
            // Cleared after stopping so repeated calls do nothing.
            creamSprayLoopAudioObject = null;
        }
    }

    public void Reset()
    {
        foreach (CreamSwirl creamSwirl in creamSwirls)
        {
            creamSwirl.Reset();
        }

        foreach (PieCherry movableCherry in movableCherries)
        {
            movableCherry.Reset();
        }
    }

    /// <summary>
    /// On pause the loop stops at once without a fade. Resuming does not restart it.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true)
        {
            if (creamSprayLoopAudioObject != null)
            {
                creamSprayLoopAudioObject.Stop();
                creamSprayLoopAudioObject = null;
            }
        }
    }
}
