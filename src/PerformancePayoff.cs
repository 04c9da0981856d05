/*
 * Pie-throwing payoff. In the Ready state, a touch release is raycast onto the SpinBoard layer,
 * and a new pie is thrown from the throw spline's second anchor toward the hit point. The task
 * then stays in Throwing until the pie reports a board hit, a face hit or a miss. Board hits take
 * a splat from the pool, face hits show the dedicated face splat, and both play the particle burst
 * and count a shot. From three hits the complete button is allowed. Past fifteen hits, the oldest
 * board splat scales out whenever more than fifteen are on the board.
 */
using System.Runtime.CompilerServices;
using Pixelplacement;
using UnityEngine;

public class PerformancePayoff : Payoff
{
    public GameObject wheelHandles;
    public DecorateWheel decorationWheel;
    public Spline throwSpline;
    public ThrowablePie piePrefab;
    public GameObject pieSplatPrefab;
    public CreamSplat[] creamSplatPool;
    public CreamSplat faceCreamSplat;
    public ParticleSystem splatPS;

    private enum TaskState
    {
        Ready,
        Throwing
    }
    /// <summary>
    /// Starts as Ready, the enum default, so the first touch throws; Throwing ignores input until
    /// the pie reports back.
    /// </summary>
    private TaskState currentState;

    private const int MaxActiveSplatCount = 15;
    /// <summary>
    /// Counts hits only, because PieMissedBoard never increments it.
    /// </summary>
    private int shotsTakenCount = 0;
    private const int ShotsRequiredForComplete = 3;

    #region Public Functions

    public override void Setup()
    {
        base.Setup();

        attractAnimator.gameObject.SetActive(true);
        attractAnimator.enabled = true;
        decorationWheel.enabled = true;

        wheelHandles.SetActive(true);
        showCompleteButton = false;

        var performanceScreen = (PerformanceScreen)parentGame;
        performanceScreen.PlayStageWheelPopupAnimation(false);
    }

    public override void Enable()
    {
        base.Enable();
        // Enables the pie-throw collider and starts the wheel spinning.
        decorationWheel.SetupForPieThrowing();

        var audioObject = AudioController.Play("music_manic");
        if (audioObject != null)
        {
            var audioSource = audioObject.GetComponent<AudioSource>();
            audioSource.spatialBlend = 0.0f;
        }
    }

    public override void Disable()
    {
        base.Disable();
        attractAnimator.gameObject.SetActive(false);
        AudioController.Stop("music_manic", 0.1f);
    }

    protected override void Update()
    {
        base.Update();
        if (currentState == TaskState.Ready)
        {
            ProcessInput();
        }
    }

    #endregion

    private void ProcessInput()
    {
        var touchEnd = MPInput.GetTouchEnded();
        if (touchEnd != Vector2.zero)
        {
            Ray ray = taskCamera.ScreenPointToRay(new Vector3(touchEnd.x, touchEnd.y, 0));
            RaycastHit hitInfo;
            // Only objects on the SpinBoard layer can be targeted.
            var layerMask = LayerMask.GetMask(new[] { "SpinBoard" });

            if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, layerMask))
            {
                // The target is the hit point moved 0.5 units along negative z.
                ThrowPie(hitInfo.point + new Vector3(0.0f, 0, -0.5f));
            }
        }
    }

    public void ThrowPie(Vector3 targetPos)
    {
        var throwPos = throwSpline.Anchors[1].transform.position;
        ThrowablePie pie = SpawnNewPie(throwPos);

        pie.ThrowPie(targetPos, 0.4f);

        currentState = TaskState.Throwing;

        AudioController.Play("pie_throw");

        if(handHelper.IsActive())
        {
            handHelper.Hide(false);
        }
    }

    private ThrowablePie SpawnNewPie(Vector3 pos)
    {
        // A new pie is created for each throw under this transform, with its three outcome events
        // wired to the handlers below.
        var pie = Instantiate(piePrefab, transform);
        pie.Init(this, throwSpline, decorationWheel.transform, pos);
        pie.PieHitBoardEvent += PieHitBoard;
        pie.PieHitFaceEvent += PieHitFace;
        pie.PieMissedEvent += PieMissedBoard;

        return pie;
    }

    public void PieHitBoard(ThrowablePie pie)
    {
        // The splat takes whatever parent the pie has at impact, and is placed at the pie's
        // position.
        SpawnPieSplat(pie.transform.parent, pie.transform.position);
        splatPS.transform.position = pie.transform.position;
        splatPS.Play();
        PieHitComplete();
    }

    public void PieHitFace(ThrowablePie pie)
    {
        faceCreamSplat.ShowSplat(null, Vector3.zero);
        splatPS.transform.position = pie.transform.position;
        splatPS.Play();
        PieHitComplete();
    }

    public void PieMissedBoard(ThrowablePie pie)
    {
        currentState = TaskState.Ready;
    }

    private void PieHitComplete()
    {
        currentState = TaskState.Ready;
        // Incremented on every board or face hit.
        shotsTakenCount += 1;
        //When we get over the number of pies we allow on the board then start scaling some out 
        if (shotsTakenCount > MaxActiveSplatCount)
        {
            CheckScaleOutSplat();
        }

        //When pie thrown three times, show the complete button
        if (shotsTakenCount >= ShotsRequiredForComplete)
        {
            showCompleteButton = true;
        }
    }

    private void SpawnPieSplat(Transform parent, Vector3 position)
    {
        CreamSplat creamSplat = GetCreamSplatFromPool();
        creamSplat.ShowSplat(parent, position);
    }

    private CreamSplat GetCreamSplatFromPool()
    {
        for (int i = 0; i < creamSplatPool.Length; i++)
        {
            CreamSplat creamSplat = creamSplatPool[i];
            // Excludes the face splat, which is shown only through faceCreamSplat.
            if (creamSplat.IsReady() && !creamSplat.isFaceSplat)
            {
                return creamSplat;
            }
        }

        // Returns null when no non-face splat in the pool is Ready.
        return null;
    }

    private void CheckScaleOutSplat()
    {
        int count = 0;
        CreamSplat oldestCreamSplat = null;
        for (int i = 0; i < creamSplatPool.Length; i++)
        {
            CreamSplat creamSplat = creamSplatPool[i];
            if(creamSplat.IsOnBoard())
            {
                count++;
                // With splats spawned at 3.2 s and 5.0 s, the 3.2 s one is kept as oldest; splats
                // not on the board are skipped.
                if(oldestCreamSplat == null || creamSplat.GetSpawnTime() < oldestCreamSplat.GetSpawnTime())
                {
                    oldestCreamSplat = creamSplat;
                }
            }
        }

        // At most one splat scales out per hit: with 16 on the board, the oldest starts scaling
        // out, leaving 15 counted on later hits.
        if (count > MaxActiveSplatCount && oldestCreamSplat != null)
        {
            oldestCreamSplat.ScaleOutSplat();
        }
    }
}
