/*
 * Runs the sail repair minigame as a series of hotspot puzzles shown one at a time. Enable resets
 * the camera and puzzles and tweens the camera to the first patch. Each camera tween's completion
 * callback activates the puzzle at currentPuzzleIndex, and each puzzle reports back through
 * PuzzleComplete, which either moves to the next patch or runs the closing camera sequence.
 * Reaching hotspotPuzzles.Length marks the task finished.
 */
using Pixelplacement;
using UnityEngine;
using UnityEngine.UI;

public class SailRepairTask : Task
{
    public Transform skybox;
    public GameObject sailRepairUIRoot;
    public HotspotPuzzle[] hotspotPuzzles;
    public float cameraPanUpDistanceY = 2.3f;
    public Camera handHelperCamera;  // For some reason the handHelper UI wont show if it is parent to the UI layer related to sail repair. Only seems to work when on the default Canvas UI

    int currentPuzzleIndex;
    Vector3 defaultCameraPos;

    const float CameraPatchTweenDuration = 1f;
    const float CameraZoomOutTweenDuration= 1f;
    const float CameraPanUpTweenDuration = 1f;

    protected override void Awake()
    {
        base.Awake();

        // Captured once in Awake so every Enable and the final zoom-out return to the same
        // starting position.
        defaultCameraPos = taskCamera.transform.localPosition;

        for(int i = 0; i < hotspotPuzzles.Length; i++)
        {
            // Puzzles get 1-based numbers while the array and currentPuzzleIndex stay 0-based.
            hotspotPuzzles[i].Init(this, i + 1);
        }
    }

    public override void Enable()
    {
        base.Enable();
        showCompleteButton = false;
        sailRepairUIRoot.SetActive(true);
        skybox.localEulerAngles = new Vector3(0f, -90f, 0f);
        taskCamera.transform.localPosition = defaultCameraPos;
        currentPuzzleIndex = 0;
        foreach(HotspotPuzzle puzzle in hotspotPuzzles)
        {
            puzzle.HidePatch();
        }

        // The first patch move waits CameraPatchTweenDuration before starting, then tweens for the
        // same duration.
        PlayMoveCameraToPatchPosition(currentPuzzleIndex, CameraPatchTweenDuration);
        ShipScreen parentGame = (ShipScreen)this.parentGame;
        parentGame.LerpAmbientSceneAudioToTargetVolume(0.25f);
        parentGame.SetAmbientBoatSFXVolume(0.5f);
        this.parentGame.StopMainSceneMusic();
        // Delayed half a second with Invoke; Disable checks IsInvoking and cancels it if the task
        // is left before then.
        Invoke("PlayTaskMusic", 0.5f);
    }

    public override void Disable()
    {
        base.Disable();
        sailRepairUIRoot.SetActive(false);
        handHelperCamera.gameObject.SetActive(false);
        DisableAllPuzzles();
        skybox.localEulerAngles = Vector3.zero;
        ShipScreen parentGame = (ShipScreen)this.parentGame;
        parentGame.LerpAmbientSceneAudioToTargetVolume(0.5f);
        parentGame.SetAmbientBoatSFXVolume(1f);

        // Left before the last patch is stitched: the pending or playing task music gives way to
        // the main music again, as on completion.
        if (currentPuzzleIndex < hotspotPuzzles.Length && (IsInvoking("PlayTaskMusic") || AudioController.IsPlaying("music_menu_02")))
        {
            CancelInvoke("PlayTaskMusic");
            StopTaskMusic();
            this.parentGame.PlayMainSceneMusic();
        }
    }

    void PlayTaskMusic()
    {
        AudioObject musicObject = AudioController.Play("music_menu_02");
        if(musicObject != null)
        {
            AudioSource source = musicObject.GetComponent<AudioSource>();
            source.spatialBlend = 0f;
        }
    }

    void StopTaskMusic()
    {
        if(AudioController.IsPlaying("music_menu_02"))
        {
            AudioController.Stop("music_menu_02", 0.2f);
        }
    }

    void PlayMoveCameraToPatchPosition(int index, float delay = 0f)
    {
        if(index >= hotspotPuzzles.Length)
        {
            return;
        }

        Vector3 cameraPos = hotspotPuzzles[index].cameraPos;
        Tween.LocalPosition(taskCamera.transform, cameraPos, CameraPatchTweenDuration, delay, Tween.EaseInOut, Tween.LoopType.None, null, CameraPatchMovementComplete);
    }

    void CameraPatchMovementComplete()
    {
        EnablePuzzle(currentPuzzleIndex);
        // The hand helper and its camera appear only after the move to the first patch, not for
        // later patches.
        if(currentPuzzleIndex == 0 && handHelper != null)
        {
            handHelperCamera.gameObject.SetActive(true);
            handHelper.Show(false);
        }
    }

    void EnablePuzzle(int index)
    {
        for(int i = 0; i < hotspotPuzzles.Length; i++)
        {
            HotspotPuzzle puzzle = hotspotPuzzles[i];
            // Only one puzzle is active at a time, and SetupPuzzle runs each time its camera move
            // finishes.
            if(i == index)
            {
                puzzle.gameObject.SetActive(true);
                puzzle.SetupPuzzle();
            }
            else
            {
                puzzle.gameObject.SetActive(false);
            }
        }
    }

    void DisableAllPuzzles()
    {
        foreach(HotspotPuzzle puzzle in hotspotPuzzles)
        {
            puzzle.HideHotspots(true);
            puzzle.gameObject.SetActive(false);
        }
    }

    public void PuzzleComplete()
    {
        currentPuzzleIndex++;
        // With three puzzles, the third completion raises the index to 3, which ends the task
        // instead of moving the camera.
        if (currentPuzzleIndex >= hotspotPuzzles.Length)
        {
            MoveCameraToDefaultPos();
            StopTaskMusic();
            parentGame.PlayMainSceneMusic();
            AudioObject musicObject = AudioController.Play("music_big_sting");
            if(musicObject != null)
            {
                AudioSource source = musicObject.GetComponent<AudioSource>();
                source.spatialBlend = 0f;
            }
        }
        else
        {
            // Between patches the camera waits 0.75 seconds before tweening.
            PlayMoveCameraToPatchPosition(currentPuzzleIndex, 0.75f);
        }
    }

    void MoveCameraToDefaultPos()
    {
        // The tween duration is also used as the delay: one second of waiting, then one second of
        // movement.
        Tween.LocalPosition(taskCamera.transform, defaultCameraPos, CameraZoomOutTweenDuration, CameraZoomOutTweenDuration, Tween.EaseInOut, Tween.LoopType.None, null, MoveCameraToFinalPos);
    }

    void MoveCameraToFinalPos()
    {
        // After another one-second wait, pans up by cameraPanUpDistanceY; with the default 2.3 the
        // camera ends 2.3 units above its starting position.
        Tween.LocalPosition(taskCamera.transform, defaultCameraPos + new Vector3(0f, cameraPanUpDistanceY, 0f), CameraPanUpTweenDuration, CameraPanUpTweenDuration, Tween.EaseInOut, Tween.LoopType.None, null, CameraMoveOutComplete);
    }

    void CameraMoveOutComplete()
    {
        // Counting the tween waits, AutoCompleteGame is called about four seconds after the final
        // PuzzleComplete.
        AutoCompleteGame(2f);
    }
}
