using System;
using System.IO;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;
using State = PlayerInfo.PlayerStateCode;

public class RoundTests : GameTest
{
    /// <summary>
    /// `beforeTheRound` runs after `GameInfo` exists but before the 0.2 s wait that starts the
    /// round. This lets a remote player join in time to be dealt into the first round.
    /// </summary>
    static GameManager StartOnline(bool buy = true, Action beforeTheRound = null)
    {
        UnityEngine.Purchasing.StoreStandIn.Paid = buy;
        Run("click btnMultiPlayer", "click btnClassic", "click btnStart", "click btnExplainOk");
        // Runs at most ten frames of 1/60 s until `GameInfo` exists. The test goes on even if it
        // never appears.
        for (int i = 0; i < 10 && Get<GameInfo>() == null; i++) EngineHost.RunFrame(1f / 60f);
        beforeTheRound?.Invoke();
        Run("wait 0.2");
        return Get<GameManager>();
    }

    /// <summary>
    /// The goals of bots that are still playing. Scoring on each of these leaves only the humans
    /// alive.
    /// </summary>
    static Goal[] BotGoals(GameManager m) => m.Goals.Where(g => g.Player.PlayerInfo.Bot && g.Player.PlayerInfo.State == State.Play).ToArray();

    static void Score(Goal goal) => EngineHost.Trigger(goal.GoalTrigger.gameObject, Find("Ball(Clone)"), true);

    static Color GoalColor(Goal goal) => goal.GoalMesh.GetComponent<MeshRenderer>().material.color;

    static int Active(string name) => EngineHost.SceneObjects.Count(o => o.name == name && o.activeInHierarchy);

    [Theory]
    [InlineData("btnClassic", "Ball(Clone)")]
    [InlineData("btnFootball", "Football(Clone)")]
    [InlineData("btnBomb", "Bomb(Clone)")]
    public void ASinglePlayerRoundSetsUpBotsGoalsSceneryAndBallsOfTheMode(string mode, string ball)
    {
        var m = StartSinglePlayer(mode);
        var infos = m.GameInfo.Players;
        // The 29 bots must be named `Computer 1` to `Computer 29` in order. The local human is the
        // 30th player.
        Assert.Equal(Enumerable.Range(1, 29).Select(i => "Computer " + i), infos.Where(p => p.Bot).Select(p => p.Name));
        Assert.All(infos, p => Assert.Equal(State.Play, p.State));
        Assert.Equal(Color.white, m.GameInfo.LocalPlayer.Color);
        Assert.Equal(30, m.Goals.Count(g => g.Small));
        var first = m.Goals[0];
        Assert.Equal("Computer 1", first.NickName);
        Assert.Equal(Color.green, GoalColor(first));
        Assert.Equal(12, Active("Tree(Clone)"));
        Assert.Equal(8, Active("Bush(Clone)"));
        Assert.Equal(20, Active(ball));
        Assert.Contains("lblGoal: \"Win 1 game in a row\"", Run("show"));
    }

    [Fact]
    public void AnOnlineRoundStartsWithFakeNamedBotsInViewIdColours()
    {
        var m = StartOnline();
        var bots = m.GameInfo.Players.Where(p => p.Bot).ToArray();
        Assert.Equal(4, bots.Length);
        for (int i = 0; i < 4; i++)
        {
            // Online bots are not named `Computer`, but each name ends with its 1-based position.
            Assert.EndsWith((i + 1).ToString(), bots[i].Name);
            Assert.DoesNotContain("Computer", bots[i].Name);
        }
        Assert.Equal(GameInfo.ServerState.STARTED, m.GameInfo.State);
        // One colour per goal, in goal order. The fifth goal is white, the local player's colour
        // checked in the single-player test.
        Assert.Equal(new[] { Color.green, Color.magenta, new Color(60f / 255f, 150f / 255f, 1f), new Color(1f, 183f / 255f, 58f / 255f), Color.white },
            m.Goals.Select(GoalColor));
    }

    [Theory]
    [InlineData(2, 90f, 2, false, 5f)]
    [InlineData(4, 90f, 0, false, 5f)]
    [InlineData(5, 72f, 0, false, 6.88f)]
    [InlineData(16, 22.5f, 0, true, 15.08f)]
    public void GoalsAreLaidOutInARingAtTheWavesEnd(int goals, float angle, int banden, bool small, float radius)
    {
        var m = StartSinglePlayer();
        // Killing all bots after the first `goals − 1` leaves exactly `goals` players, counting
        // the human. The rebuilt ring then holds one goal per survivor.
        foreach (var p in m.GameInfo.Players.Where(p => p.Bot).Skip(goals - 1)) p.State = State.Dead;
        m.CurrentWaveTime = 0.01f;
        Run("wait 0.1");
        var ring = m.Goals.Where(g => g.gameObject.activeSelf).ToArray();
        Assert.Equal(goals, ring.Length);
        Assert.Equal(radius, Get<LevelGenerator>().Radius, 2);
        // The angle between neighbouring goals follows the data: 90° for five... for four goals,
        // 72° for five and 22.5° for sixteen. Two goals are also 90° apart, and two `Bande(Clone)`
        // objects are active only in that case.
        Assert.Equal(angle, Vector3.Angle(ring[0].transform.position, ring[1].transform.position), 1);
        Assert.All(ring, g => Assert.Equal(radius, g.transform.position.magnitude, 2));
        Assert.All(ring, g => Assert.Equal(small, g.Small));
        Assert.Equal(banden, Active("Bande(Clone)"));
    }

    [Theory]
    [InlineData(10f, 10)]
    [InlineData(50f, 35)]
    [InlineData(0.2f, 1)]
    public void TheBallCountFollowsTheCurveFromOneUpTo35OnMobile(float curveValue, int balls)
    {
        var m = StartSinglePlayer();
        Application.isMobilePlatform = true;
        // A flat curve pins the ratio at one value for every player count from 0 to 50. The data
        // shows the result is capped at 35 and never drops below 1, as 0.2 gives 1.
        m.PlayerBallRatio = new AnimationCurve(new Keyframe(0f, curveValue), new Keyframe(50f, curveValue));
        m.CurrentWaveTime = 0.01f;
        Run("wait 0.1");
        Assert.Equal(balls, Active("Ball(Clone)"));
    }

    [Fact]
    public void ABallInAnOpenGoalKnocksItsPlayerOutAndTheGoalCloses()
    {
        var m = StartSinglePlayer();
        var goal = m.Goals[0];
        // Goal 1 belongs to `Computer 1`. The messages, the red goal, the `Out` line and the
        // counter dropping to 29 all follow from this one trigger.
        Run("enter GoalTrigger#1 Ball(Clone)");
        var shown = Run("show");
        Assert.Contains("lblDied: \"Computer 1 is out\" " + Color.green, shown);
        Assert.Contains("lblCounter: \"29\"", shown);
        Assert.Equal(Color.red, GoalColor(goal));
        Assert.Equal("Out", Get<GUIManager>().TabPanel.Lines.Single(l => l.Player.text == "Computer 1").State.text);
        Assert.False(goal.Stop);
        // The goal stays open right after the knockout and counts as closed 3.1 s later.
        Run("wait 3.1");
        Assert.True(goal.Stop);
    }

    [Fact]
    public void TheLastOneAliveWinsAndTheMasterStartsTheNextRound()
    {
        var m = StartOnline();
        var me = m.GameInfo.LocalPlayer;
        // Scoring on every live bot goal leaves the local player as the last one alive, which
        // counts as a win at once.
        foreach (var g in BotGoals(m)) Score(g);
        Assert.Equal(1, me.Wins);
        Assert.True(Get<MusicLibrary>().WinSong.isPlaying);
        // "Winner!" shows by 4.1 s. Three more seconds later the next round has started with
        // everyone back in play, five open goals and four balls, and the win count unchanged.
        Run("wait 4.1");
        Assert.Contains("lblGoal: \"Winner!\"", Run("show"));
        SaveGame.Reload();
        Assert.Equal(1, SaveGame.Instance.BallWin);
        Run("wait 3");
        Assert.All(m.GameInfo.Players, p => Assert.Equal(State.Play, p.State));
        Assert.Equal(5, m.Goals.Count(g => !g.Stop && g.gameObject.activeSelf));
        Assert.Equal(1, me.Wins);
        Assert.Equal(4, Active("Ball(Clone)"));
    }

    [Fact]
    public void AnotherPlayersWinIsNeitherShownNorSavedHere()
    {
        var m = StartOnline();
        // Goal 5 is the local player's, so this knocks the human out first. Scoring on all but one
        // bot goal then gives that bot the win.
        Run("enter GoalTrigger#5 Ball(Clone)", "wait 3.1");
        foreach (var g in BotGoals(m).Skip(1)) Score(g);
        Run("wait 4.1");
        Assert.DoesNotContain("Winner!", Run("show"));
        SaveGame.Reload();
        Assert.Equal(0, SaveGame.Instance.BallWin);
    }

    [Fact]
    public void AGoalWithoutAPlayerRunsItsFramesWithItsLabelsHidden()
    {
        StartSinglePlayer();
        int labels = Active("PlayerName(Clone)");
        // A goal created straight from the prefab has no player. The test passes if it runs its
        // frames and adds no name label.
        UnityEngine.Object.Instantiate(Get<LevelGenerator>().GoalPrefab.gameObject).SetActive(true);
        Run("wait 0.1");
        Assert.Equal(labels, Active("PlayerName(Clone)"));
    }

    [Fact]
    public void OwnDeathSaysYouDiedAndFreesTheCameraWithNoAdForTheFullVersion()
    {
        var m = StartOnline();
        Application.isMobilePlatform = true;
        var fly = m.FlyController;
        Assert.False(fly.gameObject.activeSelf);
        Run("enter GoalTrigger#5 Ball(Clone)");
        Assert.Contains("lblGoal: \"You died!\"", Run("show"));
        // `Printed` captures the console output of the wait, so the absence of "Ad shown" proves
        // no ad ran for a paid player even on mobile.
        Assert.DoesNotContain("Ad shown", Printed(() => Run("wait 3.1")));
        Assert.True(fly.gameObject.activeSelf);
        Assert.False(m.GameInfo.LocalPlayer.Player.gameObject.activeSelf);
        // After death the game stays in the `Main` scene, with the fly camera on and the player's
        // object off.
        Assert.Equal("scene Main", Run("show").Split('\n')[0]);
    }

    [Theory]
    [InlineData(0, 0, "Menu", 1)]
    [InlineData(1, 0, "Menu", 1)]
    [InlineData(3, 3, "Main", 3)]
    public void ASinglePlayerRunEndsOnTheWinsNeededAndLevelsUpOnlyAtTheSavedLevel(int saved, int coin, string scene, int savedAfter)
    {
        SaveGame.Instance.BallDiffiulty = saved;
        var m = StartSinglePlayer("btnClassic", coin);
        // Winning one round ends the run after 7.2 s. The rows show the outcomes. Saved level 0 or
        // 1 with coin 0 returns to `Menu` and stores 1. Saved 3 with coin 3 stays in `Main`,
        // stores 3 and leaves one win needed.
        foreach (var g in BotGoals(m)) Score(g);
        Run("wait 7.2");
        Assert.Equal(scene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        SaveGame.Reload();
        Assert.Equal(savedAfter, SaveGame.Instance.BallDiffiulty);
        if (scene == "Main") Assert.Equal(1, MenuManager.Game_SinglePlayerWinsLeft);
    }

    [Theory]
    [InlineData(false, false, State.Dead)]
    [InlineData(true, false, State.Play)]
    [InlineData(false, true, State.Play)]
    public void OnlyABallOwnedHereInAnOpenGoalKnocksOut(bool closed, bool ballOfAnotherActor, State state)
    {
        var m = StartOnline();
        var ball = Find("Ball(Clone)").GetComponent<Ball>();
        // Handing the ball's view to a newly joined actor means the local client no longer owns
        // it, so its goal entry must not knock anyone out.
        if (ballOfAnotherActor) ball.photonView.TransferOwnership(PhotonServer.Join());
        var goal = BotGoals(m)[0];
        if (closed) goal.SetStop();
        Score(goal);
        Assert.Equal(state, goal.Player.PlayerInfo.State);
    }

    [Fact]
    public void TheNextRoundsGoalTextShowsItsFullThreeSecondsAfterWinner()
    {
        SaveGame.Instance.BallDiffiulty = 3;
        var m = StartSinglePlayer("btnClassic", 3);
        foreach (var g in BotGoals(m)) Score(g);
        // The next round's goal text is up at 7.1 s and still up 2.8 s later, at 9.9 s. It is gone
        // by 10.2 s.
        Run("wait 7.1");
        Assert.Contains("lblGoal: \"Win 1 game in a row\"", Run("show"));
        Run("wait 2.8");
        Assert.Contains("lblGoal: \"Win 1 game in a row\"", Run("show"));
        Run("wait 0.3");
        Assert.DoesNotContain("lblGoal", Run("show"));
    }

    [Fact]
    public void AKnockedOutHolderLetsItsBallGoOnceItsObjectIsOff()
    {
        var m = StartOnline();
        var me = m.GameInfo.LocalPlayer.Player;
        me.PowerUp.ActivatePowerUp(PowerUp.Type.GravityGun);
        m.Balls[0].transform.position = me.transform.position + me.transform.forward * 8f;
        // The local player grabs a ball with the gravity gun, so it is holding the ball when
        // knocked out through goal 5.
        Run("hold Fire2", "wait 0.05", "release Fire2", "wait 0.05");
        var ball = me.PowerUp.GravBall;
        Assert.False(ball.Rigidbody.useGravity);
        Run("enter GoalTrigger#5 Ball(Clone)", "wait 3.1");
        Assert.False(me.gameObject.activeSelf);
        // Once the player's object is off, the ball has its gravity back and no holder.
        Assert.True(ball.Rigidbody.useGravity);
        Assert.Null(ball.GrabbedBy);
    }

    [Fact]
    public void TheWaveTimerCountsDownAndAtZeroRetiresTheDeadAndRebuildsTheLevel()
    {
        var m = StartSinglePlayer();
        Assert.Contains("lblTimer: \"2:59\" " + Color.white, Run("show"));
        Run("enter GoalTrigger#1 Ball(Clone)");
        var dead = m.Goals[0];
        // Starting from 5.2 s, a 0.5 s wait leaves 4.7 s. This shows as `0:04` in red, so seconds
        // are rounded down.
        m.CurrentWaveTime = 5.2f;
        Run("wait 0.5");
        Assert.Contains("lblTimer: \"0:04\" " + Color.red, Run("show"));
        Assert.True(m.GetComponent<AudioSource>().isPlaying);
        Application.isMobilePlatform = true;
        // The wave ends on mobile, so an ad is printed. The goal that was knocked out earlier is
        // retired and hidden, and the timer restarts.
        m.CurrentWaveTime = 0.05f;
        Assert.Contains("Ad shown", Printed(() => Run("wait 0.2")));
        Assert.Equal(State.Destoryed, dead.Player.PlayerInfo.State);
        Assert.False(dead.gameObject.activeSelf);
        Assert.Equal(29, m.Goals.Count(g => g.gameObject.activeSelf));
        Assert.Contains("lblTimer: \"2:59\" " + Color.white, Run("show"));
    }

    [Theory]
    [InlineData(125.7f, "2:05", false)]
    [InlineData(6.5f, "0:06", false)]
    [InlineData(5.9f, "0:05", true)]
    [InlineData(0.9f, "0:00", true)]
    public void TheTimerShowsMinutesAndSecondsRedFromFiveSeconds(float time, string text, bool red)
    {
        var m = StartSinglePlayer();
        // After the 0.05 s wait, 125.7 becomes 125.65 and shows as `2:05`. 6.5 becomes 6.45 and
        // shows `0:06` in white. 5.9 becomes 5.85 and shows `0:05` in red. 0.9 shows `0:00` in
        // red.
        m.CurrentWaveTime = time;
        Run("wait 0.05");
        Assert.Contains("lblTimer: \"" + text + "\" " + (red ? Color.red : Color.white), Run("show"));
    }

    [Fact]
    public void AJoiningPlayerReplacesABotAndALeavingOneIsKnockedOutAndRefilled()
    {
        var m = StartOnline();
        var replaced = BotGoals(m)[0].Player.PlayerInfo.Name;
        var actor = PhotonServer.Join();
        // Instantiating a `PlayerInfo` owned by the new actor is what makes the round see a
        // joining human.
        var remote = PhotonServer.InstantiateAs(actor, "PlayerInfo", Vector3.zero, Quaternion.identity).GetComponent<PlayerInfo>();
        remote.SetName("Remote");
        Run("wait 0.1");
        Assert.Contains("lblDied: \"" + replaced + " is out\"", Run("show"));
        // The newcomer takes the first bot's slot. The slots then read human, three bots,
        // newcomer.
        Assert.Equal(new[] { false, true, true, true, false }, m.GameInfo.Players.Select(p => p.Bot));
        foreach (var g in BotGoals(m)) Score(g);
        Run("wait 7.2"); // the next round takes the newcomer in
        Assert.Equal(State.Play, remote.State);
        // Leaving knocks the remote player out at once. After one frame's wait, a bot fills the
        // slot again: five players, four of them bots.
        PhotonServer.Leave(actor);
        Assert.Contains("lblDied: \"Remote is out\"", Run("show"));
        Run("wait 0.1");
        Assert.Equal(5, m.GameInfo.Players.Count);
        Assert.Equal(4, m.GameInfo.Players.Count(p => p.Bot));
        Assert.Equal("4", Find("lblCounter").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void AClientJoiningARemoteHostedRoomLoadsTheGameAndPlaysTheHostsStreamedRound()
    {
        // A room hosted by another actor, with its property table, player limit and scene name.
        // Pressing Start joins this room instead of hosting one.
        var room = PhotonServer.HostRoom(new ExitGames.Client.Photon.Hashtable { { "gm", 0 } }, 12, "Main");
        UnityEngine.Purchasing.StoreStandIn.Paid = true;
        Run("click btnMultiPlayer", "click btnClassic", "click btnStart", "click btnExplainOk", "wait 0.1");
        Assert.Equal("scene Main", Run("show").Split('\n')[0]);

        var host = room.Players[room.MasterClientId];
        GameObject Spawn(Photon.Realtime.Player owner, string prefab) => PhotonServer.InstantiateAs(owner, prefab, Vector3.zero, Quaternion.identity);
        var game = Spawn(null, "GameInfo").GetComponent<GameInfo>();
        var hosting = Spawn(host, "PlayerInfo").GetComponent<PlayerInfo>();
        var bot = Spawn(null, "PlayerInfo").GetComponent<PlayerInfo>();
        var ball = Spawn(null, "Ball").GetComponent<Ball>();
        var states = new ExitGames.Client.Photon.Hashtable();
        foreach (var p in game.Players) states[p.photonView.ViewID] = State.Play;
        PhotonServer.RPC(game.photonView.ViewID, "RpcRestartRound", states);
        PhotonServer.Send(host, game.photonView.ViewID, GameInfo.ServerState.STARTED);
        // From the checks below and at the end of the file, the fifth and sixth streamed values
        // are the player's x and z. The first three streamed values of the ball become its
        // `TargetPosition`.
        PhotonServer.Send(host, hosting.photonView.ViewID, true, "Host", false, 2, 3f, 4f, 0f, 1f, false);
        PhotonServer.Send(host, bot.photonView.ViewID, true, "Cosmo1", true, 0, -3f, 4f, 0f, 1f, false);
        PhotonServer.Send(host, ball.photonView.ViewID, 1f, 2f, 3f, 0f, 0f, 0f, 0f, 0f, 0f, false);
        // Escape opens the standings tab, whose lines are read a few steps later.
        Run("wait 1", "key Escape");

        var m = Get<GameManager>();
        Assert.Equal(3, m.Goals.Count);
        Assert.Equal(GameInfo.ServerState.STARTED, game.State);
        Assert.Contains("lblTimer: \"2:59\"", Run("show"));
        var standings = Get<GUIManager>().TabPanel.Lines.Select(l => l.Player.text).ToArray();
        Assert.Equal("Host", standings[0]);
        Assert.Contains("Cosmo1", standings);
        Assert.Equal(3f, hosting.Player.transform.position.x, 3);
        Assert.Equal(4f, hosting.Player.transform.position.z, 3);
        Assert.Equal(new Vector3(1f, 2f, 3f), ball.NetData.TargetPosition);
    }

    [Fact]
    public void ARemotePlayerIsFollowedToItsStreamedPositionAndGetsTheBallClosestToIt()
    {
        Photon.Realtime.Player actor = null;
        PlayerInfo remote = null;
        var m = StartOnline(true, () =>
        {
            actor = PhotonServer.Join();
            remote = PhotonServer.InstantiateAs(actor, "PlayerInfo", Vector3.zero, Quaternion.identity).GetComponent<PlayerInfo>();
        });
        Assert.Equal(State.Play, remote.State);
        var ball = m.Balls[0];
        // The ball is put at the spot the remote player is streamed to, so that player is nearest
        // and takes ownership of the ball.
        ball.transform.position = new Vector3(4f, 0.5f, 4f);
        PhotonServer.Send(actor, remote.photonView.ViewID, true, "Remote", false, 0, 4f, 4f, 0f, 1f, false);
        Run("wait 1.5");
        var at = remote.Player.transform.position;
        Assert.Equal(4f, at.x, 3);
        Assert.Equal(4f, at.z, 3);
        Assert.Equal(actor, ball.photonView.Owner);
        Assert.Contains("Remote", Get<GUIManager>().TabPanel.Lines.Select(l => l.Player.text));

        var me = m.GameInfo.LocalPlayer;
        var mine = me.Player.transform.position;
        // What the local player streams starts with the same six fields that `Send` uses above,
        // ending with its own x and z.
        Assert.Equal(new object[] { true, me.Name, false, 0, mine.x, mine.z }, PhotonServer.Sent(me.photonView.ViewID).Take(6));
    }

    static (GameManager, FlyController) Spectate()
    {
        var m = StartOnline();
        // Goal 5 knocks the local player out. After 4 s the fly camera has taken over, and both
        // spectator tests start from there.
        Run("enter GoalTrigger#5 Ball(Clone)", "wait 4");
        return (m, m.FlyController);
    }

    [Fact]
    public void TheSpectatorCameraFollowsAnAlivePlayerZoomsOnScrollAndFliesFreeWhenNobodyIsAlive()
    {
        var (m, fly) = Spectate();
        var watched = m.Players[fly.WatchingPlayerId];
        Assert.Equal(State.Play, watched.PlayerInfo.State);
        // The follow distance is measured to a point one unit above the watched player. It starts
        // at 10, and a scroll of 3 zooms out to 11.
        float Distance() => Vector3.Distance(Camera.main.transform.position, watched.transform.position + Vector3.up);
        Assert.Equal(10f, Distance(), 1);
        Run("scroll 3", "wait 1");
        Assert.Equal(11f, Distance(), 1);
        // With nobody alive the camera stops following, so moving the watched player must leave
        // the camera where it was.
        foreach (var p in m.GameInfo.Players) p.State = State.Dead;
        var camera = Camera.main.transform.position;
        watched.transform.position += new Vector3(5f, 0f, 5f);
        Run("wait 1");
        Assert.Equal(camera, Camera.main.transform.position);
    }

    [Fact]
    public void Fire1SwitchesTheSpectatorToTheNextAlivePlayer()
    {
        var (m, fly) = Spectate();
        int before = fly.WatchingPlayerId;
        // The fly camera reads input only while the cursor is locked, as a desktop HUD leaves it.
        Cursor.lockState = CursorLockMode.Locked;
        Run("key Fire1");
        Assert.NotEqual(before, fly.WatchingPlayerId);
        Assert.Equal(State.Play, m.Players[fly.WatchingPlayerId].PlayerInfo.State);
    }

    [Fact]
    public void NamesOfSeveralWordsReachTheMouseAxisAndTheMainCamera()
    {
        var (_, fly) = Spectate();
        Cursor.lockState = CursorLockMode.Locked;
        float before = fly.RotateAngle.x;
        // The axis name `Mouse X` and the object name `Main Camera` both contain spaces, and the
        // command parser has to keep each name whole.
        Run("axis Mouse X 0.5");
        Assert.Equal(before + 0.5f, fly.RotateAngle.x, 3);
        Assert.Contains("PPSelector", Run("inspect Main Camera"));
    }

    [Fact]
    public void EscapeTogglesTheStandingsTabShowsThemWhileHeldAndLeaveGoesToTheMenu()
    {
        var m = StartSinglePlayer();
        // Two wins put `Computer 5` at the top of the standings, shown in cyan.
        m.GameInfo.Players.Single(p => p.Name == "Computer 5").Wins = 2;
        Run("enter GoalTrigger#1 Ball(Clone)");
        var tab = Get<GUIManager>().TabPanel;
        Assert.False(tab.gameObject.activeSelf);
        Run("key Escape");
        Assert.True(tab.gameObject.activeSelf);
        var top = tab.Lines[0];
        Assert.Equal(("Computer 5", "2", Color.cyan), (top.Player.text, top.Points.text, top.Player.color));
        Assert.Contains("lblLinePlayer: \"Computer 1\" " + Color.green + "\nlblLineState: \"Out\"", Run("show"));
        Run("key Escape");
        Assert.False(tab.gameObject.activeSelf);
        // Holding Tab shows the standings only while the key is held, separately from the Escape
        // toggle.
        Run("hold Tab");
        Assert.True(tab.gameObject.activeSelf);
        Run("release Tab");
        Assert.False(tab.gameObject.activeSelf);
        Run("wait 3");
        Assert.DoesNotContain("lblGoal", Run("show"));
        // Escape opens the tab again for its Leave button. The scene then shows a menu panel.
        Run("key Escape", "click btnLeave");
        Assert.StartsWith("panel ", Run("show"));
    }

    [Theory]
    [InlineData(1920, 96f, 0.5f)]
    [InlineData(1080, 440f, 1f)]
    public void TouchControlsAreHalfSizeOnLargeScreens(int width, float dpi, float scale)
    {
        // The screen size is set before the round starts, because the touch controls are sized at
        // setup. 1920 px at 96 dpi is 20 inches across and gets half size. 1080 px at 440 dpi is
        // about 2.5 inches and keeps full size.
        Screen.width = width;
        Screen.dpi = dpi;
        StartSinglePlayer();
        Assert.Equal(scale, Find("Joystick").transform.localScale.x);
        Assert.Equal(scale, Find("KickButton").transform.localScale.x);
    }

    [Theory]
    [InlineData(true, false, true)]
    [InlineData(false, false, false)]
    [InlineData(true, true, false)]
    public void AnAdLoadedAtTheMenuShowsOnlyOnMobileWithoutTheFullVersionAndCallsBack(bool mobile, bool full, bool shown)
    {
        // Clears the private static `_adMobInterstitial` field, so the ad is loaded again by the
        // menu scene below instead of kept from an earlier test.
        typeof(Ads).GetField("_adMobInterstitial", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        EngineHost.LoadScene("Menu");
        EngineHost.RunFrame(1f / 60f);
        if (full) BuyFullVersion();
        Application.isMobilePlatform = mobile;
        bool called = false;
        // The callback must run whether or not the ad is shown, so callers can always continue.
        Assert.Equal(shown, Printed(() => Ads.ShowAd(() => called = true)).Contains("Ad shown"));
        Assert.True(called);
    }
}
