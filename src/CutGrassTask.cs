/*
 * Runs a mowing task. Enabling it turns off the parent game's Happos, puts the lawn mower at its
 * start pose and turns on the mower and the grass painting; disabling reverses each step and
 * resets the mower. Every Update drives the task character's walk animation from the mower's speed
 * ratio, and the first movement hides the hand helper and allows the complete button.
 */
using UnityEngine;
using UnityEngine.Timeline;

public class CutGrassTask : Task {

    public FixGoalTask fixGoalTask;
    public FootballPayoff footballPayoff;
    public PaintGrass grassPainter;
    public LawnMower lawnMower;
    public Vector3 lawnMowerStartPos;
    public Vector3 lawnMowerStartRot;
    private Animator happoAnimator;

    public override void Enable() {
        base.Enable();

        parentGame.EnableHappos(false);

        lawnMower.transform.localPosition = lawnMowerStartPos;
        lawnMower.transform.localEulerAngles = lawnMowerStartRot;

        lawnMower.enabled = true;

        happoAnimator = taskHappoPrefabController.GetAnimator();

        grassPainter.enabled = true;
        AudioController.Play("football_lawnmower_start");

        // The goal task's attract animation and the football payoff are hidden while mowing.
        fixGoalTask.attractAnimator.gameObject.SetActive(false);
        footballPayoff.gameObject.SetActive(false);
    }

    public override void Disable() {
        base.Disable();

        parentGame.EnableHappos(true);

        lawnMower.enabled = false;
        lawnMower.Reset();

        grassPainter.enabled = false;
        AudioController.Stop("football_lawnmower_start", 0.25f);

        // The attract animation comes back only if the goal task is still incomplete.
        if (!fixGoalTask.completed) {
            fixGoalTask.attractAnimator.gameObject.SetActive(true);
        }
        footballPayoff.gameObject.SetActive(true);
    }

    protected override void Update() {
        base.Update();

        UpdateHappoWalkSpeed();
    }

    private void UpdateHappoWalkSpeed() {
        // The animator is only fetched in Enable, so Update does nothing before the first Enable.
        if (happoAnimator == null) {
            return;
        }

        float speedRatio = lawnMower.GetCurrentSpeedRatio();
        happoAnimator.SetFloat("walk_speed", speedRatio);

        if (speedRatio > 0.0f) {
            HideHandHelper(false);
            showCompleteButton = true;
        }
    }

    public override void Complete() {
        base.Complete();

        var audioObject = AudioController.Play("music_big_sting");
        if (audioObject != null) {
            var audioSource = audioObject.GetComponent<AudioSource>();
            // spatialBlend 0 plays the sting as 2D sound, at the same volume wherever the listener
            // is.
            audioSource.spatialBlend = 0;
        }
    }
}
