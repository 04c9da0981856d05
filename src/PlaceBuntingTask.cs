/*
 * Lets the player string bunting between snap points. A point can be dragged to another, or tapped
 * to select it and then joined to a second tapped point. A state machine drives the flow:
 * ShowSnapPoints reveals the points one by one, then NoSelection waits for a tap or drag, which
 * leads to PlacingBuntingTap or PlacingBuntingDrag and back. Each finished BuntingSpline registers
 * its anchors on both points and joins activeBuntingSplines, which BuntingPairExists checks so no
 * pair is linked twice. Enable resets everything; End pins used points, drops an unfinished drag
 * and hands the music back.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaceBuntingTask : Task {

	public BuntingSpline buntingSplinePrefab;
	public BuntingSnapPoint[] snapPoints;

	List<BuntingSpline> activeBuntingSplines = new List<BuntingSpline>();

	BuntingSpline currentBuntingSpline;

	public MusicTask musicTask;
	public SkinnedMeshRenderer payoffCrateDropMeshRenderer;

	PlaceBuntingState currentBuntingState;

	/// <summary>
	/// Pixel threshold between a tap and a drag: 2.5% of screen height at creation, for example 27
	/// px on a screen 1080 px high.
	/// </summary>
	int maxPixelMovementForTap = (int)(Screen.height*.025f);
	BuntingSnapPoint touchStartSnapPoint;
	BuntingSnapPoint currentSelectedSnapPoint;
	/// <summary>
	/// Vector2.zero doubles as "no start recorded"; the drag branch only starts a spline while this
	/// is non-zero.
	/// </summary>
	Vector2 touchStartPos = Vector2.zero;

	int showSnapPointIndex;
	float showSnapPointsTimer;
	const float ShowSnapPointsSeparationDelay = .2f;

	public override void Enable () {
		base.Enable();

		ResetTask();

		SetupForBuntingPlacing();

		if (musicTask.completed) {
			musicTask.SetMusicAudioVolume(0f);
		}

		parentGame.StopMainSceneMusic();

		// The crate mesh is hidden only if its object is active here; Disable shows it again once
		// the payoff is available.
		if (payoffCrateDropMeshRenderer.gameObject.activeInHierarchy)
		{
			payoffCrateDropMeshRenderer.enabled = false;
		}

		AudioController.Play("music_menu_02");
	}

	public override void Disable () {
		base.Disable();

		HideSnapPoints();

		if (parentGame.IsPayoffAvailable()) {
			payoffCrateDropMeshRenderer.enabled = true;
		}
	}

	void SetupForBuntingPlacing () {
		PlaySnapPointsAppearSequence();
		taskCamera.gameObject.SetActive(true);
	}

	void PlaySnapPointsAppearSequence () {

		showSnapPointIndex = 0;
		// Needs at least one snap point. Point 0 appears at speed 1, and Update reveals the rest.
		snapPoints[showSnapPointIndex].PlayAppearAnimation(1f);
		showSnapPointsTimer = ShowSnapPointsSeparationDelay;

		currentBuntingState = PlaceBuntingState.ShowSnapPoints;
	}

	// Called as a callback by snap points when they're finished animating in
	public void SnapPointsAppearSequenceComplete () {
		
	}

	void HideSnapPoints () {
		for (int i = 0; i < snapPoints.Length; i++)
		{
			snapPoints[i].gameObject.SetActive(false);
		}
	}

	void ResetSnapPoints () {
		for (int i = 0; i < snapPoints.Length; i++)
		{
			BuntingSnapPoint snapPoint = snapPoints[i];
			snapPoint.Reset();
		}
	}

	protected override void Update () {
		base.Update();

		switch (currentBuntingState) {

			case PlaceBuntingState.ShowSnapPoints:
				// Every 0.2 s the next point appears slightly faster: index n plays at 1 + n *
				// 0.0833, so index 6 plays at about 1.5. Once the last point has started, input
				// takes effect, since HandleBuntingInput does nothing in ShowSnapPoints.
				if (showSnapPointIndex < (snapPoints.Length - 1)) {
					showSnapPointsTimer -= Time.deltaTime;
					if (showSnapPointsTimer <= 0f) {
						showSnapPointIndex++;
						float appearSpeed = 1f + showSnapPointIndex * 0.0833f;
						snapPoints[showSnapPointIndex].PlayAppearAnimation(appearSpeed);
						showSnapPointsTimer = ShowSnapPointsSeparationDelay;
					}
				}
				else {
					currentBuntingState = PlaceBuntingState.NoSelection;
				}
				break;
		}

		HandleBuntingInput();
	}

	void HandleBuntingInput () {

		Vector2 touchEnd = MPInput.GetTouchEnded();

		switch (currentBuntingState) {
			
			case PlaceBuntingState.NoSelection:
				// A touch starting on a point that isn't full records where it began, which arms a
				// possible drag.
				if (MPInput.GetTouchBegan())
				{
					Vector2 touchPos = MPInput.GetTouchLocation();

					touchStartSnapPoint = GetTouchedSnapPoint(touchPos);
					if (touchStartSnapPoint != null && !touchStartSnapPoint.IsFull())
					{
						touchStartPos = touchPos;
					}
				}
				else if (MPInput.GetTouchEnded() != Vector2.zero)
				{
					Vector2 touchPos = MPInput.GetTouchEnded();

					// A release within 10 px of the start is a tap. A point under it that is
					// neither full nor selected becomes the selection for the tap flow.
					if (Vector2.Distance(touchStartPos, touchPos) < 10f)
					{
						BuntingSnapPoint tappedSnapPoint = GetTouchedSnapPoint(touchPos);

						if (tappedSnapPoint != null && !tappedSnapPoint.IsFull() && !tappedSnapPoint.IsSelected())
						{
							tappedSnapPoint.SetSelected(true);

							currentSelectedSnapPoint = tappedSnapPoint;

							touchStartSnapPoint = null;
							currentBuntingState = PlaceBuntingState.PlacingBuntingTap;
						}
					}

					touchStartPos = Vector2.zero;
				}
				else if (MPInput.GetTouched())
				{
					if (currentBuntingSpline == null && touchStartPos != Vector2.zero && touchStartSnapPoint != null)
					{
						// User must move past a distance threshold before starting
						Vector2 currentTouchPos = MPInput.GetTouchLocation();
						// Moving past maxPixelMovementForTap turns the touch into a drag. A new
						// spline is anchored to the start point, and its end then follows the
						// finger.
						if (Vector2.Distance(touchStartPos, currentTouchPos) > maxPixelMovementForTap)
						{
							currentBuntingSpline = CreateNewBuntingSpline();
							currentBuntingSpline.SetStartSnapPoint(touchStartSnapPoint);
							touchStartSnapPoint.AddAnchor(currentBuntingSpline.startAnchor);
							currentBuntingSpline.gameObject.SetActive(true);
							touchStartPos = Vector2.zero;
							touchStartSnapPoint = null;
							currentBuntingState = PlaceBuntingState.PlacingBuntingDrag;
						}
					}
				}
				break;

			case PlaceBuntingState.PlacingBuntingDrag:
				if (touchEnd != Vector2.zero)
				{
					BuntingSnapPoint snap = GetTouchedSnapPoint(touchEnd);
					// The drop completes only on a different non-full point that doesn't already
					// hold this spline's start anchor and isn't already linked to the start point;
					// otherwise the nested branches cancel the spline.
					if (snap != null && !snap.IsFull() && snap != currentSelectedSnapPoint)
					{
						if (currentBuntingSpline != null && !snap.ContainsAnchor(currentBuntingSpline.startAnchor)) {
							if (!BuntingPairExists(currentBuntingSpline.GetStartSnapPoint(), snap))
							{
								currentBuntingSpline.SetEndSnapPoint(snap);
								snap.AddAnchor(currentBuntingSpline.endAnchor);

								activeBuntingSplines.Add(currentBuntingSpline);

								currentBuntingSpline = null;
								currentBuntingState = PlaceBuntingState.NoSelection;

								if (handHelper != null && handHelper.IsActive()) {
									handHelper.Hide(false);
								}

								// Placing a spline shows the complete button and may fade out
								// targets that can no longer be filled.
								showCompleteButton = true;

								CheckFadeOutLastTarget();
							}
							else {
								CancelBuntingPlacement();
							}
						}
						else {
							CancelBuntingPlacement();
						}
					}
					else if (snap == null || currentSelectedSnapPoint == null || snap.ContainsAnchor(currentBuntingSpline.startAnchor)) {
						CancelBuntingPlacement();
					}


				}
				else if (MPInput.GetTouched())
				{
					if (currentBuntingSpline != null)
					{
						Vector2 touchPos = MPInput.GetTouchLocation();
						
						// Keep anchors at the same z depth as the anchors which user is dragging from
						currentBuntingSpline.SetEndAnchorPosition(taskCamera.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, currentBuntingSpline.startAnchor.transform.position.z - taskCamera.transform.position.z)));
					}
				}
				break;

			case PlaceBuntingState.PlacingBuntingTap:
				if (MPInput.GetTouchBegan())
				{
					touchStartPos = MPInput.GetTouchLocation();
				}
				else if (touchEnd != Vector2.zero)
				{
					// Uses maxPixelMovementForTap rather than the 10 px of NoSelection. Tapping
					// the selected point again deselects it. Tapping another non-full point not
					// yet linked to it builds the whole spline at once, from the selected point to
					// the tapped one.
					if (Vector2.Distance(touchStartPos, touchEnd) < maxPixelMovementForTap)
					{
						BuntingSnapPoint tappedSnapPoint = GetTouchedSnapPoint(touchEnd);

						// Tap same point to deselect
						if (tappedSnapPoint != null && tappedSnapPoint == currentSelectedSnapPoint)
						{
							tappedSnapPoint.SetSelected(false);
							tappedSnapPoint.PlayPulseScaleAnimation();
							currentSelectedSnapPoint = null;

							currentBuntingState = PlaceBuntingState.NoSelection;
						}
						else if (tappedSnapPoint != null && !tappedSnapPoint.IsFull() && !BuntingPairExists(tappedSnapPoint, currentSelectedSnapPoint))
						{
							BuntingSpline newSpline = CreateNewBuntingSpline();
							newSpline.gameObject.SetActive(true);

							newSpline.SetStartSnapPoint(currentSelectedSnapPoint);
							currentSelectedSnapPoint.AddAnchor(newSpline.startAnchor);

							newSpline.SetEndSnapPoint(tappedSnapPoint);
							tappedSnapPoint.AddAnchor(newSpline.endAnchor);

							newSpline.SetForceUpdateSize();

							currentSelectedSnapPoint.SetSelected(false);
							activeBuntingSplines.Add(newSpline);

							currentBuntingSpline = null;
							currentSelectedSnapPoint = null;

							currentBuntingState = PlaceBuntingState.NoSelection;

							if (handHelper != null && handHelper.IsActive()) {
								handHelper.Hide(false);
							}

							showCompleteButton = true;

							CheckFadeOutLastTarget();
						}
					}
					touchStartPos = Vector2.zero;
				}
				break;
		}
	}

	BuntingSnapPoint GetTouchedSnapPoint (Vector2 touchPos) {

		// Returns the first point in array order under the touch, or null if none is hit.
		for (int i = 0; i < snapPoints.Length; i++)
		{
			BuntingSnapPoint currentSnapPoint = snapPoints[i];
			if (MPInput.TouchingGameObject(touchPos, taskCamera, currentSnapPoint.gameObject, true))
			{
				return currentSnapPoint;
			}
		}

		return null;
	}

	BuntingSpline CreateNewBuntingSpline () {
		return Instantiate(buntingSplinePrefab, Vector3.zero, Quaternion.identity, this.transform);
	}

	void CancelBuntingPlacement () {
		DestroyBuntingSpline(currentBuntingSpline);
		currentBuntingSpline = null;
		currentBuntingState = PlaceBuntingState.NoSelection;
	}

	/// <summary>
	/// True if any finished spline joins the two points, in either direction.
	/// </summary>
	bool BuntingPairExists (BuntingSnapPoint pointA, BuntingSnapPoint pointB) {
		bool pairExists = false;

		for (int i = 0; i < activeBuntingSplines.Count; i++)
		{
			BuntingSpline spline = activeBuntingSplines[i];

			if (spline.GetStartSnapPoint() == pointA || spline.GetEndSnapPoint() == pointA)
			{
				if (spline.GetStartSnapPoint() == pointB || spline.GetEndSnapPoint() == pointB)
				{
					pairExists = true;
				}
			}
		}

		return pairExists;
	}

	// Check to see if we should fade out the targets of the last unfilled snap points
	void CheckFadeOutLastTarget () {

		List<BuntingSnapPoint> notFilled = new List<BuntingSnapPoint>();

		for (int i = 0; i < snapPoints.Length; i++)
		{
			if (!snapPoints[i].IsFull())
			{
				notFilled.Add(snapPoints[i]);
			}
		}

		if (notFilled.Count == 1) {
			notFilled[0].FadeOutTarget();
		}
		else if (notFilled.Count == 2) {
			// Two leftover points with one anchor each that are already joined can't take another
			// spline between them, since BuntingPairExists rejects it, so both targets fade.
			if (notFilled[0].GetCurrentAnchorCount() == 1 && notFilled[1].GetCurrentAnchorCount() == 1) {
				if (notFilled[0].IsConnectedToSnapPoint(notFilled[1])) {
					notFilled[0].FadeOutTarget();
					notFilled[1].FadeOutTarget();
				}
			}
		}
	}

	public override void End () {
		
		for (int i = 0; i < snapPoints.Length; i++)
		{
			BuntingSnapPoint snapPoint = snapPoints[i];
			// A point holding at least one anchor gets its pin shown if the pin isn't already
			// visible.
			if (snapPoint.GetCurrentAnchorCount() > 0 && !snapPoint.pinModel.activeInHierarchy)
			{
				snapPoint.ShowPinModel();
			}
		}

		if (currentBuntingSpline != null) {
			CancelBuntingPlacement();
		}

		AudioController.Stop("music_menu_02", .25f);
		
		// Main scene music resumes only if the music task reports it is quiet enough. A completed
		// music task is turned back up to quiet, undoing the silence set in Enable.
		if (musicTask.IsQuietEnoughToPlayMainSceneMusic()) {
			parentGame.PlayMainSceneMusic();
		}

		if (musicTask.completed) {
			musicTask.SetMusicVolumeToQuiet();
		}

		base.End();
	}

	void ResetTask () {

		for (int i = 0; i < activeBuntingSplines.Count; i++)
		{
			Destroy(activeBuntingSplines[i].gameObject);
		}
		activeBuntingSplines.Clear();

		// A point still selected by a tap when the task last ended is let go, so it can be picked again.
		if (currentSelectedSnapPoint != null) {
			currentSelectedSnapPoint.SetSelected(false);
			currentSelectedSnapPoint = null;
		}

		ResetSnapPoints();

		showCompleteButton = false;
	}

	void DestroyBuntingSpline (BuntingSpline splineToDestroy) {

		// Null-safe. A drag still in progress has no end point, so only its start anchor is
		// removed.
		if (splineToDestroy == null) {
			return;
		}

		BuntingSnapPoint startSnapPoint = splineToDestroy.GetStartSnapPoint();
		if (startSnapPoint != null) {
			startSnapPoint.RemoveAnchor(splineToDestroy.startAnchor);
		}

		BuntingSnapPoint endSnapPoint = splineToDestroy.GetEndSnapPoint();
		if (endSnapPoint != null)
		{
			endSnapPoint.RemoveAnchor(splineToDestroy.endAnchor);
		}

		Destroy(splineToDestroy.gameObject);
	}

	void OnApplicationPause(bool pauseStatus) {

		// To prevent missing anchor errors when tapping through from one snap point to another
		// while tapping in and out of the game
		if (pauseStatus && currentBuntingSpline != null) {
			CancelBuntingPlacement();
		}
	}

	/// <summary>
	/// ShowSnapPoints hands over to NoSelection once the last point is revealed. Both Placing
	/// states return to NoSelection when a spline is finished or cancelled.
	/// </summary>
	enum PlaceBuntingState {
		Start,
		ShowSnapPoints,
		NoSelection,
		PlacingBuntingTap,
		PlacingBuntingDrag
	}
}
