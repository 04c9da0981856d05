/*
 * Advances an attached Animator by a random 0 to 1 seconds on each enable, so identical animations
 * start out of step.
 */
using UnityEngine;

public class RandomiseAnimationStartTime : MonoBehaviour {

    private Animator animator;

    private void Awake() {
        animator = GetComponent<Animator>();
    }

    private void OnEnable() {
        if (animator != null) {
            animator.Update(Random.value);
        }
    }
}
