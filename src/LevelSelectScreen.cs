/*
 * Drives the level-select map. Each Enable stops leftover tweens and dresses the balloon and
 * cinema characters. It then either plays a one-time intro, in which the camera pans from the last
 * snap position back to entry 1 while the balloon flies in and lands, or places the camera
 * straight on the next entry. While the carousel is enabled and the screen is untouched, Update
 * cycles through idle hints every eight seconds. Pressing a level button records its carousel
 * index in a static field, so the next Enable advances from it, and then loads the level or
 * switches to the tutorial state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using Pixelplacement.TweenSystem;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectScreen : BaseScreen
{
	/// <summary>
	/// Idle hints run in this order, one per idle period, and wrap back to the first after the
	/// last.
	/// </summary>
	private enum IdleHelpState
	{
		CarouselWiggle,
		HandHelperTapElement,
		AutoScrollToNextElement
	}
	
	public MapCarousel carousel;
	/// <summary>
	/// Static, so it keeps its value across instances of this screen; -1 means no level button has
	/// been pressed yet.
	/// </summary>
	private static int lastSelectedIndex = -1;
	/// <summary>
	/// Either this or firstLoad makes the next Enable play the intro pan; Enable clears both as
	/// soon as the intro starts.
	/// </summary>
	public static bool tutorialSequence;
	public bool firstLoad;
	

	public GameObject map;
	public HappoHandHelper handHelper;
	public Transform hotAirBalloon;
	public ShipOscillation hotAirBalloonOscillator;
	public HappoPrefabController balloonHappoPrefabController;
	public HappoPrefabController[] cinemaHappoPrefabControllers;
	public MeshRenderer[] rocketMeshRenderers;
	
	private IdleHelpState nextIdleHelpState;
	/// <summary>
	/// Seconds without a touch while the carousel is enabled; reset to zero on any touch and each
	/// time a hint fires.
	/// </summary>
	private float idleTimer;
	
	private TweenBase panCameraTween;
	private TweenBase panBalloonTween;
	private TweenBase rotateBalloonTween;
	
	/// <summary>
	/// The camera starts moving after the 1 s delay and stops at 13 s, while the balloon flight is
	/// set to 14 s, so the balloon finishes after the camera has stopped.
	/// </summary>
	private const float IntroPanDuration = 12f;
	private const float IntroPanDelayDuration = 1f;

	private AudioObject musicAO;
	
	/// <summary>
	/// Idle seconds before each hint; wiggleDuration is the length of one wiggle in seconds, and
	/// wiggleOffset is its peak camera shift in local units.
	/// </summary>
	private float idleDuration = 8f;
	private float wiggleDuration = 3f;
	private float wiggleOffset = 2f;
	
	protected override void Awake()
	{
		base.Awake();
		//if a level has been played, start the carousel at the last
        // played level, otherwise start at 1 to skip the extra
        // space entry
        this.carousel.selectedIndex = LevelSelectScreen.lastSelectedIndex == -1 ? 1 : LevelSelectScreen.lastSelectedIndex;
        this.carousel.CarouselIndexChangedEvent += this.CarouselIndexChanged;
	}

	public override void Enable(Action callback, bool instant = false)
	{
		base.Enable(callback, instant);
        this.map.gameObject.SetActive(true);
        // Tweens left from an earlier visit are stopped, so they cannot keep moving the camera or
        // balloon after the camera is repositioned below.
        if (this.panCameraTween != null)
        {
	        this.panCameraTween.Stop();
	        this.panCameraTween = null;
        }

        if (this.panBalloonTween != null)
        {
	        this.panBalloonTween.Stop();
	        this.panBalloonTween = null;
        }

        if (this.rotateBalloonTween != null)
        {
	        this.rotateBalloonTween.Stop();
	        this.rotateBalloonTween = null;
        }
        
        HappoType tutorialType = SettingsModule.Instance.GetTutorialHappoType();
        this.balloonHappoPrefabController.SetOutfit(tutorialType);

        // Cinema slots get each configured random character except the tutorial one, in config
        // order. For configs A, B, C, D with tutorial type B, the slots get A, C, D. The array
        // holds one fewer than the configs, and cinemaIndex stops filling once it is full.
        HappoSceneConfig[] happos = ScreenManager.Instance.tutorialScreen.randomHapposConfigs;
        HappoType[] cinemaHappos = new HappoType[ScreenManager.Instance.tutorialScreen.randomHapposConfigs.Length - 1];
        int cinemaIndex = 0;
        for (int i = 0; i < happos.Length; i++)
        {
	        HappoType type = happos[i].happoType;
	        if (type != tutorialType && cinemaIndex < cinemaHappos.Length)
	        {
		        cinemaHappos[cinemaIndex] = type;
		        cinemaIndex++;
	        }
        }

        for (int i = 0; i < cinemaHappos.Length; i++)
        {
	        HappoType type = cinemaHappos[i];
	        HappoPrefabController cinemaController = this.cinemaHappoPrefabControllers[i];
	        if (i < this.cinemaHappoPrefabControllers.Length)
	        {
		        cinemaController.SetOutfit(type);
	        }

	        // For this character, one child prop on its cinema model is switched off.
	        if (type == HappoType.Bella)
	        {
		        Transform bellaCorolle1 = MPUtilities.FindDeepChild(cinemaController.transform, "prop_bella_Corolle1");
		        bellaCorolle1.gameObject.SetActive(false);
	        }
        }
        // Intro: the camera jumps to the last snap position and tweens back to entry 1. The
        // carousel, its input and its entry buttons stay off, which also keeps Update from running
        // idle hints until CameraPanComplete.
        if (LevelSelectScreen.tutorialSequence || this.firstLoad)
		{
			float startPosition = this.carousel.snapPositions[this.carousel.snapPositions.Length - 1];
			Vector3 startPos = this.carousel.parentCamera.transform.localPosition;
			startPos.x = startPosition;
			this.carousel.parentCamera.transform.localPosition = startPos;
			LevelSelectScreen.tutorialSequence = false;
			this.firstLoad = false;
			this.PlayPanHotAirBalloon();

			Vector3 pos = this.carousel.parentCamera.transform.localPosition;
			pos.x = this.carousel.snapPositions[1];
			this.panCameraTween = Tween.LocalPosition(this.carousel.parentCamera.transform, pos, IntroPanDuration, IntroPanDelayDuration, Tween.EaseLinear, Tween.LoopType.None, null, this.CameraPanComplete);
			this.carousel.enabled = false;
			this.carousel.SetInputEnabled(false);
			this.carousel.EnableEntryButtons(false);

			// All entries are activated so the whole map is visible as the camera sweeps across
			// it.
			foreach (GameObject entry in this.carousel.entries)
			{
				entry.SetActive(true);
			}
		}
		else
		{
			// Returning from a level: start on the entry after the one last held, skip index 3 and
			// wrap past the end to 1. For example, index 2 becomes 3, is bumped to 4, and with
			// four entries wraps to 1.
			if (LevelSelectScreen.lastSelectedIndex != -1)
			{
				this.carousel.selectedIndex++;
				if (this.carousel.selectedIndex == 3)
					this.carousel.selectedIndex++;
				if (this.carousel.selectedIndex >= this.carousel.entries.Length)
					this.carousel.selectedIndex = 1;
			}
			else
			{
				this.carousel.selectedIndex = 1;
			}

			// The camera is placed directly on the chosen snap position, with no tween, before
			// ResetCarousel.
			Vector3 position = this.carousel.parentCamera.transform.localPosition;
			position.x = this.carousel.snapPositions[this.carousel.selectedIndex];
			this.carousel.parentCamera.transform.localPosition = position;
			this.carousel.ResetCarousel();
			this.carousel.enabled = true;
			this.carousel.SetInputEnabled(true);
			this.carousel.EnableEntryButtons(true);

			this.SetupHotAirBalloonForGroundPosition();
		}
		
        // The music is parented to this screen, and the handle is kept so the back and level
        // buttons can fade it out.
        this.musicAO = (AudioController.Play("music_menu_01"));
        this.musicAO.transform.parent = transform;
        
        this.handHelper.Hide(true);

        this.SetupRocketColours();
	}

	/// <summary>
	/// Called by the camera tween when it reaches entry 1; it hands control back to the carousel
	/// and shows the tap hint on that entry.
	/// </summary>
	private void CameraPanComplete()
	{
		this.carousel.selectedIndex = 1;
		this.carousel.ResetCarousel();
		this.carousel.enabled = true;
		this.carousel.EnableEntryButtons(true);
		this.ShowTapHandHelperOnActiveTask();
	}

	private void PlayPanHotAirBalloon()
	{
		// The balloon starts six units right of the camera, turned by -12 degrees, and flies
		// linearly to the midpoint between snap positions 0 and 1. With snaps at 0 and 10 it ends
		// at x = 5, and then HotAirBalloonPanMovementComplete lands it.
		this.hotAirBalloon.localPosition = new Vector3(this.carousel.parentCamera.transform.localPosition.x + 6f, 1.8f, -2f);
		this.hotAirBalloon.localEulerAngles = new Vector3(0f, -12f, 0f);
		
		Vector3 pos = this.hotAirBalloon.localPosition;
		pos.x = this.carousel.snapPositions[0] + (this.carousel.snapPositions[1] - this.carousel.snapPositions[0]) * 0.5f;
		this.panBalloonTween = Tween.LocalPosition(this.hotAirBalloon, pos, IntroPanDuration + 2f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, this.HotAirBalloonPanMovementComplete);
		
		this.hotAirBalloonOscillator.enabled = true;
	}

	/// <summary>
	/// Second stage: over two seconds the balloon eases onto snap position 0 and turns to 182
	/// degrees, the pose SetupHotAirBalloonForGroundPosition also sets. The bobbing stops with its
	/// child offset zeroed, so only the tweens move it.
	/// </summary>
	private void HotAirBalloonPanMovementComplete()
	{
		Vector3 landedPosition = new Vector3(this.carousel.snapPositions[0], 0.6f, -0.1f);
		this.panBalloonTween = Tween.LocalPosition(this.hotAirBalloon, landedPosition, 2f, 0f, Tween.EaseOut, Tween.LoopType.None, null, this.HotAirBalloonLandingMovementComplete);
		this.rotateBalloonTween = Tween.LocalRotation(this.hotAirBalloon, new Vector3(0, 182f, 0), 2f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null);
		
		this.hotAirBalloonOscillator.enabled = false;
		this.hotAirBalloonOscillator.transform.localPosition = Vector3.zero;
		this.hotAirBalloonOscillator.transform.localEulerAngles = Vector3.zero;
	}

	private void HotAirBalloonLandingMovementComplete()
	{
		this.SetupHotAirBalloonForGroundPosition();
	}

	/// <summary>
	/// Sets the landed pose directly; it is used when the intro is skipped and again when the
	/// landing tween ends, so the balloon always rests on exactly these values.
	/// </summary>
	private void SetupHotAirBalloonForGroundPosition()
	{
		this.hotAirBalloon.transform.localPosition = new Vector3(this.carousel.snapPositions[0], 0.6f, -0.1f);
		this.hotAirBalloon.transform.localEulerAngles = new Vector3(0f, 182f, 0f);
		
		this.hotAirBalloonOscillator.enabled = false;
		this.hotAirBalloonOscillator.transform.localPosition = Vector3.zero;
		this.hotAirBalloonOscillator.transform.localEulerAngles = Vector3.zero;
	}
	
	private void TutorialSequenceComplete()
	{
		LevelSelectScreen.tutorialSequence = false;
		this.carousel.selectedIndex = 1;
		this.carousel.enabled = true;
	}

	protected override void Update()
	{
		base.Update();
		// Idle time counts only while nothing is touched and the carousel is enabled, so the intro
		// pan never triggers hints; each 8 s of idle fires the next hint in the cycle.
		if (!MPInput.GetTouched() && this.carousel.enabled)
		{
			this.idleTimer += Time.deltaTime;
			if (this.idleTimer >= this.idleDuration)
			{
				this.idleTimer = 0f;
				switch (this.nextIdleHelpState)
				{
					case IdleHelpState.CarouselWiggle:
						this.StartCoroutine("CarouselWiggle");
						this.nextIdleHelpState = IdleHelpState.HandHelperTapElement;
						break;
					case IdleHelpState.HandHelperTapElement:
						this.ShowTapHandHelperOnActiveTask();
						this.nextIdleHelpState = IdleHelpState.AutoScrollToNextElement;
						break;
					case IdleHelpState.AutoScrollToNextElement:
						this.AutoScrollToNextElement();
						this.nextIdleHelpState = IdleHelpState.CarouselWiggle;
						break;
				}
			}
		}
		else
		{
			// Any touch resets the idle time, stops a running wiggle and hides the hand helper if
			// it is showing.
			this.idleTimer = 0f;
			this.StopCoroutine("CarouselWiggle");
			if (this.handHelper.IsActive())
			{
				this.HideHandHelper();
			}
		}
	}

	public override void TransitionOutComplete(object callback = null)
	{
		base.TransitionOutComplete(callback);

		// The map is switched off once the screen has left; Enable switches it back on.
		this.map.gameObject.SetActive(false);
	}
	
	public void CarouselIndexChanged(int index)
	{
		
	}

	private IEnumerator PlayMusicForSceneButton(string musicID, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		AudioController.Play(musicID);
	}

	public void BackButtonPressed()
	{
		ScreenManager.Instance.SetState(ScreenState.MainMenu, true);
		if (this.musicAO != null)
        {
			this.musicAO.Stop(1f);
			this.musicAO = null;
        }
        AudioController.Play("ui_back_button");
	}

	public void SettingsButtonPressed()
	{
        ScreenManager.Instance.ShowKeypad();
        AudioController.Play("ui_play_button");
	}

	public void LevelButtonPressed(LevelButton levelButton)
	{
		//find index of level we pressed (for carousel UI)
        for (int i = 0; i < carousel.entries.Length; i++)
        {
            GameObject ent = carousel.entries[i];
            // Buttons on every entry are switched off, so no second level can be pressed while
            // this one loads.
            MPUtilities.SetButtonsActive(ent, false);
			if (levelButton.gameObject == ent)
                LevelSelectScreen.lastSelectedIndex = i;//set last entry (for carousel UI)
        }
        //transition to tap play
        if (this.musicAO != null)
        {
	        this.musicAO.Stop(1f);
	        this.musicAO = null;
        }
        
        //handle switch to tutorial, not a scene currently
        if (levelButton.levelName == "Tutorial")
        {
	        ScreenManager.Instance.SetState(ScreenState.Tutorial, true);
	        return;
        }

        //transition to next scene
		ScreenManager.returningFromMinigame = true;
        LoadingScreen.LoadLevel(levelButton.levelName);
        // The lowercased level name plus "_screen" is tracked; a level named Beach is tracked as
        // beach_screen.
        string analyticString = levelButton.levelName.ToLower();
        AnalyticsModule.TrackState(analyticString + "_screen");
	}

	#region Idle Help Hints

	/// <summary>
	/// One wiggle: eased progress from 0 to 1 drives one full sine period, so the camera moves
	/// right by up to wiggleOffset, back through the start, left by the same amount and back again.
	/// Carousel velocity is zeroed every frame while it moves. It runs as a coroutine started by
	/// name, so Update can stop it by name.
	/// </summary>
	private IEnumerator CarouselWiggle()
	{
		float t = 0;
		Transform camTrans = this.carousel.parentCamera.transform;
		Vector3 start = camTrans.localPosition;
		while (t < this.wiggleDuration)
		{
			t += Time.deltaTime;
			float progress = t / this.wiggleDuration;
			float ease = Easing.EaseInOut(progress, EasingType.Quadratic);
			float offset = Mathf.Sin(ease * Mathf.PI * 2f) * this.wiggleOffset;
			camTrans.localPosition = start + Vector3.right * offset;
			this.carousel.ClearVelocity();
			yield return null;
		}

		yield break;
	}

	/// <summary>
	/// Moves the hand helper over the selected entry's snap position, plays a press and hides it
	/// again two seconds later.
	/// </summary>
	private void ShowTapHandHelperOnActiveTask()
	{
		int activeIndex = this.carousel.selectedIndex;
		float sliderPos = this.carousel.snapPositions[activeIndex];
		Vector3 handHelperPos = this.handHelper.transform.position;
		handHelperPos.x = sliderPos;
		this.handHelper.transform.position = handHelperPos;
		this.handHelper.Show();
		this.handHelper.Press();
		this.Invoke("HideHandHelper", 2f);
	}
	

	private void HideHandHelper()
	{
		this.handHelper.Hide();
	}
	
	/// <summary>
	/// Advances the selection by one and wraps to 1, never to 0; with five entries, index 4 goes to
	/// 1.
	/// </summary>
	private void AutoScrollToNextElement()
	{
		int activeIndex = this.carousel.selectedIndex;
		activeIndex += 1;
		if (activeIndex >= this.carousel.entries.Length)
		{
			activeIndex = 1;
		}
		this.carousel.selectedIndex = activeIndex;
	}

	#endregion Idle Help Hints
	
	#region 

	/// <summary>
	/// Renderer order selects the part: 0 is the cone, 1 the door, 2 the fin and 3 the body;
	/// renderers past index 3 are left unchanged.
	/// </summary>
	private void SetupRocketColours()
	{
		for (int i = 0; i < this.rocketMeshRenderers.Length; i++)
		{
			Material material = this.rocketMeshRenderers[i].material;
			switch (i)
			{
				case 0:
					material.SetColor("_Color", SettingsModule.Instance.rocketConeColour);
					break;
				case 1:
					material.SetColor("_Color", SettingsModule.Instance.rocketDoorColour);
					break;
				case 2:
					material.SetColor("_Color", SettingsModule.Instance.rocketFinColour);
					break;
				case 3:
					material.SetColor("_Color", SettingsModule.Instance.rocketBodyColour);
					break;
			}
		}
	}

	#endregion 
}
