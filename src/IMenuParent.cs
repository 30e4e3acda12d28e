/// <summary>
/// Whatever opens a child menu and takes control back when that menu is done with it: the game
/// manager, a menu opening a sub menu, or the in-game menu. Menu calls it through its menuParent.
/// </summary>
public interface IMenuParent
{
	/// <summary>
	/// The child menu slid out after the player chose this command on it (Ok, Resume, Back,
	/// LeftHanded, RightHanded, Restart, PlayAgain).
	/// </summary>
	void OnChildMenuFinished(Menu.Command chosenCommand);

	/// <summary>
	/// The child menu was left for the main menu with its MainMenu command.
	/// </summary>
	void OnChildMenuQuit();
}
