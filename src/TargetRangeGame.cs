/*
 * Runs archery target-range matches on one of four ranges, which decides the active target and
 * whether wind blows. One player gets 9 arrows in a single round; several players get 3 arrows per
 * turn over 3 rounds. Control goes from StartGame, which plays a flyover, and OnZoomedIn, which
 * calls StartRound, into StartTurn. After each arrow's camera returns, EndPlayerTurn, EndRound and
 * EndGame follow, and EndGame shows a score menu. Player, menu and arrow events reach handlers
 * subscribed in Awake. The state field tells OnChildMenuFinished whether a result menu or a
 * next-turn menu closed. Targets appear or disappear as the main menu slides, driven by flags set
 * before a game starts or after quitting.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetRangeGame : GameManager
{
    /// <summary>
    /// Arrows per turn: a single player shoots all 9 in one turn, while in multiplayer each player
    /// gets 3 per turn for each of kNumMultiPlayerRounds rounds.
    /// </summary>
    private const int kNumArrowsSinglePlayer = 9;
    private const int kNumArrowsMultiPlayer = 3;
    private const int kNumMultiPlayerRounds = 3;
    private const int kMinMinutesBetweenInterstitial = 2;

    /// <summary>
    /// Range used until OnGameAboutToStart or StartGame supplies another one.
    /// </summary>
    public Range startRange;

    // Target Range-specific controls
    private GameObject nearTarget;
    private GameObject midTarget;
    private GameObject farTarget;
    private NextTurnMenu nextTurnMenu;
    private ScoreMenu singlePlayerScoreMenu;
    private ScoreMenu multiPlayerScoreMenu;
    private int numRound;
    /// <summary>
    /// Set in EndPlayerTurn before the active index advances, so the next-turn menu can report the
    /// previous player's round score.
    /// </summary>
    private int lastPlayerIndex;
    private int lastPlayerScore;
    private int activePlayerIndex;
    /// <summary>
    /// Deferred requests, applied by OnMenuSlidingEvent once the menu passes position 3.
    /// </summary>
    private bool shouldShowTargets;
    private bool shouldHideTargets;
    private float timeOfLastInterstitial;
    private ArrowControls arrowControls;
    /// <summary>
    /// Web-player tutorial progress: 0 before the first tip, 1 after it and 2 after the second.
    /// </summary>
    private int tutorialState;
    private List<TargetRangePlayer> players;

    private int numberOfPlayers = 1;
    private Range range;
    /// <summary>
    /// Filled in Awake for all four Range values, so the lookup in StartGame always finds an entry.
    /// </summary>
    private Dictionary<Range, Flyover> flyovers = new Dictionary<Range, Flyover>();
    private string[] tutorialInstructions = new string[]
    {
        "Click in the scene and drag downwards\nto draw the bow. Release to shoot.",
        "When the bow is drawn, you can\nalso adjust it with the WASD keys."
    };
    private State state = State.Play;
    /// <summary>
    /// Localized names indexed by player index 0 to 3, used in the next-turn and result texts.
    /// </summary>
    private string[] colorNames = new string[4];

    /// <summary>
    /// All targets start hidden, except the near one before the first game ever played. The three
    /// menus are created 300 units below the origin and stay inactive until shown.
    /// </summary>
    void Awake()
    {
        // map
        GameManagerAwake();
        nearTarget = GameObject.Find("Target Near");
        midTarget = GameObject.Find("Target Mid");
        farTarget = GameObject.Find("Target Far");
        HideAllTargets();
        if (!ConfigurationManager.Instance.hasPlayedAtLeastOnce)
        {
            nearTarget.SetActive(true);
        }

        // get input events
        Singletons.player.OnPlayerShoot += OnPlayerShoot;
        Singletons.player.OnPlayerArrowCameraReturned += OnPlayerArrowCameraReturned;
        Singletons.mainMenu.OnMenuSlidingEvent += OnMenuSlidingEvent;
        Singletons.mainMenu.OnGameAboutToStart += OnGameAboutToStart;

        // grab all the flyovers for this level
        Transform flyoversParent = GameObject.Find("Flyovers").transform;
        flyovers[Range.Near] = flyoversParent.Find("Flyover_Near").GetComponent<Flyover>();
        flyovers[Range.Mid] = flyoversParent.Find("Flyover_Mid").GetComponent<Flyover>();
        flyovers[Range.Far] = flyoversParent.Find("Flyover_Far").GetComponent<Flyover>();
        flyovers[Range.FarWithWind] = flyoversParent.Find("Flyover_FarWind").GetComponent<Flyover>();

        singlePlayerScoreMenu = ((GameObject)Instantiate(Resources.Load("Menus/ScoreMenu"), -300f * Vector3.up, Quaternion.identity)).GetComponent<ScoreMenu>();
        singlePlayerScoreMenu.gameObject.SetActive(false);
        singlePlayerScoreMenu.menuParent = this;
        multiPlayerScoreMenu = ((GameObject)Instantiate(Resources.Load("Menus/ScoreMenu"), -300f * Vector3.up, Quaternion.identity)).GetComponent<ScoreMenu>();
        multiPlayerScoreMenu.gameObject.SetActive(false);
        multiPlayerScoreMenu.menuParent = this;
        nextTurnMenu = ((GameObject)Instantiate(Resources.Load("Menus/NextTurnMenu"), -300f * Vector3.up, Quaternion.identity)).GetComponent<NextTurnMenu>();
        nextTurnMenu.gameObject.SetActive(false);
        nextTurnMenu.menuParent = this;

        range = startRange;

        // color names
        colorNames[0] = TranslationManager.Instance.GetText("Green");
        colorNames[1] = TranslationManager.Instance.GetText("Blue");
        colorNames[2] = TranslationManager.Instance.GetText("Red");
        colorNames[3] = TranslationManager.Instance.GetText("Purple");
    }

    public override bool CanCancelWatchCamera()
    {
        return true;
    }

    // initializes this level back to its initial state
    private void CommonGameInitialization()
    {
        // The players list must already be built by StartSinglePlayerGame or StartMultiplayerGame.
        // Wind changes on demand only on FarWithWind.
        state = State.Play;
        activePlayerIndex = 0;
        numRound = 0;
        Singletons.ingameMenu.SetNumPlayers(numberOfPlayers);
        ShowOnlyTargetsForCurrentRange();
        windType = range == Range.FarWithWind ? GameManager.WindType.ChangesOnDemand : GameManager.WindType.None;

        foreach (var player in players)
        {
            player.ResetAll(numberOfPlayers == 1 ? kNumArrowsSinglePlayer : kNumArrowsMultiPlayer);
        }

        Singletons.ingameMenu.ResetScores();
        UpdateNumArrowsDisplay();
    }

    /// <summary>
    /// Only arrows that are flying or stuck are destroyed; arrows in any other state stay.
    /// </summary>
    private void DestroyAllArrows()
    {
        // kind of kludgy, but it works
        ArrowControls[] arrows = FindObjectsOfType(typeof(ArrowControls)) as ArrowControls[];
        foreach (ArrowControls arrow in arrows)
        {
            if (arrow.State == ArrowControls.EState.Flying ||
                arrow.State == ArrowControls.EState.Stuck)
            {
                Destroy(arrow.gameObject);
            }
        }
    }

    protected override void EnableShooting()
    {
        base.EnableShooting();

        UpdateNumArrowsDisplay();
    }

    // this round/level is over
    private void EndGame()
    {
        // A single player gets the high-score result menu; any other player count gets the winner
        // table.
        if (numberOfPlayers == 1)
        {
            ShowSinglePlayerResultMenu();
            SubmitScore();
        }
        else
        {
            ShowMultiPlayerResultMenu();
        }
    }

    /// <summary>
    /// The turn ends after the active player's last arrow. For example, with 3 players, index 2
    /// finishing ends the round, while index 0 or 1 passes the turn to the next player.
    /// </summary>
    private void EndPlayerTurn()
    {
        Singletons.player.Reset();
        Singletons.ingameMenu.ResetCurrentPlayerScore();
        DisableShooting();
        lastPlayerIndex = activePlayerIndex;
        lastPlayerScore = players[activePlayerIndex].roundScore;
        if (activePlayerIndex == numberOfPlayers - 1)
        {
            EndRound();
        }
        else
        {
            ++activePlayerIndex;
            StartTurn();
        }
    }

    private void EndRound()
    {
        print("EndRound");
        // A single player always plays exactly one round. Multiplayer ends when zero-based
        // numRound reaches 2, the third round, and otherwise counts up and starts another round.
        if (numberOfPlayers == 1)
        {
            EndGame();
        }
        else if (numRound == kNumMultiPlayerRounds - 1)
        {
            EndGame();
        }
        else
        {
            ++numRound;
            StartRound();
        }
    }
    private void HideAllTargets()
    {
        nearTarget.SetActive(false);
        midTarget.SetActive(false);
        farTarget.SetActive(false);
    }

    /// <summary>
    /// Hitting scenery, flying too far or an explicit stop ends the subscription; target hits need
    /// nothing here, since the score is read from the player in OnPlayerArrowCameraReturned.
    /// </summary>
    private void OnArrowEvent(ArrowControls sender, ArrowControls.ArrowEvent _event)
    {
        switch (_event.Type)
        {
            case ArrowControls.ArrowEvent.EType.HitScenery:
            case ArrowControls.ArrowEvent.EType.FlewTooFar:
            case ArrowControls.ArrowEvent.EType.StopWatching:
                StopWatchingArrow();
                break;

            case ArrowControls.ArrowEvent.EType.KilledTarget:
            case ArrowControls.ArrowEvent.EType.InjuredTarget:
            case ArrowControls.ArrowEvent.EType.HitSceneryTarget:
                break;
        }
    }


    /// <summary>
    /// In ShowNextTurn, closing the menu enables shooting and, in multiplayer, loads arrow type 1 +
    /// activePlayerIndex, one type per player; other menus go to the base handler.
    /// </summary>
    public override void OnChildMenuFinished(Menu.Command chosenCommand)
    {
        if (state == State.ShowResult)
        {
            ShowInterstitial();
        }
        else if (state == State.ShowNextTurn)
        {
            EnableShooting();
            if (numberOfPlayers > 1)
            {
                Singletons.player.UseAndLoadStandardArrowType((ArrowControls.ArrowType)(1 + activePlayerIndex));
            }
        }
        else
        {
            base.OnChildMenuFinished(chosenCommand);
        }
    }

    public override void OnChildMenuQuit()
    {
        ShowInterstitial();
    }

    /// <summary>
    /// Stores the chosen range and flags the targets to appear while the menu slides out.
    /// </summary>
    private void OnGameAboutToStart(int numberOfPlayers, Range range)
    {
        this.range = range;
        shouldShowTargets = true;
    }

    /// <summary>
    /// Position 3 is the threshold. Sliding in beyond 3 after a quit hides the targets and the
    /// weather vane; sliding out below 3 before a game shows the current range's target, with the
    /// vane only on FarWithWind.
    /// </summary>
    private void OnMenuSlidingEvent(float menuPosition, bool isSlidingIn)
    {
        if (isSlidingIn && shouldHideTargets && menuPosition > 3)
        {
            HideAllTargets();
            weatherVaneGO.SetActive(false);
            shouldHideTargets = false;
        }
        else if (!isSlidingIn && shouldShowTargets && menuPosition < 3)
        {
            ShowOnlyTargetsForCurrentRange();
            weatherVaneGO.SetActive(range == Range.FarWithWind);
            shouldShowTargets = false;
        }
    }

    /// <summary>
    /// The player's current score becomes the round score. The turn ends only when the last arrow's
    /// camera has returned, not at the shot itself.
    /// </summary>
    private void OnPlayerArrowCameraReturned()
    {
        players[activePlayerIndex].SetRoundScore(Singletons.player.score);
        if (numberOfPlayers > 1)
        {
            Singletons.ingameMenu.SetMultiplayerScore(activePlayerIndex, players[activePlayerIndex].GetTotalScore());
        }
        if (players[activePlayerIndex].numArrows == 0)
        {
            EndPlayerTurn();
        }

        // The second web tutorial tip appears after the first shot's camera returns, and the
        // tutorial is then marked as shown.
        if (Application.isWebPlayer && !ConfigurationManager.Instance.hasShownTutorial && tutorialState == 1)
        {
            Singletons.guiManager.ShowMessage(tutorialInstructions[1], 0, GUIManager.NotificationMode.Fade);
            Singletons.guiManager.ShowGraphics();
            ++tutorialState;
            ConfigurationManager.Instance.hasShownTutorial = true;
        }
    }

    /// <summary>
    /// Moves the arrow event subscription to the newest arrow, so only it reports events; spends
    /// one arrow and disables shooting at zero while the turn waits for the camera.
    /// </summary>
    private void OnPlayerShoot(ArrowControls arrowControls)
    {
        if (this.arrowControls)
        {
            this.arrowControls.OnArrowEvent -= OnArrowEvent;
        }
        this.arrowControls = arrowControls;
        arrowControls.OnArrowEvent += OnArrowEvent;
        players[activePlayerIndex].OnShoot();
        UpdateNumArrowsDisplay();
        if (players[activePlayerIndex].numArrows == 0)
        {
            DisableShooting();
        }

        Singletons.guiManager.ClearMessage();
        Singletons.guiManager.HideGraphics();
    }

    public override void OnQuitToMainMenu()
    {
        base.OnQuitToMainMenu();
        DestroyAllArrows();
        shouldHideTargets = true;
    }

    public override void OnZoomedIn()
    {
        StartRound();
    }

    private void ShowInterstitial()
    {
    }

    /// <summary>
    /// Reuses the existing players, player count and range, resetting them to a fresh game.
    /// </summary>
    public override void Restart()
    {
        CommonGameInitialization();
        StartRound();
    }

    private void ShowNextTurnMenu()
    {
        DisableShooting();
        // The round number is shown 1-based, so numRound 1 reads as round 2 of 3; the score text
        // names the previous player, their score and the next player.
        string titleText = string.Format(TranslationManager.Instance.GetText("RoundXofY"), 1 + numRound, kNumMultiPlayerRounds);
        string scoreText = string.Format(TranslationManager.Instance.GetText("PlayerXgotYPoints"), colorNames[lastPlayerIndex], lastPlayerScore, colorNames[activePlayerIndex]);
        nextTurnMenu.SetTexts(titleText, scoreText);
        nextTurnMenu.Show();
        state = State.ShowNextTurn;
    }

    /// <summary>
    /// The first highest total wins. An equal score sets the tie flag, and a later higher score
    /// clears it. Scores 5, 7, 7 give a tie and NoWinner; scores 7, 7, 9 give index 2 as winner.
    /// </summary>
    private void ShowMultiPlayerResultMenu()
    {
        DisableShooting();
        int winningPlayerIndex = 0;
        bool isTie = false;
        int scoreOfWinningPlayer = players[0].GetTotalScore();
        for (int i = 1; i < players.Count; ++i)
        {
            int score = players[i].GetTotalScore();
            if (score > scoreOfWinningPlayer)
            {
                winningPlayerIndex = i;
                scoreOfWinningPlayer = score;
                isTie = false;
            }
            else if (score == scoreOfWinningPlayer)
            {
                isTie = true;
            }
        }
        string title = isTie ?
            TranslationManager.Instance.GetText("NoWinner") :
            string.Format(TranslationManager.Instance.GetText("WinnerPlayerX"), colorNames[winningPlayerIndex]);
        string results = "";
        for (int i = 0; i < players.Count; ++i)
        {
            // {0,6} right-aligns each color name in six characters, so the scores line up.
            results += string.Format("{0,6}   {1}\n", colorNames[i], players[i].GetTotalScore());
        }
        multiPlayerScoreMenu.SetTexts(title, results);
        multiPlayerScoreMenu.Show();
        state = State.ShowResult;
    }
    
    /// <summary>
    /// FarWithWind shares the far target with Far.
    /// </summary>
    private void ShowOnlyTargetsForCurrentRange()
    {
        nearTarget.SetActive(range == Range.Near);
        midTarget.SetActive(range == Range.Mid);
        farTarget.SetActive(range == Range.Far || range == Range.FarWithWind);
    }

    /// <summary>
    /// The old best is read before being replaced by the maximum, and a score equal to it counts as
    /// RoundComplete. With a best of 40 and a score of 45, 45 is stored, the title is NewHighScore
    /// and the text gets (40, 45).
    /// </summary>
    private void ShowSinglePlayerResultMenu()
    {
        int score = players[activePlayerIndex].GetTotalScore();
        int highScore = 0;
        switch (range)
        {
            case Range.Near:
                highScore = ConfigurationManager.Instance.targetRangeShortScore;
                ConfigurationManager.Instance.targetRangeShortScore = Mathf.Max(score, highScore);
                break;
            case Range.Mid:
                highScore = ConfigurationManager.Instance.targetRangeMidScore;
                ConfigurationManager.Instance.targetRangeMidScore = Mathf.Max(score, highScore);
                break;
            case Range.Far:
                highScore = ConfigurationManager.Instance.targetRangeFarScore;
                ConfigurationManager.Instance.targetRangeFarScore = Mathf.Max(score, highScore);
                break;
            case Range.FarWithWind:
                highScore = ConfigurationManager.Instance.targetRangeFarWindScore;
                ConfigurationManager.Instance.targetRangeFarWindScore = Mathf.Max(score, highScore);
                break;
        }
        DisableShooting();
        string title = score > highScore ?
            "NewHighScore" :
            "RoundComplete";
        string results = score > highScore ?
            string.Format(TranslationManager.Instance.GetText("YouAchievedHighscore"), highScore, score) :
            string.Format(TranslationManager.Instance.GetText("YouCompletedRound"), score, highScore);
        singlePlayerScoreMenu.SetTexts(
            TranslationManager.Instance.GetText(title),
            results);
        singlePlayerScoreMenu.Show();
        state = State.ShowResult;
    }

    private void Start()
    {
        GameManagerStart();
        weatherVaneGO.SetActive(false);
    }

    /// <summary>
    /// Replays with the last player count and range.
    /// </summary>
    public override void StartGame()
    {
        StartGame(numberOfPlayers, range);
    }

    private enum State
    {
        ShowResult,
        ShowNextTurn,
        Play
    }

    public enum Range
    {
        Near,
        Mid,
        Far,
        FarWithWind
    }


    /// <summary>
    /// The first FarWithWind play only shows the level tip and starts nothing; otherwise players
    /// are built, the music fades and the range's flyover plays.
    /// </summary>
    public void StartGame(int numberOfPlayers, Range range)
    {
        // this was just in case we started in the middle of another state, like result menu...
        state = State.Play;
        this.numberOfPlayers = numberOfPlayers;
        this.range = range;

        if (range == Range.FarWithWind && !ConfigurationManager.Instance.hasShownLevelTip_TargetRangeFarWithWind)
        {
            ShowLevelTipMenu("TargetRangeFarWithWind");
        }
        else
        {
            ConfigurationManager.Instance.hasPlayedAtLeastOnce = true;
            Singletons.musicManager.FadeTo(MusicManager.Song.TargetRange);

            if (numberOfPlayers == 1)
            {
                StartSinglePlayerGame();
            }
            else
            {
                StartMultiplayerGame();
            }

            // start an overview sequence for this level
            Singletons.overviewCameraScript.PlayFlyover(flyovers[range], true);
        }
    }

    private void StartMultiplayerGame()
    {
        // create player data
        players = new List<TargetRangePlayer>();
        for (int i = 0; i < numberOfPlayers; ++i)
        {
            players.Add(new TargetRangePlayer(i, kNumArrowsMultiPlayer));
        }

        CommonGameInitialization();
    }

    /// <summary>
    /// Clears the previous round's arrows, returns to the first player and, on FarWithWind, draws a
    /// new random wind.
    /// </summary>
    private void StartRound()
    {
        print("Start round");
        DestroyAllArrows();
        activePlayerIndex = 0;
        if (range == Range.FarWithWind)
        {
            StartNewRandomWind();
        }
        StartTurn();
    }

    private void StartSinglePlayerGame()
    {
        // create player data
        players = new List<TargetRangePlayer>();
        players.Add(new TargetRangePlayer(0, kNumArrowsSinglePlayer));

        CommonGameInitialization();

        if (Application.isWebPlayer && !ConfigurationManager.Instance.hasShownTutorial && tutorialState == 0)
        {
            Singletons.guiManager.ShowMessage(tutorialInstructions[0], 0, GUIManager.NotificationMode.Fade);
            ++tutorialState;
        }
    }

    /// <summary>
    /// Only the very first turn, round 0 with player 0, starts shooting at once; later turns show
    /// the next-turn menu, and shooting starts when it closes. The active player's round is reset
    /// in both cases.
    /// </summary>
    private void StartTurn()
    {
        if (numRound > 0 || activePlayerIndex > 0)
        {
            ShowNextTurnMenu();
        }
        else
        {
            EnableShooting();
            if (numberOfPlayers > 1)
            {
                Singletons.player.UseAndLoadStandardArrowType((ArrowControls.ArrowType)(1 + activePlayerIndex));
            }
        }
        players[activePlayerIndex].ResetRound();
    }

    /// <summary>
    /// Clears the reference, so the next OnPlayerShoot has no old arrow to detach.
    /// </summary>
    private void StopWatchingArrow()
    {
        arrowControls.OnArrowEvent -= OnArrowEvent;
        arrowControls = null;
    }

    private void SubmitScore()
    {
    }

    /// <summary>
    /// Multiplayer shows zero single-player icons and shows the active player's arrows on the
    /// slider instead.
    /// </summary>
    private void UpdateNumArrowsDisplay()
    {
        if (numberOfPlayers == 1)
        {
            Singletons.ingameMenu.ShowSinglePlayerArrowIcons(players[activePlayerIndex].numArrows);
            Singletons.ingameMenu.HideMultiplayerSlider();
        }
        else
        {
            Singletons.ingameMenu.ShowSinglePlayerArrowIcons(0);
            Singletons.ingameMenu.ShowMultiplayerSlider(activePlayerIndex, players[activePlayerIndex].numArrows);
        }
    }
}
