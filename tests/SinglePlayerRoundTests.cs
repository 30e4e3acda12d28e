using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A single-player round on the near range, from the main menu to the score menu.</summary>
public class SinglePlayerRoundTests
{
    /// <summary>A returning player (hand and tutorial done) at the main menu, who starts a near round and skips the flyover.</summary>
    static void StartNearRound(RuntimePlatform platform, int best = 0)
    {
        Game.Start();
        Game.Do("wait 3", "click Right-handed", "wait 4", "click Ok", "wait 2");
        ConfigurationManager.Instance.targetRangeShortScore = best;
        Game.Restart("TargetRange", platform);
        Game.Do("wait 4", "click Near", "wait 1", "click Start", "wait 1", "click 640 360", "wait 3");
    }

    static int ArrowIcons() => ((List<GameObject>)Game.Field(Singletons.ingameMenu, "arrowIcons")).Count(icon => icon.activeSelf);

    static bool Playing(string path) => GameObject.Find(path).GetComponent<AudioSource>().isPlaying;

    [Fact]
    public void NineClickShotsAtTheBullseyeEndInANewHighScoreThatIsSaved()
    {
        StartNearRound(RuntimePlatform.WindowsEditor);
        Assert.Contains("0", Game.Texts());
        Assert.Equal(9, ArrowIcons());

        Game.Do("click CenterTarget", "wait 0.4");
        Assert.Contains(Game.log, l => l.Contains("ring: 11"));
        Assert.Contains("11!", Game.Texts());
        Assert.True(Playing("Target Near/BullseyeSound"));
        Assert.Equal(11, Singletons.player.score);
        for (int i = 0; i < 8; i++)
            Game.Do("click 640 360", "wait 0.4", "click CenterTarget", "wait 0.4");
        Game.Do("click 640 360", "wait 3");
        Assert.Equal(9, Game.log.Count(l => l.Contains("ring: 11 score:  11")));
        Assert.Contains("New high score!", Game.Texts());
        Assert.Contains("You scored 99 points! Your best was 0.", Game.Texts());

        Game.Do("click Play again", "wait 3");
        Assert.Contains("0", Game.Texts());
        Assert.Equal(9, ArrowIcons());
        Game.NoErrors();
        Game.Restart();
        Assert.Equal(99, ConfigurationManager.Instance.targetRangeShortScore);
    }

    [Fact]
    public void OnTheStandaloneOnlyADrawnShotFires()
    {
        StartNearRound(RuntimePlatform.WindowsPlayer);
        // A click without a drag is the editor's shot: here the arrow is not drawn and nothing flies.
        Game.Do("click CenterTarget", "wait 1");
        Assert.DoesNotContain(Game.log, l => l.Contains("Shoot"));
        Assert.Equal(9, ArrowIcons());
        // Mouse down at the bullseye, drag down to draw; a right click puts the bow down, a release shoots.
        Game.Do("down CenterTarget", "move 640 300", "rightclick", "up", "wait 0.5");
        Assert.DoesNotContain(Game.log, l => l.Contains("Shoot"));
        Game.Do("down CenterTarget", "move 640 300", "move 640 250", "move 640 200", "move 640 130", "wait 0.3", "up", "wait 0.7");
        Assert.Equal(1, Game.log.Count(l => l.Contains("ring: 11 score:  11")));
        Assert.Equal((11, 8), (Singletons.player.score, ArrowIcons()));
        Game.NoErrors();
    }

    [Fact]
    public void GroundHitsAndArrowsFlownTooFarScoreNothingAndTheOldBestStays()
    {
        StartNearRound(RuntimePlatform.WindowsEditor, 50);
        // A fast full draw aimed high: past 110 units the arrow is gone, and the camera returns.
        Game.Do("down 640 600", "move 640 400", "move 640 200", "move 640 20", "up", "wait 2");
        Assert.Contains("Player.OnArrowEvent:FlewTooFar", Game.log);
        Game.Do("click 640 200", "wait 0.2");
        Assert.Contains(Game.log, l => l.Contains("arrow hit Ground"));
        ArrowControls stuck = Game.Any<ArrowControls>();
        Assert.Equal(ArrowControls.EState.Stuck, stuck.State);
        Assert.True(stuck.transform.Find("HitGrassSound").audio.isPlaying);
        Game.Do("wait 1");
        Assert.True(stuck == null);
        for (int i = 0; i < 7; i++)
            Game.Do("click 640 200", "wait 1.2");
        Game.Do("wait 3");
        Assert.Contains("Round complete", Game.Texts());
        Assert.Contains("You scored 0 points. Your best is 50.", Game.Texts());
        Assert.Equal(50, ConfigurationManager.Instance.targetRangeShortScore);

        Game.Do("click Main menu", "wait 4");
        Assert.Contains("Start", Game.Texts());
        Assert.DoesNotContain(Object.FindObjectsOfType(typeof(ArrowControls)).Cast<ArrowControls>(), a => a.State != ArrowControls.EState.Loaded);
        Game.NoErrors();
    }

    [Fact]
    public void TheBullseyeScoresItsRingsFromTheTextureCoordinateAndNothingFromBehind()
    {
        Game.Start();
        Game.Do("wait 3", "click Right-handed", "wait 4", "click Ok", "wait 2");
        BullseyeTarget target = Game.Find<BullseyeTarget>("Target Near");
        int Score(float offset, float dir)
        {
            Physics.Raycast(new Vector3(offset, 1.5f, 10 - 5 * dir), Vector3.forward * dir, out RaycastHit hit);
            target.OnDirectArrowHit(hit, 70, Vector3.forward * dir, Singletons.player, out int score);
            return score;
        }
        // A 2-unit face and a 1024-pixel texture: ring edges at 30, 62, 124 ... 611 pixels, 1024 pixels a unit.
        Assert.Equal(new[] { 11, 10, 10, 9, 2, 1, 0 },
            new[] { 0.029f, 0.031f, 0.06f, 0.064f, 0.545f, 0.59f, 0.6f }.Select(d => Score(d, 1)));
        Assert.Equal(0, Score(0, -1));
        Assert.Equal(new[] { 11, 10, 10, 9, 2, 1 }.Sum(), Singletons.player.score);
        Game.NoErrors();
    }
}
