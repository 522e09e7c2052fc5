using System;
using System.IO;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;
using State = PlayerInfo.PlayerStateCode;

public class RoundTests : GameTest
{
    static GameManager StartOnline(bool buy = true, Action beforeTheRound = null)
    {
        UnityEngine.Purchasing.StoreStandIn.Paid = buy;
        Run("click btnMultiPlayer", "click btnClassic", "click btnStart", "click btnExplainOk");
        for (int i = 0; i < 10 && Get<GameInfo>() == null; i++) EngineHost.RunFrame(1f / 60f);
        beforeTheRound?.Invoke();
        Run("wait 0.2");
        return Get<GameManager>();
    }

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
            Assert.EndsWith((i + 1).ToString(), bots[i].Name);
            Assert.DoesNotContain("Computer", bots[i].Name);
        }
        Assert.Equal(GameInfo.ServerState.STARTED, m.GameInfo.State);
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
        foreach (var p in m.GameInfo.Players.Where(p => p.Bot).Skip(goals - 1)) p.State = State.Dead;
        m.CurrentWaveTime = 0.01f;
        Run("wait 0.1");
        var ring = m.Goals.Where(g => g.gameObject.activeSelf).ToArray();
        Assert.Equal(goals, ring.Length);
        Assert.Equal(radius, Get<LevelGenerator>().Radius, 2);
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
        Run("enter GoalTrigger#1 Ball(Clone)");
        var shown = Run("show");
        Assert.Contains("lblDied: \"Computer 1 is out\" " + Color.green, shown);
        Assert.Contains("lblCounter: \"29\"", shown);
        Assert.Equal(Color.red, GoalColor(goal));
        Assert.Equal("Out", Get<GUIManager>().TabPanel.Lines.Single(l => l.Player.text == "Computer 1").State.text);
        Assert.False(goal.Stop);
        Run("wait 3.1");
        Assert.True(goal.Stop);
    }

    [Fact]
    public void TheLastOneAliveWinsAndTheMasterStartsTheNextRound()
    {
        var m = StartOnline();
        var me = m.GameInfo.LocalPlayer;
        foreach (var g in BotGoals(m)) Score(g);
        Assert.Equal(1, me.Wins);
        Assert.True(Get<MusicLibrary>().WinSong.isPlaying);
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
    public void OwnDeathSaysYouDiedAndFreesTheCameraWithNoAdForTheFullVersion()
    {
        var m = StartOnline();
        Application.isMobilePlatform = true;
        var fly = m.FlyController;
        Assert.False(fly.gameObject.activeSelf);
        Run("enter GoalTrigger#5 Ball(Clone)");
        Assert.Contains("lblGoal: \"You died!\"", Run("show"));
        Assert.DoesNotContain("Ad shown", Printed(() => Run("wait 3.1")));
        Assert.True(fly.gameObject.activeSelf);
        Assert.False(m.GameInfo.LocalPlayer.Player.gameObject.activeSelf);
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
        if (ballOfAnotherActor) ball.photonView.TransferOwnership(PhotonServer.Join());
        var goal = BotGoals(m)[0];
        if (closed) goal.SetStop();
        Score(goal);
        Assert.Equal(state, goal.Player.PlayerInfo.State);
    }

    [Fact]
    public void TheWaveTimerCountsDownAndAtZeroRetiresTheDeadAndRebuildsTheLevel()
    {
        var m = StartSinglePlayer();
        Assert.Contains("lblTimer: \"2:59\" " + Color.white, Run("show"));
        Run("enter GoalTrigger#1 Ball(Clone)");
        var dead = m.Goals[0];
        m.CurrentWaveTime = 5.2f;
        Run("wait 0.5");
        Assert.Contains("lblTimer: \"0:04\" " + Color.red, Run("show"));
        Assert.True(m.GetComponent<AudioSource>().isPlaying);
        Application.isMobilePlatform = true;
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
        var remote = PhotonServer.InstantiateAs(actor, "PlayerInfo", Vector3.zero, Quaternion.identity).GetComponent<PlayerInfo>();
        remote.SetName("Remote");
        Run("wait 0.1");
        Assert.Contains("lblDied: \"" + replaced + " is out\"", Run("show"));
        Assert.Equal(new[] { false, true, true, true, false }, m.GameInfo.Players.Select(p => p.Bot));
        foreach (var g in BotGoals(m)) Score(g);
        Run("wait 7.2"); // the next round takes the newcomer in
        Assert.Equal(State.Play, remote.State);
        PhotonServer.Leave(actor);
        Assert.Contains("lblDied: \"Remote is out\"", Run("show"));
        Run("wait 0.1");
        Assert.Equal(5, m.GameInfo.Players.Count);
        Assert.Equal(4, m.GameInfo.Players.Count(p => p.Bot));
        Assert.Equal("4", Find("lblCounter").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void PlayerBallAndRoundStateStreamsReadBackAsWritten()
    {
        var m = StartSinglePlayer();
        var info = new PhotonMessageInfo(null, PhotonNetwork.Time);
        void Stream(IPunObservable from, IPunObservable to)
        {
            var written = new PhotonStream(true);
            from.OnPhotonSerializeView(written, info);
            to.OnPhotonSerializeView(new PhotonStream(false, written.ToArray()), info);
        }

        var me = m.GameInfo.LocalPlayer;
        var bot = m.GameInfo.Players[1];
        me.Wins = 3;
        me.InputShoot = true;
        me.Player.transform.position = new Vector3(1f, 1f, 2f);
        me.Player.Input.LookX = 0.5f;
        me.Player.Input.LookZ = -0.5f;
        Stream(me, bot);
        var at = me.Player.transform.position;
        Assert.Equal((me.Name, false, 3, at.x, at.z, 0.5f, -0.5f, true), (bot.Name, bot.Bot, bot.Wins, bot.PositionX, bot.PositionZ, bot.LookX, bot.LookZ, bot.InputShoot));

        Ball a = m.Balls[0], b = m.Balls[1];
        a.Rigidbody.position = new Vector3(1f, 2f, 3f);
        a.Rigidbody.velocity = new Vector3(0f, 0f, 4f);
        a.Rigidbody.angularVelocity = new Vector3(5f, 6f, 7f);
        b.Rigidbody.position = new Vector3(1f, 2f, 0f);
        Stream(a, b);
        Assert.Equal((new Vector3(1f, 2f, 3f), new Vector3(0f, 0f, 4f), new Vector3(5f, 6f, 7f), false),
            (b.NetData.TargetPosition, b.Rigidbody.velocity, b.Rigidbody.angularVelocity, b.Grabbed));

        m.GameInfo.State = GameInfo.ServerState.STARTED;
        var round = new PhotonStream(true);
        m.GameInfo.OnPhotonSerializeView(round, info);
        m.GameInfo.State = GameInfo.ServerState.WAIT;
        m.GameInfo.OnPhotonSerializeView(new PhotonStream(false, round.ToArray()), info);
        Assert.Equal(GameInfo.ServerState.STARTED, m.GameInfo.State);
    }

    [Fact]
    public void ARemotePlayerIsFollowedToItsPositionAndGetsTheBallClosestToIt()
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
        ball.transform.position = new Vector3(4f, 0.5f, 4f);
        remote.PositionX = remote.PositionZ = 4f;
        Run("wait 1.5");
        var at = remote.Player.transform.position;
        Assert.Equal(4f, at.x, 3);
        Assert.Equal(4f, at.z, 3);
        Assert.Equal(actor, ball.photonView.Owner);
    }

    static (GameManager, FlyController) Spectate()
    {
        var m = StartOnline();
        Run("enter GoalTrigger#5 Ball(Clone)", "wait 4");
        return (m, m.FlyController);
    }

    [Fact]
    public void TheSpectatorCameraFollowsAnAlivePlayerZoomsOnScrollAndFliesFreeWhenNobodyIsAlive()
    {
        var (m, fly) = Spectate();
        var watched = m.Players[fly.WatchingPlayerId];
        Assert.Equal(State.Play, watched.PlayerInfo.State);
        float Distance() => Vector3.Distance(Camera.main.transform.position, watched.transform.position + Vector3.up);
        Assert.Equal(10f, Distance(), 1);
        Run("scroll 3", "wait 1");
        Assert.Equal(11f, Distance(), 1);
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
    public void EscapeTogglesTheStandingsTabShowsThemWhileHeldAndLeaveGoesToTheMenu()
    {
        var m = StartSinglePlayer();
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
        Run("hold Tab");
        Assert.True(tab.gameObject.activeSelf);
        Run("release Tab");
        Assert.False(tab.gameObject.activeSelf);
        Run("wait 3");
        Assert.DoesNotContain("lblGoal", Run("show"));
        Run("key Escape", "click btnLeave");
        Assert.StartsWith("panel ", Run("show"));
    }

    [Theory]
    [InlineData(1920, 96f, 0.5f)]
    [InlineData(1080, 440f, 1f)]
    public void TouchControlsAreHalfSizeOnLargeScreens(int width, float dpi, float scale)
    {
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
        typeof(Ads).GetField("_adMobInterstitial", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        EngineHost.LoadScene("Menu");
        EngineHost.RunFrame(1f / 60f);
        if (full) BuyFullVersion();
        Application.isMobilePlatform = mobile;
        bool called = false;
        Assert.Equal(shown, Printed(() => Ads.ShowAd(() => called = true)).Contains("Ad shown"));
        Assert.True(called);
    }
}
