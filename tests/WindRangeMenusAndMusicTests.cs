/*
 * Plays through the wind range, the pause, settings and quit menus, the music and slow motion,
 * checking camera, audio and saved settings along the way. AtMainMenu builds one returning-player
 * data folder on first use, then copies its files into a new temporary folder for each test and
 * starts the game there. Play, Tap and TapObject turn a step into mouse or finger input. Ready,
 * Game.Until and Playing wait on the game's own state rather than on fixed delays. Songs reads
 * music sources 1 and 2 to see which clips sound during a cross-fade.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The wind range, the in-game menu, the quit confirmation and the music.</summary>
public class WindRangeMenusAndMusicTests
{
    /// <summary>
    /// Data folder of the first game that AtMainMenu starts. Because it is static, it serves as the
    /// template for every later test in the process.
    /// </summary>
    static string returning;
    const RuntimePlatform Editor = RuntimePlatform.WindowsEditor, Android = RuntimePlatform.Android;

    /// <summary>A returning player (handedness, tutorial and a first game behind them) at the main menu.</summary>
    static void AtMainMenu(RuntimePlatform platform = Editor)
    {
        // Only the first call builds the template, marking handedness, tutorial and first game as
        // done.
        if (returning == null)
        {
            Game.Start();
            var c = ConfigurationManager.Instance;
            c.askedHandedness = c.hasShownTutorial = c.hasPlayedAtLeastOnce = true;
            returning = Game.data;
        }
        // A new GUID folder for each call keeps each test's saves apart from the others.
        string data = Path.Combine(Path.GetTempPath(), "archery-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        foreach (string file in Directory.GetFiles(returning)) File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
        Game.Start(platform: platform, dataFolder: data);
        // Waits until the menu accepts input rather than for a fixed delay.
        Ready<MainMenu>();
    }

    /// <summary>The controls are free and the in-game menu is there (the camera is back from any arrow).</summary>
    static bool Playing() => !Singletons.guiManager.areControlsFrozen && GameObject.Find("PauseButton");

    /// <summary>Waits until the menu takes taps.</summary>
    static void Ready<T>() where T : Menu => Game.Until(() => Game.Any<T>() && Game.Any<T>().isInteractionAllowed);

    /// <summary>Pushes the start board, cancels the flyover and waits for the zoom to the archer.</summary>
    static void Play()
    {
        // The centre click waits until the main camera is Camera 1, so it lands once that camera
        // is in charge.
        Game.Do("click StartBoard");
        Game.Until(() => Camera.main.name == "Camera 1");
        Game.Do("click 640 360");
        Game.Until(Playing);
    }

    /// <summary>Taps a visible text with finger 0, as on a phone.</summary>
    static void Tap(string text)
    {
        // Screen lines look like "text: Start  (640 360)". The prefix and the two spaces keep a
        // longer label with the same start from matching.
        string line = Program.OnScreen().First(l => l.StartsWith("text: " + text + "  ("));
        // Cuts after the last '(' and drops the ')', so that line gives "640" and "360".
        string[] xy = line.Substring(line.LastIndexOf('(') + 1).TrimEnd(')').Split(' ');
        Game.Do($"finger 0 down {xy[0]} {xy[1]}", $"finger 0 up {xy[0]} {xy[1]}");
    }

    /// <summary>Taps an object of the in-game menu with finger 0.</summary>
    static void TapObject(string name)
    {
        // In-game menu objects are projected with the menu's own camera, not the main one.
        Camera camera = GameObject.Find("Ingame Menu(Clone)").transform.Find("CameraPivot/Camera").camera;
        Vector3 p = camera.WorldToScreenPoint(GameObject.Find(name).transform.position);
        // Invariant formatting writes a dot as the decimal separator in any culture.
        string xy = FormattableString.Invariant($"{p.x} {p.y}");
        Game.Do("finger 0 down " + xy, "finger 0 up " + xy);
    }

    /// <summary>
    /// Sources 1 and 2 are the two players that the music cross-fades between.
    /// </summary>
    static AudioSource Music(int i) => Game.Find<MusicManager>("MusicManager").transform.Find("Source " + i).GetComponent<AudioSource>();

    const string Vibrated = "Handheld.Vibrate: the device vibrates";

    /// <summary>
    /// A disabled or stopped source counts as "-", which Songs leaves out.
    /// </summary>
    static string Clip(AudioSource a) => a.gameObject.activeInHierarchy && a.isPlaying ? a.clip.name : "-";

    /// <summary>The clips playing, by source.</summary>
    static string Songs() => string.Join("|", new[] { Clip(Music(1)), Clip(Music(2)) }.Where(n => n != "-"));

    static float Angle(string path) => GameObject.Find(path).transform.localEulerAngles.y;

    [Fact]
    public void TheWindRangeShowsItsTipThenReversesTheWindEachRoundAndDriftsTheArrow()
    {
        AtMainMenu();
        Game.Do("click Far + wind", "click StartBoard");
        Ready<LevelTipMenu>();
        Assert.Contains("On this range the wind blows and changes every round. Watch the weather vane and aim into the wind.", Game.Texts());
        Game.Do("click Ok", "wait 2");
        float y = Camera.main.transform.position.y;
        Assert.True(y > 20);
        // At 0.0005 per unit of height, a camera 30 units up gives a fog density of 0.015.
        Assert.Equal(y * 0.0005f, RenderSettings.fogDensity, 3);        // the flyover's height thickens the fog
        Game.Do("click 640 360");
        Game.Until(Playing);
        Assert.Equal(0.005f, RenderSettings.fogDensity, 5);             // the level's own fog at the archer

        var game = Game.Any<TargetRangeGame>();
        Game.Do("click Target Far", "wait 0.5");
        Assert.InRange(game.windStrength, -5f, -0.1f);                  // from no wind the first blows negative
        // Exactly one arrow is in flight half a second after the shot.
        var arrow = UnityEngine.Object.FindObjectsOfType(typeof(ArrowControls)).Cast<ArrowControls>().Single(a => a.State == ArrowControls.EState.Flying);
        Assert.True(arrow.transform.position.x < -0.05f);               // drifts with the wind, across the range

        Game.Until(Playing);
        Game.Do("click PauseButton");
        Ready<PauseMenu>();
        // Restart begins a new round, which turns the wind and the vane.
        Game.Do("click Restart");
        var vaneSound = GameObject.Find("WeatherVane/RoosterArrow").GetComponent<AudioSource>();
        int turnSounds = 0;
        // Steps 360 frames by hand and counts each change of the source's start time, read by
        // reflection, as a new play of the vane sound.
        for (int frame = 0; frame < 360; frame++)
        {
            object started = Game.Field(vaneSound, "m_StartRealtime");
            EngineHost.Step();
            if (!started.Equals(Game.Field(vaneSound, "m_StartRealtime"))) turnSounds++;
        }
        Assert.InRange(turnSounds, 1, 2);                               // as the rooster passes 90 degrees
        float second = game.windStrength;
        // The next round's wind blows the other way, with a strength of 2 to 5.
        Assert.InRange(second, 2f, 5f);
        Assert.Contains("new wind: " + second, Game.log);
        Assert.Equal(270f, Angle("WindZone"), 1);                       // turned round from its 90
        Assert.InRange(Angle("WeatherVane/RoosterArrow"), 10f, 260f);   // the rooster turns round with the wind
        Assert.NotEqual(0f, Angle("WeatherVane/Cups"));
        var windSound = game.transform.Find("WindSound").GetComponent<AudioSource>();
        Assert.True(windSound.isPlaying);
        // Volume is 0.7 × strength / 5, so a wind of 4 gives 0.56, with 0.02 allowed either way.
        Assert.InRange(windSound.volume, 0.7f * second / 5f - 0.02f, 0.7f * second / 5f + 0.02f); // as strong as the wind

        Game.Restart();                                                 // the range stays chosen, the tip is not shown again
        Ready<MainMenu>();
        Game.Do("click StartBoard");
        Game.Until(() => Camera.main.name == "Camera 1");
        Assert.Null(Game.Any<LevelTipMenu>());
        Assert.True(GameObject.Find("WeatherVane"));
        Game.NoErrors();
    }

    [Fact]
    public void WindThatChangesWithTimeTurnsEveryTenSeconds()
    {
        AtMainMenu();
        var game = Game.Any<TargetRangeGame>();
        // The wind type is non-public, so reflection switches the game to wind that changes with
        // time.
        var windType = typeof(GameManager).GetNestedType("WindType", System.Reflection.BindingFlags.NonPublic);
        typeof(GameManager).GetProperty("windType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(game, Enum.Parse(windType, "ChangesWithTime"));
        Game.Wait(9.9f);
        Assert.DoesNotContain(Game.log, l => l.StartsWith("new wind: "));
        // By 15.1 s one change has blown the wind negative; ten seconds later a second change
        // turns it positive.
        Game.Wait(5.2f);
        Assert.InRange(game.windStrength, -5f, -2f);
        Game.Wait(10);
        Assert.InRange(game.windStrength, 2f, 5f);
        Assert.Equal(2, Game.log.Count(l => l.StartsWith("new wind: ")));
    }

    [Fact]
    public void RestartResetsTheRoundAndEachSettingsBoardFlipsItsSavedSetting()
    {
        // Leaves out the floating 11! so that only the menu boards are compared.
        IEnumerable<string> Menu() => Game.Texts().Where(t => t != "11!"); // without the floating score
        AtMainMenu();
        Play();
        // Set directly, as a phone's saved setting would be, so the desktop run still logs the
        // vibration.
        ConfigurationManager.Instance.vibrate = true;                   // as saved on a phone
        Game.Do("click Target Near");
        Game.Until(() => Game.log.Any(l => l.StartsWith("Target hit")));
        Assert.DoesNotContain(Vibrated, Game.log);
        Game.Wait(0.1f);
        Assert.Contains(Vibrated, Game.log);                            // 0.1 s after the hit
        Game.Until(Playing);
        Assert.Equal(new[] { "11!", "11" }, Game.Texts());              // the floating score and the in-game score
        Game.Do("click PauseButton");
        Ready<PauseMenu>();
        Assert.Equal(new[] { "Pause", "Restart", "Main menu", "Resume" }, Menu());
        // Restart puts the score back to 0, leaves no arrow stuck and makes all nine single-player
        // arrows active again.
        Game.Do("click Restart", "wait 3");
        Assert.Equal("0", Game.Find<TextMesh>("CurrentScoreText").text);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType(typeof(ArrowControls)).Cast<ArrowControls>(),
                              x => x.State == ArrowControls.EState.Stuck);
        Assert.Equal(9, UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>()
                            .Count(g => g.name.StartsWith("SinglePlayerArrow") && g.activeInHierarchy));

        Game.Do("click SettingsButton", "wait 3");
        Assert.Equal(new[] { "Settings", "Sound on", "Music on", "Right-handed", "Resume" }, Menu());
        int changes = 0;
        // Counts change events; each of the three boards raises one.
        ConfigurationManager.Instance.OnConfigurationChanged += () => changes++;
        foreach (string board in new[] { "Sound on", "Music on", "Right-handed" })
        {
            Game.Do("click " + board, "wait 0.1");
            Assert.Contains(board, Game.Texts());                       // the first half turns it edge-on
            // After the extra 0.5 s the flip is over, giving the texts checked below.
            Game.Wait(0.5f);
        }
        Assert.Equal(new[] { "Settings", "Sound off", "Music off", "Left-handed", "Resume" }, Menu());
        Assert.Equal(3, changes);
        // Restart reloads the saved settings, so all three flips must have been written.
        Game.Restart();
        var c = ConfigurationManager.Instance;
        Assert.False(c.sound || c.music || c.isRightHanded);
        Game.NoErrors();
    }

    [Fact]
    public void QuitFromTheMainMenuEndsTheProgramAndBackReturns()
    {
        AtMainMenu();
        // Escape at the main menu asks before quitting, and Back returns without ending the
        // program.
        Game.Do("wait 0.5", "key Escape", "wait 3");
        Assert.Equal(new[] { "Do you really want to quit?", "Quit", "Back" }, Game.Texts());
        Game.Do("click Back", "wait 4");
        Assert.Contains("Start", Game.Texts());
        Assert.False(EngineHost.quitRequested);
        // Quit ends the program, which shows in the engine host's flag and in the log.
        Game.Do("key Escape", "wait 3", "click Quit", "wait 2");
        Assert.True(EngineHost.quitRequested);
        Assert.Contains("Application.Quit", Game.log);
        Game.NoErrors();
    }

    [Fact]
    public void MusicCrossFadesBetweenSongsAndPicksTheClipOfTheSettings()
    {
        AtMainMenu();
        Assert.Equal("MainMenuSongBirds", Songs());
        Game.Do("click StartBoard", "wait 1.5");
        Assert.Equal("TargetRangeSongBirds|MainMenuSongBirds", Songs());
        // At 1.5 s into the fade the two volumes sum to 1. A second later source 1 is at full
        // volume and source 2 is switched off.
        Assert.Equal(1f, Music(1).volume + Music(2).volume, 4);        // halfway through the fade
        Assert.InRange(Music(1).volume, 0.1f, 0.9f);
        Game.Wait(1);
        Assert.Equal(1f, Music(1).volume);
        Assert.False(Music(2).gameObject.activeSelf);

        var c = ConfigurationManager.Instance;
        // Music alone drops the birds, sound alone keeps only the birds, neither plays nothing,
        // and both play the full song.
        foreach (var (music, sound, clip) in new[] { (true, false, "TargetRangeSongNoBirds"), (false, true, "BirdSoundsOnly"),
                                                     (false, false, ""), (true, true, "TargetRangeSongBirds") })
        {
            c.music = music; c.sound = sound;
            c.SendOnConfigurationChangedEvent();
            Game.Wait(2);
            Assert.Equal(clip, Songs());
        }
        Game.NoErrors();
    }

    [Fact]
    public void OnAPhoneEscapePausesThePauseMenuQuitsAndVibrationHasABoard()
    {
        AtMainMenu(Android);
        Tap("Start");
        Game.Until(() => Camera.main.name == "Camera 1");
        // On the phone, finger events skip the flyover.
        Game.Do("finger 0 down 640 360", "finger 0 up 640 360");
        Game.Until(Playing);
        TapObject("SettingsButton");
        Ready<SettingsMenu>();
        // Only the phone's settings menu has the vibration board, and it is listed first.
        Assert.Equal(new[] { "Settings", "Vibration off", "Sound on", "Music on", "Right-handed", "Resume" }, Game.Texts());
        // The tap turns vibration on, and the 0.6 s wait lets the board finish its flip.
        Tap("Vibration off");
        Game.Wait(0.6f);
        Assert.True(ConfigurationManager.Instance.vibrate);
        Tap("Resume");
        Game.Until(Playing);
        // On a phone Escape pauses the game, and the pause menu also offers Quit.
        Game.Do("key Escape");
        Ready<PauseMenu>();
        Assert.Equal(new[] { "Pause", "Restart", "Main menu", "Quit", "Resume" }, Game.Texts());
        Tap("Quit");
        Game.Wait(1);
        Assert.True(EngineHost.quitRequested);
        Game.NoErrors();
    }

    [Fact]
    public void OnStandaloneEscapeDoesNothingAndMainMenuLeavesTheRound()
    {
        AtMainMenu(RuntimePlatform.WindowsPlayer);
        // On standalone, Escape opens no quit question at the main menu and no pause menu during
        // play.
        Game.Do("wait 0.5", "key Escape", "wait 1");
        Assert.Null(Game.Any<QuitYesNoMenu>());
        Play();
        Game.Do("key Escape", "wait 1");
        Assert.Null(Game.Any<PauseMenu>());
        Game.Do("click PauseButton");
        Ready<PauseMenu>();
        Assert.DoesNotContain("Quit", Game.Texts());
        Game.Do("click Main menu");
        Ready<MainMenu>();
        Assert.Contains("Start", Game.Texts());
        Assert.Null(GameObject.Find("Target Near"));                    // hidden as the main menu came in
        Game.NoErrors();
    }

    [Fact]
    public void SlowMotionLowersTheMusicSoundOffSilencesEffectsAndASongAskedForWhileAllIsOffStartsLater()
    {
        AtMainMenu();
        Play();
        Game.Do("click Target Near");
        // Holding the right button slows time to 0.1 and sets the music to volume 0.37 and pitch
        // 0.91. Releasing it brings both back to 1.
        EngineHost.SetMouseButton(1, true);                             // the right button slows the flight
        EngineHost.Step();
        Assert.Equal(0.1f, Time.timeScale);
        Assert.Equal(0.37f, Music(1).volume, 4);
        Assert.Equal(0.91f, Music(1).pitch, 4);
        EngineHost.SetMouseButton(1, false);
        EngineHost.Step();
        Assert.Equal(1f, Music(1).volume, 4);
        Assert.Equal(1f, Music(1).pitch, 4);

        var c = ConfigurationManager.Instance;
        // Sound off silences the button press while the music, without birds, plays on.
        c.sound = false;
        c.SendOnConfigurationChangedEvent();
        Game.Until(Playing);
        var press = GameObject.Find("Ingame Menu(Clone)/MenuSlider/MenuSounds/ButtonPress").GetComponent<AudioSource>();
        Game.Do("click PauseButton");
        Assert.False(press.isPlaying);
        Assert.Equal("TargetRangeSongNoBirds", Songs());                // the music plays on
        Ready<PauseMenu>();
        Game.Do("click Resume");
        Game.Until(Playing);
        c.sound = true;
        c.SendOnConfigurationChangedEvent();
        Game.Do("click PauseButton");
        Assert.True(press.isPlaying);

        // With both off, the main menu plays nothing. Turning music back on starts its song
        // without birds within 2 s.
        c.music = c.sound = false;
        c.SendOnConfigurationChangedEvent();
        Ready<PauseMenu>();
        Game.Do("click Main menu");
        Ready<MainMenu>();
        Assert.Equal("", Songs());
        c.music = true;
        c.SendOnConfigurationChangedEvent();
        Game.Wait(2);
        Assert.Equal("MainMenuSongNoBirds", Songs());
        Game.NoErrors();
    }
}
