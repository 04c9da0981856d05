/*
 * Drives a hand hint. Show activates the hand animator's object with its first child at zero scale
 * and starts the optional task animation and particle effects. Hide stops them and fires the
 * animator's scale_out trigger. Press and the grab pair drive animator parameters.
 */
using UnityEngine;

public class HappoHandHelper : MonoBehaviour
{
    public Animator handAnimator;
    public ParticleSystem appearPS;
    public bool playSmokePS = true;
    public ParticleSystem sonarPS;
    public Animation taskAnimation;

    bool visible;

    public void Show(bool instant = false)
    {
        handAnimator.transform.GetChild(0).localScale = Vector3.zero;
        handAnimator.gameObject.SetActive(true);
        if (taskAnimation != null)
            taskAnimation.Play();
        if (appearPS != null && playSmokePS)
            appearPS.Play();
        if (sonarPS != null)
            sonarPS.Play();
        visible = true;
    }

    public void Hide(bool instant = false)
    {
        if(taskAnimation != null)
            taskAnimation.Stop();
        // The smoke replays on a normal hide but not when instant is true.
        if (appearPS != null && !instant && playSmokePS)
            appearPS.Play();
        if (sonarPS != null)
        {
            sonarPS.Stop();
            sonarPS.Clear();
        }
        // Hide does not deactivate the hand itself; it only fires scale_out while the hand is
        // active in the hierarchy.
        if (handAnimator != null && handAnimator.gameObject.activeInHierarchy)
            handAnimator.SetTrigger("scale_out");
        visible = false;
    }

    public bool IsActive()
    {
        return visible;
    }
    
    public void Press()
    {
        handAnimator.SetTrigger("press");
        if (sonarPS != null)
            sonarPS.Play();
    }
    
    public void GrabStart()
    {
        handAnimator.SetBool("grab", true);
        if (sonarPS != null)
            sonarPS.Play();
    }
    
    public void GrabEnd()
    {
        handAnimator.SetBool("grab", false);
    }

    /// <summary>
    /// These parameterless overloads let Show and Hide be run from the component's context menu in
    /// the editor.
    /// </summary>
    [ContextMenu("Show")]
    void Show()
    {
        Show(false);
    }
    
    [ContextMenu("Hide")]
    void Hide()
    {
        Hide(false);
    }
}
