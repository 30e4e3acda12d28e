/*
 * Checks both ways into the range: the startup scene fades, loads TargetRange and removes its own
 * objects, while loading TargetRange directly starts through an AutoStart object that then
 * disappears. Each ends at the handedness question with no logged errors.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartupFadesLoadsTheRangeAndAsksForTheHand()
    {
        Game.Start("Startup");
        Assert.NotNull(GameObject.Find("Frontplane A"));
        Game.Wait(6);
        Assert.Equal("TargetRange", Application.loadedLevelName);
        Assert.Null(GameObject.Find("StartupManager"));
        Assert.Null(GameObject.Find("Startupcamera"));
        Assert.Contains("Right-handed", Game.Texts());
        Assert.True(Game.Any<LeftRightMenu>().isInteractionAllowed);
        Game.NoErrors();
    }

    [Fact]
    public void TheRangeLoadedDirectlyStartsThroughAutoStart()
    {
        Game.Start("TargetRange");
        Game.Wait(3);
        Assert.Null(GameObject.Find("AutoStart"));
        Assert.Contains("Left-handed", Game.Texts());
        Game.NoErrors();
    }
}
