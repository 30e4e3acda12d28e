/*
 * Shows a result screen. The title and score boards are created in Awake, along with Play Again
 * and Main Menu commands. SetTexts fills in the two boards.
 */
using UnityEngine;

public class ScoreMenu : Menu {
	StaticMenuBoard titleBoard;
	StaticMenuBoard scoreBoard;
	
	#region AppDelegate methods
	
	private void Awake() {
		MenuAwake();
		
		name = "Score Menu";
		
		titleBoard = AddStaticMenuBoard(IconType.None, "Title", Size.Small);
		scoreBoard = AddStaticMenuBoard(IconType.None, "Score", Size.Medium);
		AddCommandMenuBoard(IconType.Restart, Command.PlayAgain);
		AddCommandMenuBoard(IconType.Menu, Command.MainMenu);
	}
	
	void FixedUpdate() {
		MenuFixedUpdate();
	}
	
	#endregion
	
	/// <summary>
	/// The boards exist only after Awake, so this must not run before it.
	/// </summary>
	public void SetTexts(string titleText, string scoreText) {
		titleBoard.SetText(titleText);
		scoreBoard.SetText(scoreText);
	}
	
	void Update() {
		MenuUpdate();
	}
}
