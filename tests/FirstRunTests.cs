using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The handedness question and the how-to-shoot tutorial of a first run.</summary>
public class FirstRunTests
{
    /// <summary>
    /// Follows the overview camera's player position script to the archer's bow object, whose child
    /// Bow is active for right-handed play and BowLeft for left-handed, as the tests check.
    /// </summary>
    static GameObject PlayerBow() => Game.Any<OverviewCameraScript>().playerPositionScript.archer.bowGO;

    [Fact]
    public void ChoosingLeftHandedSavesItAndTheNextStartShowsTheTutorial()
    {
        Game.Start("TargetRange", RuntimePlatform.WindowsPlayer);
        Game.Wait(0.6f);
        var menu = Game.Any<LeftRightMenu>();
        var boards = menu.GetComponentsInChildren<CommandMenuBoard>();
        // Sliding in, the command boards still folded on their hinges: not ready yet.
        Assert.Equal("SlidingIn", Game.Field(menu, "state").ToString());
        // A non-zero angle means a board is still folded.
        Assert.All(boards, b => Assert.NotEqual(0f, b.angle));
        Game.Wait(2.5f);
        // About 3.1 s after start the menu has settled, its state enum reading Shown.
        Assert.Equal("Shown", Game.Field(menu, "state").ToString());
        Assert.All(boards, b => Assert.Equal(0f, b.angle));
        // Game.Texts lists the visible texts, here the question and the two answers in order.
        Assert.Equal(new[] { "Are you left- or right-handed?", "Left-handed", "Right-handed" }, Game.Texts());

        Game.Do("click Left-handed", "wait 2");
        // The destroyed menu tests false through the engine object's bool conversion.
        Assert.False(menu);
        Assert.False(ConfigurationManager.Instance.isRightHanded);
        Assert.True(ConfigurationManager.Instance.askedHandedness);
        Assert.False(PlayerBow().transform.Find("Bow").gameObject.activeSelf);
        Assert.True(PlayerBow().transform.Find("BowLeft").gameObject.activeSelf);
        // Answering the question brings up the tutorial menu at once.
        Assert.NotNull(Game.Any<ShowHowToShootMenu>());

        // The choice is kept; a new start asks no more and goes to the tutorial of the left hand.
        Game.Restart("TargetRange", RuntimePlatform.WindowsPlayer);
        Game.Wait(3);
        Assert.Null(Game.Any<LeftRightMenu>());
        Assert.Contains("Ok", Game.Texts());
        // The tutorial's first clip for the left hand is ShootingL1.
        Assert.Equal("ShootingL1", ((Material)Game.Field(Game.Any<VideoMenuBoard>(), "videoMaterial")).mainTexture.name);
        Assert.True(PlayerBow().transform.Find("BowLeft").gameObject.activeSelf);
        Game.NoErrors();
    }

    [Fact]
    public void TheTutorialPlaysTheClipsOfTheHandAndOkStartsTheFirstRound()
    {
        Game.Start("TargetRange", RuntimePlatform.WindowsPlayer);
        Game.Do("wait 3", "click Right-handed", "wait 2");
        var video = Game.Any<VideoMenuBoard>();
        var material = (Material)Game.Field(video, "videoMaterial");
        // Shooting1 and Shooting2 are 256 x 256 (4 rows of 4 frames), the last clip, Shooting3, 256 x 512.
        Assert.Equal(64, Game.Field(video, "totalNumberOfFrames"));
        int frame = (int)Game.Field(video, "videoFrameIndex");
        while ((int)Game.Field(video, "videoFrameIndex") == frame) EngineHost.Step();
        frame++;
        Assert.Equal("Shooting1", material.mainTexture.name);
        // The screen's aspect (0.081 / 0.144) cuts a middle band of each square frame.
        Assert.Equal(frame % 4 * 0.25f, material.mainTextureOffset.x, 4);
        // Frame/4 is an integer division giving the row; the band is 0.5625 of a frame high,
        // leaving (1 − 0.5625) / 2 = 0.21875 above it. Rows run from the top while UVs run from
        // the bottom: frame 1 gives 1 − (1 − 0.21875 + 0) / 4 ≈ 0.8047.
        Assert.Equal(1 - (1 - 0.4375f * 0.5f + frame / 4) / 4f, material.mainTextureOffset.y, 4);
        // One column wide (0.25) and the band's share of one row high, 0.5625 / 4 = 0.140625.
        Assert.Equal(new Vector2(0.25f, 0.5625f / 4), material.mainTextureScale);
        // Still the same frame 0.1 s after the switch and the next one by 0.15 s, which brackets a
        // frame period of about 0.1 s.
        Game.Wait(0.1f);
        Assert.Equal(frame, (int)Game.Field(video, "videoFrameIndex"));
        Game.Wait(0.05f);
        Assert.Equal(frame + 1, (int)Game.Field(video, "videoFrameIndex"));

        // Through all three clips and round again, a frame each 0.1 s.
        var seen = new System.Collections.Generic.List<string>();
        // 64 waits of 0.1167 s make about 7.47 s, more than the 6.4 s for 64 frames, so the clips
        // wrap round to Shooting1; each name is recorded once when it changes.
        for (int i = 0; i < 64; i++)
        {
            if (seen.LastOrDefault() != material.mainTexture.name) seen.Add(material.mainTexture.name);
            Game.Wait(0.1167f);
        }
        Assert.Equal(new[] { "Shooting1", "Shooting2", "Shooting3", "Shooting1" }, seen);
        Game.NoErrors();
        Assert.Contains("Hold the bow with one finger. Draw the arrow back with a second finger, then let go.", Game.Texts());

        // Ok saves hasShownTutorial, removes the tutorial and spawns a Flyover copy, its name
        // ending in "(Clone)".
        Game.Do("click Ok", "wait 2");
        Assert.True(ConfigurationManager.Instance.hasShownTutorial);
        Assert.Null(Game.Any<ShowHowToShootMenu>());
        Assert.Contains(Object.FindObjectsOfType(typeof(Flyover)), f => f.name.EndsWith("(Clone)"));
        Assert.True(PlayerBow().transform.Find("Bow").gameObject.activeSelf);

        // A returning player gets the main menu, no question.
        Game.Restart("TargetRange", RuntimePlatform.WindowsPlayer);
        Game.Wait(3);
        Assert.Null(Game.Any<LeftRightMenu>());
        Assert.Null(Game.Any<ShowHowToShootMenu>());
        Assert.Contains("Start", Game.Texts());
        Game.NoErrors();
    }

    /// <summary>
    /// Placed on the menu camera, it counts the renders during which the menu light is on, since
    /// OnPreRender runs just before that camera draws.
    /// </summary>
    class LightProbe : MonoBehaviour
    {
        public GameObject menuLight;
        public int litFrames;
        void OnPreRender() { if (menuLight.activeSelf) litFrames++; }
    }

    [Fact]
    public void TheMenuLightIsOnOnlyWhileTheMenuCameraRendersOutsideTheEditorAndTurnsAgainstThePivot()
    {
        Game.Start("TargetRange", RuntimePlatform.WindowsPlayer);
        Game.Wait(3);
        var menu = Game.Any<LeftRightMenu>();
        var light = menu.transform.Find("MenuLight").gameObject;
        var probe = menu.transform.Find("CameraPivot/Camera").gameObject.AddComponent<LightProbe>();
        probe.menuLight = light;
        Game.Wait(0.5f);
        // Read between frames the light is off, yet the probe found it on for 30 renders in the
        // 0.5 s.
        Assert.False(light.activeSelf);
        Assert.Equal(30, probe.litFrames);

        // In the editor the light stays on; a middle-button drag turns the pivot and the light
        // three times as far the other way.
        Game.Start("TargetRange", RuntimePlatform.WindowsEditor);
        Game.Wait(4);
        menu = Game.Any<LeftRightMenu>();
        var lightTransform = menu.transform.Find("MenuLight");
        var pivot = menu.transform.Find("CameraPivot");
        // The mouse starts at the centre of the 1280 x 720 screen; button 2 is the middle button.
        EngineHost.SetMousePosition(640, 360);
        EngineHost.SetMouseButton(2, true);
        // The drag runs 360 pixels to the right.
        Game.Do("move 640 360", "move 1000 360", "wait 1");
        Assert.True(lightTransform.gameObject.activeSelf);
        float pivotYaw = pivot.localEulerAngles.y;
        Assert.InRange(pivotYaw, 183f, 190f);
        // Worked case: a pivot yaw of 186 gives 180 − 3·(180 − 186) = 198 for the light, checked
        // to one decimal.
        Assert.Equal(180 - 3 * (180 - pivotYaw), lightTransform.localEulerAngles.y, 1);
        Game.NoErrors();
    }

    [Fact]
    public void TheWebPlayerAsksNothingAndStartsTheGame()
    {
        Game.Start("TargetRange", RuntimePlatform.WindowsWebPlayer);
        Game.Wait(3);
        Assert.Null(Game.Any<LeftRightMenu>());
        Assert.Null(Game.Any<ShowHowToShootMenu>());
        // Even without the question or the tutorial, the web player records that the game has been
        // played.
        Assert.True(ConfigurationManager.Instance.hasPlayedAtLeastOnce);
        Game.NoErrors();
    }
}
