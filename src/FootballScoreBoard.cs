/*
 * Counts goals scored and saves and shows each count on its own text field, playing a separate
 * sound for each kind of update. SetupHappoSprites picks one of four sprites for each side of the
 * board from a happo type. The penalty game calls GoalScored or GoalSaved after each shot, and the
 * screen reads both counts through the getters to rank the happos. Reset sets both counts back to
 * zero and redraws the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class FootballScoreBoard : MonoBehaviour {

	[Header("Happo Sprites")]
	public Sprite strikerHappoSprite;
	public Sprite starHappoSprite;
	public Sprite superHappoSprite;
	public Sprite fixitHappoSprite;

	[Header("Score Board")]
	// Board
	public SpriteRenderer homeHappoSpriteRenderer;
	public SpriteRenderer awayHappoSpriteRenderer;

	// Text
	public Text homeText;
	public Text awayText;

	private int goalsScored;
	private int goalsSaved;

	public void SetupHappoSprites(HappoType homeHappoType, HappoType awayHappoType) {
		// A type that matches none of the four cases keeps the default sprite, which is the
		// striker for home and the star (set below) for away.
		Sprite homeHappoSprite = strikerHappoSprite;
		switch (homeHappoType) {
		case HappoType.Striker:
			homeHappoSprite = strikerHappoSprite;
			break;
		case HappoType.Star:
			homeHappoSprite = starHappoSprite;
			break;
		case HappoType.Super:
			homeHappoSprite = superHappoSprite;
			break;
		case HappoType.Fixit:
			homeHappoSprite = fixitHappoSprite;
			break;
		}

		Sprite awayHappoSprite = starHappoSprite;
		switch (awayHappoType) {
		case HappoType.Striker:
			awayHappoSprite = strikerHappoSprite;
			break;
		case HappoType.Star:
			awayHappoSprite = starHappoSprite;
			break;
		case HappoType.Super:
			awayHappoSprite = superHappoSprite;
			break;
		case HappoType.Fixit:
			awayHappoSprite = fixitHappoSprite;
			break;
		}

		homeHappoSpriteRenderer.sprite = homeHappoSprite;
		awayHappoSpriteRenderer.sprite = awayHappoSprite;
	}

	public void GoalScored() {
		goalsScored++;
		SetHomeText(goalsScored);

		AudioController.Play("football_scoreboard_player", transform.position, transform, 1f, 0f, 0f);
	}

	public void GoalSaved() {
		goalsSaved++;
		SetAwayText(goalsSaved);

		AudioController.Play("football_scoreboard_computer", transform.position, transform, 1f, 0f, 0f);
	}

	private void SetHomeText(int count) {
		// Counts below ten get a leading zero, so 3 shows as "03" and 12 shows as "12".
		string scoreText = count < 10 ? "0" + count.ToString() : count.ToString();
		homeText.text = scoreText;
	}

	private void SetAwayText(int count) {
		string scoreText = count < 10 ? "0" + count.ToString() : count.ToString();
		awayText.text = scoreText;
	}

	public int GetGoalsScored() {
		return goalsScored;
	}

	public int GetGoalsSaved() {
		return goalsSaved;
	}

	/// <summary>
	/// Unity also calls a method with this name when the component is reset in the editor; at
	/// runtime it sets both counts to 0 and both texts to "00".
	/// </summary>
	public void Reset() {
		goalsScored = 0;
		goalsSaved = 0;

		SetHomeText(goalsScored);
		SetAwayText(goalsSaved);
	}
}
