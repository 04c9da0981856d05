using UnityEngine;

/// <summary>
/// The crate that drops in and opens for the party payoff; its animator plays each part.
/// </summary>
public class CrateDrop : MonoBehaviour
{
    public Animator animator;

    public void PlayDropAnimation()
    {
        animator.SetTrigger("Drop");
    }

    public void PlayOpenAnimation()
    {
        animator.SetTrigger("Open");
    }
}
