/*
 * Runs a networked round on Photon. Awake sends the client back to the menu when it is not in a
 * room, and on the master it creates the shared GameInfo. StartGame clears the last round, builds
 * a goal and player body per PlayerInfo, then calls OnShrink, which regenerates the arena, resets
 * the wave timer and, on the master, tops up or trims the balls. FixedUpdate counts the wave down,
 * and the master shrinks when it runs out. Each death runs the Dead coroutine, which picks a
 * winner, updates the save, and restarts the round or leaves.
 */
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviourPunCallbacks {
    /// <summary>
    /// Maps the number of players still in Play to a ball count; evaluated in LoadLevel.
    /// </summary>
    public AnimationCurve PlayerBallRatio;
    public Player PlayerPrefab;
    public Player EnemyPrefab;
    public Ball BallPrefab;
    public Ball FootBallPrefab;
    public Bomb BombPrefab;

    [HideInInspector]
    public FlyController FlyController;

    [HideInInspector]
    public LevelGenerator LevelGenerator;

    [HideInInspector]
    public MusicLibrary MusicLibrary;

    [HideInInspector]
    public PowerUpSpawner Spawner;

    protected AudioSource Ticker;

    public GUIManager GUIManager { get; protected set; }

    [HideInInspector]
    public GameInfo GameInfo;

    [HideInInspector]
    public KdTree<Goal> Goals;

    [HideInInspector]
    public KdTree<Ball> Balls;

    [HideInInspector]
    public KdTree<Player> Players;

    [HideInInspector]
    public Controller User;

    [HideInInspector]
    public float CurrentWaveTime;

    /// <summary>
    /// Seconds per wave, copied into CurrentWaveTime each time LoadLevel runs.
    /// </summary>
    public float WaveTime = 180f;
    public bool  DebugImmortable      = false;
    public bool  DebugFilm            = false;
    public bool  RandomSeed           = true;
    /// <summary>
    /// Written to Time.timeScale on every physics step, so it overrides any other change to the
    /// time scale.
    /// </summary>
    public float DebugGameSpeed       = 1;


    public enum GameMode {
        BALL,
        FOOTBALL,
        BOMB
    }

    private void Awake() {
        if (!PhotonNetwork.InRoom) {
            SceneManager.LoadScene("Menu");
            return;
        }

        // Only the master spawns GameInfo, as a room object; on other clients this line leaves the
        // field as it is.
        if (GameInfo == null && PhotonNetwork.IsMasterClient) {
            this.GameInfo = PhotonNetwork.InstantiateSceneObject("GameInfo", Vector3.zero, Quaternion.identity).GetComponent<GameInfo>();
        }
        Ticker = GetComponent<AudioSource>();
        LevelGenerator = FindObjectOfType<LevelGenerator>();
        GUIManager = FindObjectOfType<GUIManager>();
        User = FindObjectOfType<Controller>();
        FlyController = FindObjectOfType<FlyController>();
        MusicLibrary = FindObjectOfType<MusicLibrary>();
        Spawner = FindObjectOfType<PowerUpSpawner>();
    }

    private void Start() {
        Balls   = new KdTree<Ball>(autoTick: true);
        Goals   = new KdTree<Goal>(autoTick: true);
        Players = new KdTree<Player>(autoTick: true);

        GUIManager.TabPanel.UpdateUI();
    }

    public int PlayersAlive {
        get {
            // Counts players in Play or EndCut, so a winner in its end cut still counts as alive.
            // Gives 0 before Start has made the tree.
            return Players == null ? 0 : Players.CountAll(p => { return p.PlayerInfo.State == PlayerInfo.PlayerStateCode.Play || p.PlayerInfo.State == PlayerInfo.PlayerStateCode.EndCut; });
        }
    }

    public void UpdateUI() {
        if (this.GUIManager != null && this.GUIManager.TabPanel != null) GUIManager.TabPanel.UpdateUI();
    }

    public void GameCleanUp() {
        // The fly camera is on whenever the local player is not in Play. Player bodies are
        // parented under their goals in StartGame, so destroying the goals removes them and
        // Players only needs clearing.
        FlyController.gameObject.SetActive(GameInfo.LocalPlayer.State != PlayerInfo.PlayerStateCode.Play);
        for (int i = Goals.Count - 1; i >= 0; i--) {
            Destroy(Goals[i].gameObject);
        }
        Goals.Clear();
        Players.Clear();

        if (PhotonNetwork.IsMasterClient) {
            // Only the master removes the networked balls, taking ownership of each one before
            // destroying it.
            for (int i = Balls.Count - 1; i >= 0; i--) {
                Balls[i].TransferOwnerShip(PhotonNetwork.LocalPlayer);
                PhotonNetwork.Destroy(Balls[i].gameObject);
            }
            // The destroy takes effect at the end of the frame; the next level counts its balls now.
            Balls.Clear();
        }
    }

    public void StartGame() {
        GameCleanUp();

        var players = GameInfo.Players.ToArray();
        // Sorting by ViewID gives every client the same goal order, since view IDs are shared
        // across the room.
        System.Array.Sort(players, (a, b) => a.photonView.ViewID - b.photonView.ViewID);
        foreach (var p in players) {
            if (p.State == PlayerInfo.PlayerStateCode.Destoryed) continue;

            var goal = Instantiate(LevelGenerator.GoalPrefab.gameObject, LevelGenerator.transform).GetComponent<Goal>();
            Goals.Add(goal);

            // The local player gets the controllable prefab and, outside bomb mode, its flags.
            // Everyone else gets the enemy prefab with a NetFollower, and bots also get an Enemy
            // component.
            if (p == GameInfo.LocalPlayer) {
                goal.Player = Instantiate(PlayerPrefab.gameObject, this.transform).GetComponent<Player>();
                goal.ShowPlayerName = false;
                goal.SetFlags(MenuManager.Game_Mode != GameMode.BOMB);
            } else {
                goal.Player = Instantiate(EnemyPrefab.gameObject, this.transform).GetComponent<Player>();
                goal.SetFlags(false);

                if (!p.Bot) {
                    goal.ShowPlayerName = true;
                } else {
                    goal.ShowPlayerName = false;
                    goal.Player.gameObject.AddComponent<Enemy>();
                }

                goal.Player.gameObject.AddComponent<NetFollower>();
            }

            goal.Player.PlayerInfo = p;
            p.Player = goal.Player;
            goal.Player.Goal = goal;
            goal.Player.transform.parent = goal.transform;
            goal.UpdatePlayerName();
            goal.SetIdentity(p.Color, p.Name);

            Players.Add(goal.Player);

            // A player already dead when the round is built is stopped at once. If that is the
            // local player, the view moves to the free camera.
            if (p.State == PlayerInfo.PlayerStateCode.Dead) {
                SetStop(goal.Player);
                if (p == GameInfo.LocalPlayer) ToFreeCamera();
            }
        }

        GUIManager.TabPanel.Visible = false;
        if (MenuManager.Game_SinglePlayer) {
            // Picks the singular or plural text by the wins left and puts that count in place of
            // "&1".
            if (MenuManager.Game_SinglePlayerWinsLeft == 1) {
                GUIManager.ShowShortText(I18n.Fields["win_x_in_a_row"].Replace("&1", MenuManager.Game_SinglePlayerWinsLeft.ToString()));
            } else {
                GUIManager.ShowShortText(I18n.Fields["win_xs_in_a_row"].Replace("&1", MenuManager.Game_SinglePlayerWinsLeft.ToString()));
            }
        }
        OnShrink();
    }

    internal void OnShrink() {
        LoadLevel();
        GUIManager.TabPanel.UpdateUI();
    }

    private void LoadLevel() {
        this.GameInfo.FullNetUpdate();
        // The curve is read at the number of players in Play, floored at 1 and rounded: a value of
        // 7.4 gives 7 balls, and 0.3 gives 1.
        float ballcount = Mathf.Max(1, PlayerBallRatio.Evaluate(Players.CountAll(p => { return p.PlayerInfo.State == PlayerInfo.PlayerStateCode.Play; })) * ( Crossplattform.isMobile ? 1f : 1f));
        ballcount = Mathf.Round(ballcount);
        // On mobile the balls are capped at 35. With more than 20 goals, physics runs 6 solver
        // iterations at 50 steps a second; otherwise it runs 1 iteration at 35 steps a second.
        if (Crossplattform.isMobile) {
            ballcount = Mathf.Min(ballcount, 35);

            if (Goals.Count > 20) {
                Physics.defaultSolverIterations = 6;
                Time.fixedDeltaTime = 0.02f;
                Time.maximumDeltaTime = 0.05f;
            } else {
                Physics.defaultSolverIterations = 1;
                Time.fixedDeltaTime = 0.028571429f;
                Time.maximumDeltaTime = 0.05f;
            }
        }

        LevelGenerator.Generate();
        GUIManager.SetAlive(PlayersAlive);
        CurrentWaveTime = this.WaveTime;

        if (PhotonNetwork.IsMasterClient) {
            // count changed
            float wantBalls = ballcount - Balls.Count;
            for (int i = 0; i < wantBalls; i++) {
                // Spawn points sit 1 to 10 units up and within 80 percent of the arena radius on
                // the ground plane.
                var spawnPos = Vector3.up * UnityEngine.Random.Range(1f, 10f) + Vector3.Scale(UnityEngine.Random.insideUnitSphere, new Vector3(1f, 0, 1f) * LevelGenerator.Radius * 0.8f);
                switch (MenuManager.Game_Mode) {
                    case GameMode.BALL:     PhotonNetwork.InstantiateSceneObject(BallPrefab.gameObject.name,     spawnPos, Quaternion.identity); break;
                    case GameMode.FOOTBALL: PhotonNetwork.InstantiateSceneObject(FootBallPrefab.gameObject.name, spawnPos, Quaternion.identity); break;
                    case GameMode.BOMB:     PhotonNetwork.InstantiateSceneObject(BombPrefab.gameObject.name,    spawnPos, Quaternion.identity); break;
                }
            }

            for (int i = Balls.Count - 1; i >= ballcount; i--) {
                Balls[i].TransferOwnerShip(PhotonNetwork.LocalPlayer);
                PhotonNetwork.Destroy(Balls[i].gameObject);
            }

            // Randomize Ball seeds
            if (!RandomSeed) Random.InitState(0);
            else UnityEngine.Random.InitState(System.Environment.TickCount);


            // The null filter drops entries whose objects Unity has already destroyed.
            foreach (var b in Balls.FindAll(b => b != null)) {
                b.ResetBall();
            }
        }

        foreach (Goal g in Goals) {
            g.ResetGoal();
        }

        // Only players still in Play are reset; dead ones stay stopped.
        foreach (Player p in Players) {
            if (p.PlayerInfo.State == PlayerInfo.PlayerStateCode.Play) {
                p.ResetPlayer();
            }
        }

        foreach (Goal g in Goals.FindAll(g => g.Player.GetComponent<Enemy>() != null)) {
            g.Player.GetComponent<Enemy>().ShuffleStragegy();
        }

        Spawner.ResetPowerUps();
    }

    /// <summary>
    /// The master gives the newcomer a bot's place: the first bot found is killed if still playing,
    /// then destroyed, and the round state is sent to the new actor. Every client then refreshes
    /// GameInfo and the tab panel.
    /// </summary>
    public override void OnPlayerEnteredRoom(Photon.Realtime.Player newPlayer) {
        Debug.Log("Player " + newPlayer.ActorNumber + " joined!");

        if (PhotonNetwork.IsMasterClient) {
            var playerBot = this.GameInfo.Players.Find(p => p.Bot);
            if (playerBot != null) {
                if (playerBot.State == PlayerInfo.PlayerStateCode.Play || playerBot.State == PlayerInfo.PlayerStateCode.EndCut) playerBot.Dead(false);
                PhotonNetwork.Destroy(playerBot.gameObject);
            }

            // Send game state...
            this.GameInfo.SendRoundState(newPlayer);
        }
        this.GameInfo.FullNetUpdate();
        GUIManager.TabPanel.UpdateUI();
    }

    public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer) {
        Debug.Log("Player " + otherPlayer.ActorNumber + " left!");

        // Each PlayerInfo owned by the leaving actor that is still in Play or EndCut is marked
        // Dead and sent through the normal death path, without the fall animation.
        foreach (var player in GameInfo.Players.FindAll(p => p.photonView.OwnerActorNr == otherPlayer.ActorNumber && (p.State == PlayerInfo.PlayerStateCode.Play || p.State == PlayerInfo.PlayerStateCode.EndCut))) {
            player.State = PlayerInfo.PlayerStateCode.Dead;
            OnPlayerIsDead(player.Player, false);
        }

        // The master adds a bot while the player count is at or below GameInfo.MIN_PLAYER.
        if (PhotonNetwork.IsMasterClient && GameInfo.Players.Count <= GameInfo.MIN_PLAYER) this.GameInfo.AddBot(this.GameInfo.Players.Count);
        this.GameInfo.FullNetUpdate();
        GUIManager.TabPanel.UpdateUI();
    }

    private void FixedUpdate() {
        Balls.UpdatePositions();
        Goals.UpdatePositions();
        Players.UpdatePositions();

        if (GameInfo != null && GameInfo.State == GameInfo.ServerState.STARTED) {
            // Inside FixedUpdate, Time.deltaTime is the fixed step, so the timer drops by
            // fixedDeltaTime on each step.
            CurrentWaveTime -= Time.deltaTime;
            GUIManager.SetCircleTime(CurrentWaveTime);

            // The ticker starts as the timer enters the window above 4 and up to 5 seconds. The
            // isPlaying check keeps it from restarting on every step.
            if (CurrentWaveTime <= 5 && CurrentWaveTime > 4 && !Ticker.isPlaying) {
                Ticker.Play();
            }

            // Once the timer is below zero, every step shows an ad and, on the master, calls
            // Shrink, until CurrentWaveTime is raised again.
            if (CurrentWaveTime < 0) {
                Ads.ShowAd();
                if (PhotonNetwork.IsMasterClient) {
                    GameInfo.Shrink();
                }
            }
        }

        Time.timeScale = DebugGameSpeed;
    }

    private void Update() {
        // With DebugFilm on, P toggles the fly camera and U toggles the first Canvas found.
        if (DebugFilm && Input.GetKeyDown(KeyCode.P)) FlyController.gameObject.SetActive(!FlyController.gameObject.activeSelf);
        if (DebugFilm && Input.GetKeyDown(KeyCode.U)) FindObjectOfType<Canvas>().enabled = !FindObjectOfType<Canvas>().enabled;
    }

    public void OnPlayerIsDead(Player player, bool byExplosion) {
        StartCoroutine(Dead(player, byExplosion));
    }

    private IEnumerator Dead(Player player, bool byExplosion) {
        if (byExplosion) player.FallAnimationStart();
        if (player.Goal != null && MenuManager.Game_Mode != GameMode.BOMB) {
            player.Goal.SetColor(Color.red);
            player.Goal.Sound();
        }

        GUIManager.ShowDie(player.PlayerInfo.Name, player.PlayerInfo.Color);
        GUIManager.SetAlive(PlayersAlive);
        GUIManager.TabPanel.UpdateUI();

        bool iDied = player.PlayerInfo == this.GameInfo.LocalPlayer;
        bool iWon = false;
        Player Winner = null;

        if (iDied) {
            GUIManager.ShowShortText(I18n.Fields["you_died"]);
            // The rank adds one to the players still counted alive, so with 3 left the local
            // player ranks 4.
            Analytics.CustomEvent("EndGame", new Dictionary<string, object>
            {
                { "Rank", PlayersAlive + 1 }
            });
        }

        // When one player is left, the first found in Play is the winner. It is moved to EndCut,
        // so PlayersAlive still counts it while later lookups for Play skip it. A winner with a
        // Controller is the local player.
        if (PlayersAlive == 1) {
            Winner = Players.Find(p => { return p.PlayerInfo.State == PlayerInfo.PlayerStateCode.Play; });
            iWon = Winner.GetComponent<Controller>() != null;
            Winner.PlayerInfo.Wins++;
            Winner.PartyAnimationStart();
            MusicLibrary.WinSong.Play();
            Winner.PlayerInfo.State = PlayerInfo.PlayerStateCode.EndCut;

            yield return new WaitForSeconds(4);

            if (iWon) {
                GUIManager.ShowShortText(I18n.Fields["winner"]);
                Analytics.CustomEvent("EndGame", new Dictionary<string, object>
                {
                    { "Rank", 1}
                });

                // Multiplayer wins are saved per mode, with bomb wins added to BallWin.
                // Single-player wins are handled in CheckSinglePlayerLeave instead.
                if (!MenuManager.Game_SinglePlayer) {
                    switch(MenuManager.Game_Mode) {
                        case GameMode.BALL:     SaveGame.Instance.BallWin += 1; break;
                        case GameMode.FOOTBALL: SaveGame.Instance.FootballWin += 1; break;
                        case GameMode.BOMB:     SaveGame.Instance.BallWin += 1; break;
                    }
                    SaveGame.Save();
                }
            }
        }

        // Every death waits 3 seconds here, plus 4 more before this point when a winner was found.
        yield return new WaitForSeconds(3);

        // In single player, a local death or the last required win leaves the room and skips the
        // stop, camera and restart below.
        if (CheckSinglePlayerLeave(iDied, iWon)) {
            Leave();
            yield break;
        }

        if (player != null) SetStop(player);

        if (iDied) {
            if (this.GameInfo.LocalPlayer.State == PlayerInfo.PlayerStateCode.Dead || this.GameInfo.LocalPlayer.State == PlayerInfo.PlayerStateCode.Destoryed) {
                ToFreeCamera();
                Ads.ShowAd();
            }
        }

        // Only a death that decided a winner restarts the round, and only on the master.
        if (Winner != null && PhotonNetwork.IsMasterClient) {
            this.GameInfo.RestartRound();
        }
    }

    private void SetStop(Player player) {
        if (player.Goal != null) player.Goal.SetStop();
        player.MoveAway = true;
    }

    /// <summary>
    /// Returns true when a single-player run ends: on a local death, or when a win brings the wins
    /// left to 0. On that last win the mode's saved difficulty rises by one only if the played
    /// difficulty equals it, so with a saved 3, playing 3 gives 4 and playing 2 keeps 3.
    /// </summary>
    private bool CheckSinglePlayerLeave(bool died, bool win) {
        if (!MenuManager.Game_SinglePlayer) return false;
        if (died) return true;
        if (!win) return false;

        MenuManager.Game_SinglePlayerWinsLeft--;
        if (MenuManager.Game_SinglePlayerWinsLeft > 0) return false;

        switch (MenuManager.Game_Mode) {
            case GameMode.BALL:     SaveGame.Instance.BallDiffiulty += MenuManager.Game_Difficulty == SaveGame.Instance.BallDiffiulty ? 1 : 0; break;
            case GameMode.FOOTBALL: SaveGame.Instance.FootballDiffiulty += MenuManager.Game_Difficulty == SaveGame.Instance.FootballDiffiulty ? 1 : 0; break;
            case GameMode.BOMB:     SaveGame.Instance.BombDiffiulty += MenuManager.Game_Difficulty == SaveGame.Instance.BombDiffiulty ? 1 : 0; break;
        }
        SaveGame.Save();
        return true;
    }

    /// <summary>
    /// Hides the local body if one is still found, then switches on the fly camera.
    /// </summary>
    private void ToFreeCamera() {
        Controller lastPlayer = FindObjectOfType<Controller>();
        if (lastPlayer != null && lastPlayer.Player != null && lastPlayer.Player.gameObject != null) {
            lastPlayer.Player.gameObject.SetActive(false);
        }
        FlyController.gameObject.SetActive(true);
    }

    public void Leave() {
        PhotonNetwork.LeaveRoom(true);
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Fires once the room is left, whether by Leave or otherwise, and returns to the menu scene.
    /// </summary>
    public override void OnLeftRoom() {
        SceneManager.LoadScene("Menu");
    }
}
