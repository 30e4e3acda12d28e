/*
 * Asks which hand the player uses, with a question board and two command boards. On finish it
 * stores the choice as right-handed or not, marks the question as asked and raises the
 * configuration-changed event before the base finish.
 */
using UnityEngine;

public class LeftRightMenu : Menu
{
    void Awake()
    {
        MenuAwake();

        gameObject.name = "Left-Right Menu";

        AddStaticMenuBoard(IconType.Question, "LeftOrRight", Size.Small);
        AddCommandMenuBoard(IconType.LeftHanded, Command.LeftHanded);
        AddCommandMenuBoard(IconType.RightHanded, Command.RightHanded);
    }

    protected override void Finish()
    {
        ConfigurationManager.Instance.isRightHanded = (chosenCommand == Command.RightHanded);
        ConfigurationManager.Instance.askedHandedness = true;
        ConfigurationManager.Instance.SendOnConfigurationChangedEvent();

        base.Finish();
    }

    void FixedUpdate()
    {
        MenuFixedUpdate();
    }

	void Update()
	{
        MenuUpdate();
	}
}
