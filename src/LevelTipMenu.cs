/*
 * Shows a tip on a medium board above an Ok board. SetText writes into that board, so it needs
 * Awake to have run first.
 */
using UnityEngine;

public class LevelTipMenu : Menu
{
    private StaticMenuBoard tipBoard;

    void Awake()
    {
        MenuAwake();
        gameObject.name = "Level Tip Menu";
        tipBoard = AddStaticMenuBoard(IconType.None, null, Size.Medium);
        AddCommandMenuBoard(IconType.Ok, Command.Ok);
    }

    void FixedUpdate()
    {
        MenuFixedUpdate();
    }

    public void SetText(string tipText)
    {
        tipBoard.SetText(tipText);
    }

    void Update()
    {
        MenuUpdate();
    }
}
