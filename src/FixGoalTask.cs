/*
 * Runs the goal-repair task. Enable stops the main music, schedules the task music, turns the
 * grass and sky, shows the picker, stencils and loose parts, resets the stencils and spawns one
 * part per prefab on the floor. Each correct placement goes through GoalPartPlacedCorrectly. It
 * parents the part to the finished goal, marks the stencil done, shows brackets between
 * neighbouring completed stencils and reveals the next stencil toward the middle. It then either
 * finishes the game or throws a replacement part of the same type onto the freed floor spot.
 * Complete swaps the working holders for the finished goal.
 */
using Pixelplacement;
using Pixelplacement.TweenSystem;
using UnityEngine;

public class FixGoalTask : Task
{
    public GameObject completedGoalHolder;
    public GameObject stencilsHolder;
    public GameObject goalPartsHolder;
    public GoalPartPicker goalPartPicker;
    public GoalPartStencil[] goalPartStencils;
    public GameObject[] goalPostBrackets;
    public GoalPart[] goalPartPrefabs;

    public Transform[] goalPartFloorHolders;
    public Spline goalPartThrowSpline;

    /*===============================================================
    TASK FUNCTIONS
    ===============================================================*/
    public override void Enable()
    {
        base.Enable();

        parentGame.EnableHappos(false);
        parentGame.StopMainSceneMusic();
        // Invoke finds the method by its string name, so renaming PlayTaskMusic breaks this call
        // without a compile error.
        Invoke("PlayTaskMusic", 0.5f);

        // The cast throws InvalidCastException if this task's parentGame is any other screen type.
        FootballScreen football = (FootballScreen)parentGame;
        football.SetGrassRotation(270);
        football.SetSkyboxRotation(90);

        goalPartPicker.gameObject.SetActive(true);
        stencilsHolder.SetActive(true);
        goalPartsHolder.SetActive(true);
        attractAnimator.gameObject.SetActive(false);

        SetupStartingStencils();
        SpawnGoalPostParts();
    }

    public override void Disable()
    {
        base.Disable();

        parentGame.EnableHappos(true);
        goalPartPicker.gameObject.SetActive(false);
        stencilsHolder.SetActive(false);
        goalPartsHolder.SetActive(false);
    }

    private void PlayTaskMusic()
    {
        AudioObject audioObject = AudioController.Play("music_menu_02");

        if (audioObject != null)
        {
            AudioSource audioSource = audioObject.GetComponent<AudioSource>();
            // A spatialBlend of 0 plays the clip as 2D, so its volume doesn't depend on where the
            // listener is.
            audioSource.spatialBlend = 0;
        }
    }

    private void StopTaskMusic()
    {
        if (AudioController.IsPlaying("music_menu_02"))
        {
            AudioController.Stop("music_menu_02", 0.2f);
        }
    }

    /*===============================================================
    GOAL PART LOGIC
    ===============================================================*/
    private void SpawnGoalPostParts()
    {
        // Shuffling before the loop puts each prefab under a random holder. There must be at least
        // as many holders as prefabs, or indexing by i runs past the end.
        MPUtilities.Shuffle(goalPartFloorHolders);

        for (int i = 0; i < goalPartPrefabs.Length; i++)
        {
            GameObject go = Instantiate(goalPartPrefabs[i].gameObject, goalPartFloorHolders[i].transform);
            GoalPart gp = go.GetComponent<GoalPart>();
            go.transform.localPosition = gp.onFloorLocalPos;
            go.transform.localEulerAngles = gp.onFloorLocalRot;
            // Called after the local pose is set, so it receives the resulting world position and
            // rotation.
            gp.UpdateOnFloorVariables(gp.transform.position, gp.transform.rotation);
        }
    }

    private void SetupStartingStencils()
    {
        for (int i = 0; i < goalPartStencils.Length; i++)
        {
            GoalPartStencil stencil = goalPartStencils[i];
            stencil.SetCompleted(false);

            // Only the two end stencils start visible. With 5 stencils, indices 0 and 4 fade in
            // and 1 to 3 fade out.
            if (i == 0 || i == goalPartStencils.Length - 1)
            {
                stencil.FadeIn(true);
            }
            else
            {
                stencil.FadeOut(true);
            }
        }
    }

    public void GoalPartPlacedCorrectly(GoalPart part, GoalPartStencil stencil)
    {
        // Move the grabbed goal part back to holder
        part.transform.parent = completedGoalHolder.transform;

        // Mark stencil as completed
        stencil.SetCompleted(true);

        // Runs after SetCompleted so the stencil just filled counts when pairing neighbours.
        UpdateFastenings();
        
        AudioObject audioObject = AudioController.Play("football_place_piece");

        if (audioObject != null)
        {
            AudioSource audioSource = audioObject.GetComponent<AudioSource>();
            audioSource.spatialBlend = 0;
        }

        // Get the stencil index
        int correctStencilIndex = 0;
        // If the stencil isn't in the array, the index stays 0 and stencil 0 is treated as the one
        // filled.
        for (int i = 0; i < goalPartStencils.Length; i++)
        {
            GoalPartStencil stencilTemp = goalPartStencils[i];
            if (stencilTemp == stencil)
            {
                correctStencilIndex = i;
                stencilTemp.FadeOut(false);
                break;
            }
        }

        // Get the next stencil index
        int nextStencilIndex = (correctStencilIndex < goalPartStencils.Length * 0.5f) ? correctStencilIndex + 1 : correctStencilIndex - 1;
        GoalPartStencil nextStencil = goalPartStencils[nextStencilIndex];

        // The next stencil may already be done or shown, for example once both sides meet in the
        // middle. This check skips it then.
        if (!nextStencil.IsCompleted() && !nextStencil.IsVisible())
        {
            // Show the next stencil
            nextStencil.FadeIn(false);
        }

        // Check game completion
        if (IsGameComplete())
        {
            AutoCompleteGame(3);
            goalPartPicker.gameObject.SetActive(false);
            taskHappoPrefabController.GetAnimator().SetTrigger("cheer");
            StopTaskMusic();
            parentGame.PlayMainSceneMusic();

            AudioObject stingAudioObject = AudioController.Play("music_building_sting");

            if (stingAudioObject != null)
            {
                AudioSource audioSource = stingAudioObject.GetComponent<AudioSource>();
                audioSource.spatialBlend = 0;
            }
        }
        else
        {
            // The placed part was moved off its floor holder at the top of this method, which
            // leaves that holder empty for the replacement.
            ReplaceFloorGoalPart(part.type);
            HideHandHelper(false);
            taskHappoPrefabController.GetAnimator().SetTrigger("thumbs_up");
        }
    }

    private void UpdateFastenings()
    {
        // Bracket i-1 joins stencils i-1 and i, so goalPostBrackets needs at least one fewer entry
        // than goalPartStencils.
        for (int i = 1; i < goalPartStencils.Length; i++)
        {
            // Active brackets are skipped, so repeated calls don't replay the connecting sound for
            // a bracket already shown.
            if (goalPostBrackets[i-1].activeInHierarchy == false && goalPartStencils[i-1].IsCompleted() && goalPartStencils[i].IsCompleted())
            {
                goalPostBrackets[i - 1].SetActive(true);
                AudioController.Play("football_place_connecting_piece");
            }
        }
    }

    private void ReplaceFloorGoalPart(GoalPart.GoalPartType type)
    {
        // Get the prefab from the type
        GoalPart goalPartPrefab = goalPartPrefabs[0];
        for (int i = 0; i < goalPartPrefabs.Length; i++)
        {
            if (goalPartPrefabs[i].type == type)
            {
                goalPartPrefab = goalPartPrefabs[i];
                break;
            }
        }

        // Get an empty floor holder to place it under
        Transform emptyFloorHolder = goalPartFloorHolders[0];
        for (int i = 0; i < goalPartFloorHolders.Length; i++)
        {
            // A holder with no children is the one whose part was just reparented to
            // completedGoalHolder.
            if (goalPartFloorHolders[i].transform.childCount == 0)
            {
                emptyFloorHolder = goalPartFloorHolders[i];
                break;
            }
        }

        // Spawn the prefab under the floor holder
        GameObject go = Instantiate(goalPartPrefab.gameObject, emptyFloorHolder);
        GoalPart gp = go.GetComponent<GoalPart>();
        gp.transform.localPosition = goalPartThrowSpline.Anchors[0].transform.position;
        gp.transform.localEulerAngles = gp.onFloorLocalRot;
        // The part is not at its floor pose yet, so its landing world pose is built from the
        // holder's transform and the prefab's floor offsets.
        gp.UpdateOnFloorVariables(emptyFloorHolder.TransformPoint(gp.onFloorLocalPos), emptyFloorHolder.transform.rotation * Quaternion.Euler(gp.onFloorLocalRot));

        float stencilZ = completedGoalHolder.transform.position.z;
        float distance = 4.5f;
        Vector3 splineStartPos = goalPartThrowSpline.Anchors[1].transform.position;
        // The throw starts 4.5 units past the goal line on the holder's side. With stencilZ 0, a
        // holder at z 3 gives a start z of 4.5, and one at z -2 gives -4.5.
        splineStartPos.z = stencilZ + ((emptyFloorHolder.transform.position.z > stencilZ) ? distance : -distance);
        goalPartThrowSpline.Anchors[0].transform.position = splineStartPos;
        goalPartThrowSpline.Anchors[1].transform.position = emptyFloorHolder.TransformPoint(gp.onFloorLocalPos);

        // Moves the new part along the whole spline from the start to the landing point in 0.5 s
        // with linear easing.
        Tween.Spline(goalPartThrowSpline, go.transform, 0, 1, false, 0.5f, 0, Tween.EaseLinear);
    }

    /*===============================================================
    GOAL POST CHECKS
    ===============================================================*/
    private bool IsGameComplete()
    {
        // Returns true only when every stencil is completed, which is also the case for an empty
        // array.
        foreach (GoalPartStencil goalPartStencil in goalPartStencils)
        {
            if (!goalPartStencil.IsCompleted())
            {
                return false;
            }
        }
        return true;
    }

    public override void Complete()
    {
        base.Complete();
        goalPartPicker.gameObject.SetActive(false);
        stencilsHolder.SetActive(false);
        goalPartsHolder.SetActive(false);
        completedGoalHolder.SetActive(true);
    }
}
