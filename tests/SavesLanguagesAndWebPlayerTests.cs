/*
 * Checks what the game keeps across a restart and how it talks to a web page, driving play through
 * scripted input with Game.Do. Desktop runs keep settings and scores in an encrypted configuration
 * file that is read back after Game.Restart. The web player writes no file and uses PlayerPrefs
 * instead, and it submits a score only after the page's callback. One test writes an older-format
 * save by hand to see missing keys fall back to defaults, and one compares menu text and scale
 * across system languages.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SavesLanguagesAndWebPlayerTests
{
    const RuntimePlatform Web = RuntimePlatform.WindowsWebPlayer;
    const string Hint1 = "gui: Click in the scene and drag downwards to draw the bow. Release to shoot.";
    const string Hint2 = "gui: When the bow is drawn, you can also adjust it with the WASD keys.";

    /// <summary>
    /// Matches whole lines exactly, so each hint constant carries its "gui: " prefix as well as the
    /// full text.
    /// </summary>
    static bool Shows(string line) => Program.OnScreen().Contains(line);

    /// <summary>A drawn shot at the near target as the web player's view sees it.</summary>
    static void DragShot() => Game.Do("down 640 570", "move 640 562", "move 640 320", "wait 0.3", "up");

    /// <summary>Click-shots (editor) or drawn shots (web player) at the near target, each watched back.</summary>
    static void Shoot(int arrows, bool drag)
    {
        for (int i = 0; i < arrows; i++)
        {
            if (drag) DragShot();
            else Game.Do("click CenterTarget");
            // Drawn shots get 4 s each and clicks 3 s, so each arrow lands before the next one
            // starts.
            Game.Wait(drag ? 4 : 3);
        }
        Game.Wait(2);
    }

    [Fact]
    public void ASettingAndABestScoreSurviveARestartThroughTheEncryptedFile()
    {
        Game.Start();
        Game.Do("wait 3", "click Right-handed", "wait 3", "click Ok", "wait 3", "click 640 360", "wait 3",
                "click SettingsButton", "wait 3", "click \"Sound on\"", "wait 1", "click Resume", "wait 3");
        // Nine shots end the round, so the high-score text is already showing.
        Shoot(9, false);
        Assert.Contains("New high score!", Game.Texts());
        int best = ConfigurationManager.Instance.targetRangeShortScore;
        Assert.True(best > 0);
        // Latin1 maps each byte to one char, so the raw file can be searched for a key name.
        // "sound" not appearing shows that keys are not stored in clear.
        string raw = File.ReadAllText(Path.Combine(Game.data, "configuration.dat"), System.Text.Encoding.Latin1);
        Assert.DoesNotContain("sound", raw);
        // Desktop runs make no page calls.
        Assert.DoesNotContain(Game.log, l => l.StartsWith("Application.External"));

        Game.Restart();
        Game.Wait(3);
        Assert.Contains("Start", Game.Texts());          // a returning player gets the main menu
        Assert.False(ConfigurationManager.Instance.sound);
        Assert.Equal(best, ConfigurationManager.Instance.targetRangeShortScore);
        Game.NoErrors();
    }

    [Fact]
    public void DefaultsWithoutAFileAndAnOldSaveKeepsTheLevelTipDefault()
    {
        // Android starts with vibration on, while the desktop start below has it off among its
        // defaults.
        Game.Start(platform: RuntimePlatform.Android);
        Game.Wait(1);
        Assert.True(ConfigurationManager.Instance.vibrate);
        Game.Start();
        Game.Wait(1);
        ConfigurationManager c = ConfigurationManager.Instance;
        Assert.True(!c.vibrate && c.sound && c.music && c.isRightHanded && !c.hasPlayedAtLeastOnce && c.targetRangeShortScore == 0);
        Assert.False(File.Exists(Path.Combine(Game.data, "configuration.dat")));

        // A save of format 1 has no level-tip key.
        var settings = new ES2Settings { encrypt = true, encryptionPassword = "<ENCRYPTION_PASSWORD>" };
        // ES2 addresses each value as the file path plus "?tag=" and a key, so all these values go
        // into one file.
        string tag = Game.data + "/configuration.dat?tag=";
        // Version 1 marks the save as the older format; the current format is 2.
        ES2.Save(1, tag + "version", settings);
        foreach (string key in new[] { "hasShownTutorial", "isRightHanded", "askedHandedness", "hasPlayedAtLeastOnce", "vibrate", "sound", "music" })
            ES2.Save(true, tag + key, settings);
        // Scores get 40 and the chosen range gets 3, so the two can be told apart.
        foreach (string key in new[] { "shortScore", "midScore", "farScore", "farWindScore", "targetRangeRange" })
            ES2.Save(key == "targetRangeRange" ? 3 : 40, tag + key, settings);
        Game.Restart();
        Game.Wait(3);
        c = ConfigurationManager.Instance;
        // The level-tip key is missing from the old save, so it falls back to false.
        Assert.False(c.hasShownLevelTip_TargetRangeFarWithWind);
        Assert.True(c.vibrate && c.hasPlayedAtLeastOnce);
        Assert.Equal(40, c.targetRangeFarWindScore);
        Assert.Equal(3, c.targetRangeRange);
        Assert.Contains("Players", Game.Texts());
        Game.NoErrors();
    }

    [Fact]
    public void TheWebPlayerShowsTheHintsSendsNothingBeforeTheApiAndKeepsPlayerPrefs()
    {
        Game.Start(platform: Web);
        Game.Wait(3);
        // The web start asks the page to set up its API and names a callback for it.
        Assert.Contains("Application.ExternalEval: if(typeof(kongregateUnitySupport) != 'undefined'){kongregateUnitySupport.initAPI('Kongregate', 'OnKongregateAPILoaded');};", Game.log);
        Assert.DoesNotContain("Right-handed", Game.Texts());
        Assert.True(Shows(Hint1));
        Game.Do("click 640 360", "wait 3");
        Quaternion view = Camera.main.transform.rotation;
        // A mouse move far to the right without a button pressed must not turn the view.
        Game.Do("move 1200 360", "wait 1");
        Assert.Equal(view, Camera.main.transform.rotation);   // the view does not turn sideways
        DragShot();
        Assert.False(Shows(Hint1));
        Game.Wait(4);
        Assert.True(Shows(Hint2));
        Assert.True(ConfigurationManager.Instance.hasShownTutorial);
        Game.Wait(1);
        Shoot(8, true);
        Assert.Contains("Play again", Game.Texts());
        int best = ConfigurationManager.Instance.targetRangeShortScore;
        // Nothing is submitted before the page's callback, and no file is written because the web
        // player saves to PlayerPrefs.
        Assert.DoesNotContain(Game.log, l => l.StartsWith("Application.ExternalCall"));
        Assert.False(File.Exists(Path.Combine(Game.data, "configuration.dat")));

        Game.Restart(platform: Web);
        Game.Wait(3);
        Assert.Contains("Start", Game.Texts());
        Assert.Equal(best, ConfigurationManager.Instance.targetRangeShortScore);
        Assert.Equal(new[] { 2, best }, new[] { PlayerPrefs.GetInt("version"), PlayerPrefs.GetInt("shortScore") });
        Assert.False(Shows(Hint1));
        Game.Do("click Studio", "wait 2");
        Assert.Contains(Game.log, l => l.StartsWith("Application.OpenURL: https://play.google.com/store/apps/"));
        Game.NoErrors();
    }

    [Fact]
    public void AfterThePageCallbackANewBestIsSubmitted()
    {
        Game.Start(platform: Web);
        Game.Wait(1);
        // This old best means that any score above 20 is a new best to submit.
        ConfigurationManager.Instance.targetRangeShortScore = 20;   // the old best, set before the page answers
        // The callback carries the user id and name separated by a bar, and the game then logs
        // them.
        Game.Do("send Kongregate OnKongregateAPILoaded 4711|archer");
        Assert.Contains("Kongregate authenticated. User id: 4711 username: archer", Game.log);
        Game.Do("wait 2", "click 640 360", "wait 3");
        Shoot(9, true);
        int best = ConfigurationManager.Instance.targetRangeShortScore;
        Assert.True(best > 20);
        // Exactly one submission is made: the new best, under the range's stat name.
        Assert.Equal(new[] { "Application.ExternalCall: kongregate.stats.submit(Short Range, " + best + ")" },
            Game.log.Where(l => l.StartsWith("Application.ExternalCall")));
        Game.NoErrors();
    }

    /// <summary>
    /// X scale of the first TextMesh with exactly this text; First throws if no such TextMesh
    /// exists.
    /// </summary>
    static float TextScale(string text) => Object.FindObjectsOfType(typeof(TextMesh)).Cast<TextMesh>()
        .First(t => t.text == text).transform.localScale.x;

    [Fact]
    public void TheLanguageColumnElseEnglishAndGermanShrinksAndSwapsTheMenuTexts()
    {
        // French has no column of its own, so the English texts are used and serve as the
        // reference.
        Game.Start(language: SystemLanguage.French);
        Game.Wait(3);
        Assert.Contains("Right-handed", Game.Texts());
        float english = TextScale("Are you left-\nor right-handed?");

        Game.Start(language: SystemLanguage.German);
        Game.Wait(3);
        Assert.Contains("Rechtshänder", Game.Texts());
        // German menu text is scaled to 90 % of the English.
        Assert.Equal(0.9f * english, TextScale("Bist du Links-\noder Rechtshänder?"), 6);
        Game.Do("click Rechtshänder", "wait 3", "click Ok", "wait 2");
        Game.Restart(language: SystemLanguage.German);
        Game.Wait(3);
        var texts = Game.Texts();
        Assert.Contains("Los!", texts);
        Assert.Contains("Spieler", texts);
        Assert.DoesNotContain("Start", texts);
        Game.NoErrors();
    }
}
