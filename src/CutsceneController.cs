/*
 * Configures and plays a timeline cutscene through one PlayableDirector and reports when it ends.
 * Callers dress the three character tracks with SetupHappos, fill the name bubbles and voice clips
 * with SetupHappoNameBubbles, and can mute the sound-effect track before calling PlayCutscene.
 * Each setup method walks the timeline's output bindings and acts only on tracks whose stream name
 * matches a fixed label. While currentState is Playing, Update polls the director every frame.
 * Once the director stops, it raises CutsceneFinishedEvent, hides the director's object and moves
 * to Finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class CutsceneController : MonoBehaviour
{
    public delegate void CutsceneHandlerDelegate();
    public event CutsceneHandlerDelegate CutsceneFinishedEvent;
    
    /// <summary>
    /// Only PlayCutscene moves to Playing and only CutsceneFinished moves to Finished; nothing here
    /// sets Ready, so it is simply the default value of currentState.
    /// </summary>
    public enum State
    {
        Ready,
        Playing,
        Finished
    }
    
    public PlayableDirector cutsceneDirector;
    public GameObject[] blackBars;
    public State currentState;

    /// <summary>
    /// Sets the outfits of the cutscene happos and rebinds their tracks to the active outfit. Must be called before playing.
    /// </summary>
    public void SetupHappos(HappoType happoA, HappoType happoB, HappoType happoC)
    {
        // Outputs are the track bindings of the assigned playable asset; streams with any other
        // name fall to the default case and are left untouched.
        var outputs = cutsceneDirector.playableAsset.outputs;
        foreach (PlayableBinding binding in outputs)
        {
            switch (binding.streamName)
            {
                case "Happo1":
                    // The track is expected to be bound to a GameObject whose parent carries the
                    // HappoPrefabController, which the cast and the parent lookup rely on.
                    var happoGameObject = (GameObject)cutsceneDirector.GetGenericBinding(binding.sourceObject);
                    var happoPrefabController = happoGameObject.transform.parent.GetComponent<HappoPrefabController>();
                    if (happoPrefabController != null)
                    {
                        happoPrefabController.SetOutfit(happoA);
                        // SetOutfit runs first, so activePrefabChild here is the child for the new
                        // outfit; its animator loses its own controller before the track is
                        // pointed at it.
                        var animator = happoPrefabController.activePrefabChild.GetComponent<Animator>();
                        if (animator != null)
                        {
                            animator.runtimeAnimatorController = null;
                        }
                        // Rebinding the same track source to the active child makes the timeline
                        // animate the outfit just chosen instead of the originally bound object.
                        cutsceneDirector.SetGenericBinding(binding.sourceObject, happoPrefabController.activePrefabChild.gameObject);
                    }
                    // Started by name even when no HappoPrefabController is found; the coroutine
                    // receives the parent object and checks for CutsceneHappo itself.
                    StartCoroutine("AttachPropToCutsceneHappo", happoGameObject.transform.parent.gameObject);
                    break;
                case "Happo2":
                    happoGameObject = (GameObject)cutsceneDirector.GetGenericBinding(binding.sourceObject);
                    happoPrefabController = happoGameObject.transform.parent.GetComponent<HappoPrefabController>();
                    if (happoPrefabController != null)
                    {
                        happoPrefabController.SetOutfit(happoB);
                        var animator = happoPrefabController.activePrefabChild.GetComponent<Animator>();
                        if(animator != null)
                        {
                            animator.runtimeAnimatorController = null;
                        }
                        cutsceneDirector.SetGenericBinding(binding.sourceObject, happoPrefabController.activePrefabChild.gameObject);
                    }
                    StartCoroutine("AttachPropToCutsceneHappo", happoGameObject.transform.parent.gameObject);
                    break;
                case "Happo3":
                    happoGameObject = (GameObject)cutsceneDirector.GetGenericBinding(binding.sourceObject);
                    happoPrefabController = happoGameObject.transform.parent.GetComponent<HappoPrefabController>();
                    if (happoPrefabController != null)
                    {
                        happoPrefabController.SetOutfit(happoC);
                        var animator = happoPrefabController.activePrefabChild.GetComponent<Animator>();
                        if (animator != null)
                        {
                            animator.runtimeAnimatorController = null;
                        }
                        cutsceneDirector.SetGenericBinding(binding.sourceObject, happoPrefabController.activePrefabChild.gameObject);
                    }
                    StartCoroutine("AttachPropToCutsceneHappo", happoGameObject.transform.parent.gameObject);
                    break;
                default:
                    break;
            }
        }
    }

    public void SetupHappoNameBubbles(Sprite happoSpriteA, AudioClip happoVOClipA, Sprite happoSpriteB,
        AudioClip happoVOClipB, Sprite happoSpriteC, AudioClip happoVOClipC)
    {
        var outputs = cutsceneDirector.playableAsset.outputs;
        // Read once per call: with sound off, each bubble keeps whatever clip its AudioSource
        // already had, while sprites are set either way.
        var soundOn = SettingsModule.Instance.GetSoundOn();

        foreach (var binding in outputs)
        {
            switch (binding.streamName)
            {
                case "HappoBubble1":
                    var bubbleGameObject = (GameObject)cutsceneDirector.GetGenericBinding(binding.sourceObject);
                    bubbleGameObject.GetComponent<SpriteRenderer>().sprite = happoSpriteA;
                    var audioSource = bubbleGameObject.GetComponent<AudioSource>();
                    if (audioSource != null && soundOn)
                    {
                        audioSource.clip = happoVOClipA;
                    }
                    break;
                case "HappoBubble2":
                    bubbleGameObject =
                        (GameObject) cutsceneDirector.GetGenericBinding(binding.sourceObject);
                    bubbleGameObject.GetComponent<SpriteRenderer>().sprite = happoSpriteB;
                    audioSource = bubbleGameObject.GetComponent<AudioSource>();
                    if (audioSource != null && soundOn)
                    {
                        audioSource.clip = happoVOClipB;
                    }
                    break;
                case "HappoBubble3":
                    bubbleGameObject =
                        (GameObject) cutsceneDirector.GetGenericBinding(binding.sourceObject);
                    bubbleGameObject.GetComponent<SpriteRenderer>().sprite = happoSpriteC;
                    audioSource = bubbleGameObject.GetComponent<AudioSource>();
                    if (audioSource != null && soundOn)
                    {
                        audioSource.clip = happoVOClipC;
                    }
                    break;
            }
        }
    }
    
    public void SetEnableCutsceneSFX(bool enable)
    {
        // Only the first output track named CutsceneSFX is changed; enable true unmutes it and
        // false mutes it.
        TimelineAsset timelineAsset = cutsceneDirector.playableAsset as TimelineAsset;
        foreach (var track in timelineAsset.GetOutputTracks())
        {
            if (track.name == "CutsceneSFX")
            {
                track.muted = !enable;
                break;
            }
        }
        // The graph is rebuilt so the changed mute flag is applied to the director's playable
        // graph.
        cutsceneDirector.RebuildGraph();
    }
    
    private IEnumerator AttachPropToCutsceneHappo(GameObject happoGameObject)
    {
        // Waits until the end of the current frame, after the outfit and binding changes of
        // SetupHappos, before the prop is attached.
        yield return new WaitForEndOfFrame();
        
        CutsceneHappo cutsceneHappo = happoGameObject.GetComponent<CutsceneHappo>();
        if (cutsceneHappo != null)
        {
            cutsceneHappo.AttachPropToHappo();
        }
    }
    
    public void PlayCutscene()
    {
        // The director's object is activated here because CutsceneFinished deactivates it.
        cutsceneDirector.gameObject.SetActive(true);
        cutsceneDirector.Play();
        currentState = State.Playing;
    }

    private void Update()
    {
        // Any director state other than Playing counts as finished, so a paused director also ends
        // the cutscene; switching to Finished makes this fire once per PlayCutscene.
        if (currentState == State.Playing && cutsceneDirector.state != PlayState.Playing)
        {
            CutsceneFinished();
        }
    }

    public void HideBlackBars()
    {
        foreach (var go in blackBars)
        {
            go.SetActive(false);
        }
    }

    private void CutsceneFinished()
    {
        // Subscribers run before the director's object is deactivated and the state becomes
        // Finished.
        if (CutsceneFinishedEvent != null)
        {
            CutsceneFinishedEvent();
        }
        cutsceneDirector.gameObject.SetActive(false);
        currentState = State.Finished;
    }
}
