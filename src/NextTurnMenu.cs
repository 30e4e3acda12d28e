/*
 * Between-turn menu with a small title board, a medium score board and an Ok command board, built
 * in Awake, which forwards Unity's callbacks to the Menu base. SetTexts needs Awake to have run
 * first.
 */
using UnityEngine;

public class NextTurnMenu : Menu
{
    private StaticMenuBoard titleBoard;
    private StaticMenuBoard scoreBoard;

    private void Awake()
    {

        MenuAwake();

        gameObject.name = "Next Turn Menu";

        titleBoard = AddStaticMenuBoard(IconType.None, "Title", Size.Small);
        scoreBoard = AddStaticMenuBoard(IconType.None, "Score", Size.Medium);
        AddCommandMenuBoard(IconType.Ok, Command.Ok);
    }

    private void FixedUpdate() {
        MenuFixedUpdate();
    }

    public void SetTexts( string titleText, string scoreText )
    {
        titleBoard.SetText(titleText);
        scoreBoard.SetText(scoreText);
    }
    
    private void Update() {
        MenuUpdate();
    }
}
