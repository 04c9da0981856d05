/*
 * Sets up and plays a podium scene with three happos, where the first in the array takes first
 * place and holds the trophy. SetupCutscene dresses the three happos, turns them to face the
 * camera and starts a coroutine that moves the trophy onto the winner's prop bone. ShowCutscene
 * and HideCutscene switch the whole scene on and off, and ShowCutscene then moves the camera back
 * after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

public class FootballPostCutscene : MonoBehaviour {
	public Camera viewCamera;
	public GameObject podium;
	public HappoPrefabController[] happoPrefabControllers;
	public BoneLookAt[] happoBoneLookAts;
	public Transform trophyPropTransform;

	/// <summary>
	/// Index 0, 1 and 2 of both arrays are first, second and third place, so each array needs at
	/// least three entries; index 0 also gets the trophy.
	/// </summary>
	public void SetupCutscene(HappoType happoFirst, HappoType happoSecond, HappoType happoThird) {
		happoPrefabControllers[0].SetOutfit(happoFirst);
		happoPrefabControllers[1].SetOutfit(happoSecond);
		happoPrefabControllers[2].SetOutfit(happoThird);

		happoBoneLookAts[0].SetLookAtTarget(viewCamera.transform, 0f);
		happoBoneLookAts[1].SetLookAtTarget(viewCamera.transform, 0f);
		happoBoneLookAts[2].SetLookAtTarget(viewCamera.transform, 0f);

		StartCoroutine("AttachTrophyToHappo");
	}

	IEnumerator AttachTrophyToHappo() {
		// The bone lookup waits until the end of the current frame, after the outfit changes made
		// above in that same frame.
		yield return new WaitForEndOfFrame();

		Transform happoBone = MPUtilities.FindDeepChild(happoPrefabControllers[0].transform, "Prop_Ctrl");

		// If the winner's model has no bone of that name, the trophy keeps its current parent and
		// pose.
		if (happoBone != null) {
			trophyPropTransform.transform.parent = happoBone;
			trophyPropTransform.transform.localPosition = new Vector3(-0.266f, 0.354f, 0);
			trophyPropTransform.transform.localEulerAngles = new Vector3(0, 180, 0);
		}
	}

	public void ShowCutscene() {
		podium.SetActive(true);
		viewCamera.gameObject.SetActive(true);
		trophyPropTransform.gameObject.SetActive(true);
		foreach (HappoPrefabController happoPrefabController in happoPrefabControllers) {
			happoPrefabController.gameObject.SetActive(true);
		}

		AudioObject audioObj = AudioController.Play("music_epic_sting_short");
		if (audioObj != null) {
			AudioSource audioSrc = audioObj.GetComponent<AudioSource>();
			audioSrc.spatialBlend = 0f;    // 2D
		}

		// After a 3 s hold the camera eases out over 4.5 s, so the move ends 7.5 s after
		// ShowCutscene.
		Invoke("PlayZoomOutCamera", 3f);
	}

	public void HideCutscene() {
		podium.SetActive(false);
		viewCamera.gameObject.SetActive(false);
		trophyPropTransform.gameObject.SetActive(false);
		foreach (HappoPrefabController happoPrefabController in happoPrefabControllers) {
			happoPrefabController.gameObject.SetActive(false);
		}
	}

	private void PlayZoomOutCamera() {
		Tween.LocalPosition(viewCamera.transform, new Vector3(0, 2.25f, -4.5f), 4.5f, 0f, Tween.EaseOut);
	}
}
