/*
 * Checks a returning player's main menu and multiplayer rounds by driving the game through Game's
 * helpers. AtMainMenu sets the first-run flags on one start, then restarts on the same data folder
 * so the menu must read them back. Each test then issues host commands (clicks, drags, key
 * presses, waits). It reads results from the screen texts, the log and private fields fetched by
 * reflection. Shoot hooks the player's camera-return event so each arrow's flight ends before the
 * next shot. Tests end with NoErrors, which fails if any logged line mentions an exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The main menu of a returning player and multiplayer rounds.</summary>
public class MainMenuAndMultiplayerTests
{
    /// <summary>A returning player (hasPlayedAtLeastOnce saved) at the main menu.</summary>
    static MainMenu AtMainMenu(RuntimePlatform platform = RuntimePlatform.WindowsEditor)
    {
        // The first start only brings the configuration up so the flags can be set. Restart reuses
        // the data folder but clears the configuration singleton, so a returning player is seen
        // only if the flags come back from that folder.
        Game.Start("TargetRange", platform);
        ConfigurationManager.Instance.askedHandedness = true;
        ConfigurationManager.Instance.hasShownTutorial = true;
        ConfigurationManager.Instance.hasPlayedAtLeastOnce = true;
        Game.Restart("TargetRange", platform);
        // 2.5 s lets the menu come up; the Start text confirms it is there.
        Game.Wait(2.5f);
        Assert.Contains("Start", Game.Texts());
        return Singletons.mainMenu;
    }

    /// <summary>
    /// Game.Field walks base classes too, so the private mainMenuBoard field is found wherever it
    /// is declared.
    /// </summary>
    static MainMenuBoard Board(MainMenu menu) => (MainMenuBoard)Game.Field(menu, "mainMenuBoard");

    /// <summary>
    /// A button's state is read from its Bolts child's material colour: grey for the selected
    /// range, white for the other.
    /// </summary>
    static Color ButtonColor(MainMenu menu, string button) =>
        Board(menu).transform.Find("RangeFrame/" + button + "/Bolts").renderer.material.color;

    static string SongPlaying()
    {
        // Only the source at activeSourceIndex counts. A silent source yields null, which makes
        // the StartsWith checks fail.
        var source = ((SoundSource[])Game.Field(Singletons.musicManager, "sources"))[(int)Game.Field(Singletons.musicManager, "activeSourceIndex")];
        return source.audio.isPlaying ? source.audio.clip.name : null;
    }

    /// <summary>A click-shot; returns when the follow camera is back.</summary>
    static void Shoot(string at)
    {
        // The handler is attached before the click so the return event cannot be missed. It is
        // removed afterwards so later shots do not set a stale flag. Until gives up after 150
        // waits of 0.1 s.
        bool back = false;
        Player.PlayerArrowCamReturnedHandler h = () => back = true;
        Singletons.player.OnPlayerArrowCameraReturned += h;
        Game.Do("click " + at);
        Game.Until(() => back);
        Singletons.player.OnPlayerArrowCameraReturned -= h;
    }

    [Fact]
    public void StartBoardStartsATwoPlayerFarGameAndTheRangeIsPreselectedNextTime()
    {
        var menu = AtMainMenu();
        Assert.StartsWith("MainMenuSong", SongPlaying());
        // The expected height is the sum -5.3 + 3.9 = -1.4, compared to 3 decimals.
        Assert.Equal(-5.3f + 3.9f, menu.transform.Find("SmallMenuBoard").localPosition.y, 3);
        // Released after kReleaseLeverTime: the horn hangs free and its swing is heard by its speed.
        var horn = (Rigidbody)Game.Field(menu, "leftHornRigidbody");
        Assert.False(horn.isKinematic);
        Assert.Same(menu.transform, horn.transform.parent);
        // The test expects a swing of -0.75 rad/s about x to start the swing-back sound at volume
        // 0.5 within 0.1 s.
        horn.angularVelocity = new Vector3(-0.75f, 0, 0);
        Game.Wait(0.1f);
        var swingBack = (SoundSource)Game.Field(menu, "swingBackSound");
        Assert.True(swingBack.isPlaying);
        Assert.Equal(0.5f, swingBack.volume, 3);

        var far = Board(menu).transform.Find("RangeFrame/ButtonFar");
        float farZ = far.localPosition.z;
        // After the press, drag and release, 0.3 s is enough for Far to turn grey, Near white, and
        // the Far button to sit lower in z than before.
        Game.Do("click ButtonFar", "down 1", "move 2", "up", "wait 0.3");
        Assert.Equal(Color.grey, ButtonColor(menu, "ButtonFar"));
        Assert.Equal(Color.white, ButtonColor(menu, "ButtonNear"));
        Assert.True(far.localPosition.z < farZ);

        bool announced = false;
        // The flag is true only if the start event carries both 2 players and the Far range.
        menu.OnGameAboutToStart += (players, range) => announced = players == 2 && range == TargetRangeGame.Range.Far;
        Assert.Null(GameObject.Find("Target Far"));
        Game.Do("click Start", "wait 3");
        Assert.True(announced);
        Assert.NotNull(GameObject.Find("Target Far"));
        Assert.Null(GameObject.Find("Target Near"));
        Assert.False(menu.gameObject.activeSelf);
        var game = Singletons.gameManager;
        Assert.Equal(2, Game.Field(game, "numberOfPlayers"));
        Assert.Equal(TargetRangeGame.Range.Far, Game.Field(game, "range"));
        // The range is also kept in the configuration as 2. After the restart below, the board
        // must show Far selected again.
        Assert.Equal(2, ConfigurationManager.Instance.targetRangeRange);
        Assert.StartsWith("TargetRangeSong", SongPlaying());
        Game.NoErrors();

        Game.Restart();
        Game.Wait(2.5f);
        Assert.Equal(TargetRangeGame.Range.Far, Board(Singletons.mainMenu).GetRange());
        Assert.Equal(Color.grey, ButtonColor(Singletons.mainMenu, "ButtonFar"));
        Assert.Equal(Color.white, ButtonColor(Singletons.mainMenu, "ButtonNear"));
    }

    [Fact]
    public void PlayerSliderFollowsTheDragKnocksAtTheEndAndSnapsToTheNearestSlot()
    {
        var board = Board(AtMainMenu());
        var slider = board.transform.Find("PlayerSlider");
        var edge = (SoundSource)Game.Field(board, "sliderHitEdgeSound");
        // Slots 1 to 4 lie 0.6 apart at x 0.9 .. -0.9; the frame reaches 1.1 either side.
        Game.Do("down 2", "move 3");
        // Slots sit at x = 0.9 - 0.6 × (n - 1), so slot 3 is at -0.3 and slot 2 at 0.3. A drag
        // past the end clamps at -0.9 and plays the edge knock.
        Assert.Equal(-0.3f, slider.localPosition.x, 1);
        Assert.False(edge.isPlaying);
        Game.Do("move 830 435");
        Assert.True(edge.isPlaying);
        Assert.Equal(-0.9f, slider.localPosition.x, 1);
        // Releasing after moving back snaps to the nearest slot; here slot 3 at -0.3.
        Game.Do("move 660 435", "up", "wait 0.3");
        Assert.Equal(3, board.GetNumberOfPlayers());
        Assert.Equal(-0.3f, slider.localPosition.x, 3);
        Game.Do("down 3", "move 545 435", "up", "wait 0.3");
        Assert.Equal(2, board.GetNumberOfPlayers());
        Assert.Equal(0.3f, slider.localPosition.x, 3);
        Game.NoErrors();
    }

    [Fact]
    public void SmallBoardButtonsAndEscape()
    {
        AtMainMenu();
        Game.Do("click Studio", "wait 1");
        // Studio logs an OpenURL and hides the menu; the Start text returns within 2.5 s.
        Assert.Contains("Application.OpenURL: http://studio.example", Game.log);
        Assert.DoesNotContain("Start", Game.Texts());
        Game.Wait(2.5f);
        Assert.Contains("Start", Game.Texts());

        Game.Do("click Info", "wait 3");
        Assert.Contains("Ok", Game.Texts());
        // Ok on the Info panel brings the menu back and leaves no tutorial menu object behind.
        Game.Do("click Ok", "wait 4");
        Assert.Contains("Start", Game.Texts());
        Assert.Null(GameObject.Find("Show how to shoot Menu"));

        Game.Do("key Escape", "wait 3");
        Assert.Contains("Do you really want to quit?", Game.Texts());
        Game.NoErrors();

        // The web player's buttons open the store pages; Escape does nothing outside the editor and Android.
        AtMainMenu(RuntimePlatform.WindowsWebPlayer);
        // On the web player Escape opens no quit dialog, and Info opens a page under the
        // applications path.
        Game.Do("key Escape", "wait 1", "click Info", "wait 1");
        Assert.DoesNotContain("Do you really want to quit?", Game.Texts());
        Assert.Contains(Game.log, l => l.StartsWith("Application.OpenURL: http://studio.example/applications/"));
        // A restart on the same platform shows that Studio opens a store page here.
        Game.Restart("TargetRange", RuntimePlatform.WindowsWebPlayer);
        Game.Do("wait 2.5", "click Studio", "wait 1");
        Assert.Contains(Game.log, l => l.StartsWith("Application.OpenURL: https://play.google.com/store/apps/details"));
    }

    [Fact]
    public void TwoPlayersTakeTurnsWithTheirOwnArrowsToAResultNamingTheHigherTotal()
    {
        AtMainMenu();
        // Near is chosen, the game started, and a centre click starts play. One divider and two
        // player totals in the two player colours show a two-player board.
        Game.Do("click Near", "down 1", "move 2", "up", "wait 0.3", "click Start", "wait 3", "click 640 360", "wait 4");
        var game = Singletons.gameManager;
        var ingame = Singletons.ingameMenu;
        var nextTurnMenu = (Menu)Game.Field(game, "nextTurnMenu");
        var turnSlider = ((GameObject)Game.Field(ingame, "multiPlayerSlider")).transform;
        var dividers = (List<GameObject>)Game.Field(ingame, "horizontalDividers");
        var totals = ((List<GameObject>)Game.Field(ingame, "multiPlayerScoreTexts")).Select(t => t.GetComponent<TextMesh>()).ToList();
        Assert.Equal(new[] { true, false, false }, dividers.Select(d => d.activeSelf));
        Assert.Equal(new[] { true, true, false, false }, totals.Select(t => t.gameObject.activeSelf));
        Assert.Equal(ingame.colorPlayer1, totals[0].color);
        Assert.Equal(ingame.colorPlayer2, totals[1].color);

        string[] colours = { "Green", "Blue" };
        // Turns alternate Green and Blue, so six turns are three rounds. The round named after
        // turn t is 1 + (t + 1) / 2 in integer division: turn 0 → 1, turn 1 → 2, turn 3 → 3, i.e.
        // the round coming next.
        for (int turn = 0; turn < 6; turn++)
        {
            int player = turn % 2;
            Assert.Equal("Arrow " + colours[player], Singletons.player.loadedArrowControls.transform.Find("Arrow_Shaft").renderer.sharedMaterial.name);
            // The turn marker sits in the active player's half of the board, showing the 3 arrows left.
            Assert.Equal(player == 0 ? 0.25f : -0.25f, turnSlider.localPosition.y, 2);
            Assert.True(turnSlider.Find("TopArrow").gameObject.activeSelf);
            for (int arrow = 0; arrow < 3; arrow++)
            {
                // Blue hits with the first arrow of round 2; every other arrow goes into the ground.
                Shoot(turn == 3 && arrow == 0 ? "CenterTarget" : "640 200");
                // In the first turn, after one arrow Mid and Bottom remain lit; after two, only
                // Mid.
                if (turn == 0 && arrow < 2)
                    Assert.Equal(new[] { false, true, arrow == 0 }, new[] { "TopArrow", "MidArrow", "BottomArrow" }.Select(n => turnSlider.Find(n).gameObject.activeSelf));
            }
            // The last turn has no next-turn menu; the result menu follows it.
            if (turn == 5) break;
            Game.Until(() => nextTurnMenu.isInteractionAllowed);
            var texts = Game.Texts();
            Assert.Contains("Round " + (1 + (turn + 1) / 2) + " of 3", texts);
            // Only Blue's turn 3 scores, so its message quotes Blue's running total and every
            // other turn reports 0.
            Assert.Contains(colours[player] + " scored " + (turn == 3 ? totals[1].text : "0") + " points. Next up: " + colours[1 - player], texts);
            Game.Do("click Ok");
            Game.Until(() => !Singletons.guiManager.areControlsFrozen);
        }
        // Blue's positive total against Green's 0 must give "Blue wins!" and a line listing both
        // totals.
        int blue = int.Parse(totals[1].text);
        Assert.True(blue > 0);
        Assert.Equal("0", totals[0].text);
        Game.Until(() => Game.Texts().Contains("Play again"));
        Assert.Contains("Blue wins!", Game.Texts());
        Assert.Contains("Green   0   Blue   " + blue, Game.Texts());
        Game.NoErrors();
    }

    [Fact]
    public void OnlyATieAtTheTopNamesNoWinner()
    {
        AtMainMenu();
        // The board ends up with three players; the players list read next must hold at least
        // three.
        Game.Do("down 1", "move 3", "up", "click Start", "wait 3");
        var game = Singletons.gameManager;
        var players = (List<TargetRangePlayer>)Game.Field(game, "players");
        var result = typeof(TargetRangeGame).GetMethod("ShowMultiPlayerResultMenu", BindingFlags.NonPublic | BindingFlags.Instance);
        // A tie at the top (7, 5, 7) names no winner. A tie below it (5, 5, 7) still names Red. A
        // single top score (7, 5, 5) names Green. The private result method is invoked directly.
        foreach (var (scores, title) in new[] { (new[] { 7, 5, 7 }, "It's a tie!"), (new[] { 5, 5, 7 }, "Red wins!"), (new[] { 7, 5, 5 }, "Green wins!") })
        {
            // Each case resets all players with 3 and sets one round score, so the totals shown
            // must equal the listed scores.
            for (int i = 0; i < 3; i++) { players[i].ResetAll(3); players[i].SetRoundScore(scores[i]); }
            result.Invoke(game, null);
            Game.Wait(3);
            Assert.Contains(title, Game.Texts());
            Assert.Contains(string.Format("Green   {0}   Blue   {1}    Red   {2}", scores[0], scores[1], scores[2]), Game.Texts());
        }
        Game.NoErrors();
    }
}
