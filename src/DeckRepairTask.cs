/*
 * Runs the deck repair mini-game as a Task on the ship screen. Enable moves parts placed in an
 * earlier run back under the working holder, resets every hole and part, turns on the picker,
 * lowers ambient audio, and starts tense music after a delay. The picker calls DeckHoleRepaired
 * after each good drop; once every hole is plugged, this swaps back to the main music, plays a
 * sting and auto-completes. Disable undoes the Enable set-up and stops the task music when the
 * task is left unfinished.
 */
using UnityEngine;

public class DeckRepairTask : Task
{
    public DeckRepairHole[]     deckRepairHoles;
    public DeckRepairPart[]     deckRepairParts;
    public DeckRepairPicker     deckRepairPicker;

    public Transform            deckRepairPartsHolder;
    public Transform            placedDeckRepairPartsHolder;

    public override void Enable()
    {
        base.Enable();

        tapCollider.enabled = false;
        attractAnimator.gameObject.SetActive(false);

        parentGame.EnableHappos(false);

        deckRepairPicker.gameObject.SetActive(true);

        deckRepairPartsHolder.gameObject.SetActive(true);

        // Runs backwards because each SetParent removes a child from this holder and shifts the
        // indexes of the rest.
        for (int i = placedDeckRepairPartsHolder.childCount - 1; i >= 0; i--)
        {
            Transform part = placedDeckRepairPartsHolder.GetChild(i);
            // Passing false keeps the local transform; each part's Reset below then restores its
            // world floor pose.
            part.SetParent(deckRepairPartsHolder.transform, false);
        }

        foreach (DeckRepairHole repairHole in deckRepairHoles)
        {
            repairHole.Reset();
        }

        foreach (DeckRepairPart part in deckRepairParts)
        {
            part.Reset();
        }

        showCompleteButton = false;

        // The cast throws unless the parent game is a ShipScreen.
        ShipScreen shipScreen = (ShipScreen)parentGame;
        shipScreen.LerpAmbientSceneAudioToTargetVolume(0.25f);
        shipScreen.SetAmbientBoatSFXVolume(0.5f);

        parentGame.StopMainSceneMusic();
        // Invoked by method name after 0.5 s, so renaming PlayTaskMusic would silently stop the
        // music from playing; Disable cancels it by the same name.
        Invoke("PlayTaskMusic", 0.5f);
    }

    public override void Disable()
    {
        base.Disable();

        tapCollider.enabled = true;
        attractAnimator.gameObject.SetActive(true);

        parentGame.EnableHappos(true);

        deckRepairPicker.gameObject.SetActive(false);

        deckRepairPartsHolder.gameObject.SetActive(false);

        ShipScreen shipScreen = (ShipScreen)parentGame;
        shipScreen.LerpAmbientSceneAudioToTargetVolume(0.5f);
        shipScreen.SetAmbientBoatSFXVolume(1f);

        // Left before every hole is plugged: the pending or playing task music gives way to the
        // main music again, as on completion.
        if (!IsComplete() && (IsInvoking("PlayTaskMusic") || AudioController.IsPlaying("music_tense")))
        {
            CancelInvoke("PlayTaskMusic");
            StopTaskMusic();
            parentGame.PlayMainSceneMusic();
        }
    }

    private void PlayTaskMusic()
    {
        AudioObject tenseMusic = AudioController.Play("music_tense");
        if (tenseMusic != null)
        {
            AudioSource tenseMusicSource = tenseMusic.GetComponent<AudioSource>();
            // A spatial blend of 0 plays the music as 2D, at equal loudness wherever the listener
            // is.
            tenseMusicSource.spatialBlend = 0f;
        }
    }

    private void StopTaskMusic()
    {
        if (AudioController.IsPlaying("music_tense"))
        {
            AudioController.Stop("music_tense", 0.2f);
        }
    }

    public void ShowDeckHolesWater()
    {
        foreach (DeckRepairHole repairHole in deckRepairHoles)
        {
            repairHole.ShowWater();
        }
    }

    public void DeckHoleRepaired(DeckRepairPart part, DeckRepairHole hole)
    {
        // Moving placed parts under this holder is what lets the next Enable find and return them.
        part.transform.parent = placedDeckRepairPartsHolder.transform;

        if (handHelper != null &&
            handHelper.IsActive())
        {
            HideHandHelper();
        }

        // Checked after the reparenting, and true only once every hole reports repaired.
        if (IsComplete())
        {
            StopTaskMusic();
            parentGame.PlayMainSceneMusic();

            AudioObject sfx = AudioController.Play("music_snare_resolution_sting");
            if (sfx != null)
            {
                AudioSource sfxSource = sfx.GetComponent<AudioSource>();
                sfxSource.spatialBlend = 0f;
            }

            // The task auto-completes 2 s later, leaving time for the sting to play.
            AutoCompleteGame(2f);
        }
    }

    /// <summary>
    /// An empty hole array counts as complete.
    /// </summary>
    private bool IsComplete()
    {
        foreach (DeckRepairHole hole in deckRepairHoles)
        {
            if (!hole.IsRepaired())
            {
                return false;
            }
        }

        return true;
    }
}
