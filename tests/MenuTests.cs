/*
 * Drives the menu scene the way a player would, through Run's click, set and wait commands and a
 * few direct MenuManager calls. It checks panel moves, saved and reapplied settings, purchases,
 * the how-to-play panel, multiplayer rooms and translated labels. Restart repeats a program start
 * on the same save folder so saved values can be checked after the menu reloads. Purchases go
 * through when a test sets the store's Paid flag and end in a store error otherwise, while rooms
 * and connection failures come from PhotonServer.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using P = MenuManager.MenuPanel;

public class MenuTests : GameTest
{
    /// <summary>
    /// Captured once, when the class is first used, before any test overwrites the shared
    /// Screen.resolutions; Dispose puts it back.
    /// </summary>
    static readonly Resolution[] Monitor = Screen.resolutions;

    static MenuManager Menu => Get<MenuManager>();
    static string Label(string name) => Find(name).GetComponent<Text>().text;
    /// <summary>
    /// Matches any scene object by name and uses activeInHierarchy, so an object under an inactive
    /// panel counts as hidden.
    /// </summary>
    static bool Shown(string name) => EngineHost.SceneObjects.Any(go => go.name == name && go.activeInHierarchy);
    static T Ui<T>(string name) where T : Component => Find(name).GetComponent<T>();
    static string[] Options => Ui<Dropdown>("ddResolution").options.Select(o => o.text).ToArray();

    // A new start of the program on the same save folder.
    static void Restart()
    {
        // Unlike the GameTest constructor it leaves Steam, the store, the platform and the screen
        // alone, so a test can set those before restarting; the panel and Demo statics are set
        // back as at a first start.
        EngineHost.Reset();
        SaveGame.Reload();
        (MenuManager.CurrentPanel, MenuManager.Demo) = (P.START, true);
        EngineHost.LoadScene("Menu");
        EngineHost.RunFrame(1f / 60f);
    }

    static void ToMultiplayer(string mode)
    {
        BuyFullVersion();
        // The full version is bought first, as an unpaid multiplayer click ends in a store error
        // message.
        Run("click btnMultiPlayer", "click " + mode, "click btnStart", "click btnExplainOk");
    }

    public override void Dispose()
    {
        // Restored before base.Dispose, whose assertion on engine exceptions may throw and would
        // skip this line.
        Screen.resolutions = Monitor;
        base.Dispose();
    }

    [Fact]
    public void TheButtonsOpenTheirPanelsBackReturnsAndExitQuits()
    {
        Assert.Equal(P.START, MenuManager.CurrentPanel);
        Assert.Equal("Exit", Label("lblExit"));
        Run("click btnSinglePlayer");
        Assert.Equal(P.SINGLE_PLAYER_GAME_TYPE, MenuManager.CurrentPanel);
        Assert.True(Shown("btnClassic") && Shown("btnFootball") && Shown("btnBomb"));
        Assert.Equal("Back", Label("lblExit"));
        Run("click btnExit", "click btnSettings");
        Assert.Equal(P.SETTINGS, MenuManager.CurrentPanel);
        Run("click btnExit");
        BuyFullVersion();
        Run("click btnMultiPlayer", "click btnBomb");
        Assert.Equal(P.MULTI_PLAYER, MenuManager.CurrentPanel);
        Assert.False(MenuManager.Game_SinglePlayer);
        // Two Backs walk MULTI_PLAYER to MULTI_PLAYER_GAME_TYPE and then to START; only an Exit
        // pressed on START requests quitting.
        Run("click btnExit", "click btnExit");
        Assert.Equal(P.START, MenuManager.CurrentPanel);
        Assert.False(EngineHost.QuitRequested);
        Run("click btnExit");
        Assert.True(EngineHost.QuitRequested);
    }

    [Theory]
    [InlineData(P.SETTINGS, P.START)]
    [InlineData(P.END_ROUND, P.START)]
    [InlineData(P.KICKSTARTER, P.START)]
    [InlineData(P.IAP, P.START)]
    [InlineData(P.SINGLE_PLAYER_GAME_TYPE, P.START)]
    [InlineData(P.MULTI_PLAYER_GAME_TYPE, P.START)]
    [InlineData(P.SINGLE_PLAYER_COINS, P.SINGLE_PLAYER_GAME_TYPE)]
    [InlineData(P.MULTI_PLAYER, P.MULTI_PLAYER_GAME_TYPE)]
    [InlineData(P.MESSAGE, P.SETTINGS)]
    public void BackLeadsWhereTheMenusTableSays(P from, P to)
    {
        BuyFullVersion();
        if (from == P.MESSAGE)
        {
            // The message is opened over SETTINGS, and Back from it is expected to return there.
            Menu.Navigate(P.SETTINGS);
            Menu.Message("hello");
        }
        else Menu.Navigate(from);
        Run("click btnExit");
        Assert.Equal(to, MenuManager.CurrentPanel);
    }

    [Fact]
    public void TheNameIsSavedOnChangeAndNamesTheLocalPlayer()
    {
        Assert.Equal("Players online: 0", Label("lblPlayersOnline"));
        Run("set inputName Bob");
        // Reloading from disk shows that setting the field wrote the save at once, without an
        // explicit Save call.
        SaveGame.Reload();
        Assert.Equal("Bob", SaveGame.Instance.PlayerName);
        StartSinglePlayer();
        Assert.Equal("Bob", Get<GameInfo>().LocalPlayer.Name);
    }

    [Fact]
    public void WithSteamTheProfileShowsSteamsNameAndPlayerCountAndIsLocked()
    {
        // Steam is up before the restart, so the menu sees it while loading; the name comes from
        // Steam, is saved and locked, and the online count is Steam's 42.
        Steamworks.SteamStandIn.Start("Alice", 42);
        Restart();
        Run("wait 0.1");
        Assert.Equal("Alice", Ui<InputField>("inputName").text);
        Assert.False(Ui<InputField>("inputName").interactable);
        Assert.Equal("Players online: 42", Label("lblPlayersOnline"));
        Assert.Equal("Alice", SaveGame.Instance.PlayerName);
    }

    [Fact]
    public void SettingsAreSavedAppliedAndKeptAfterARestart()
    {
        Run("click btnSettings");
        Assert.Equal("1920 x 1080", Options[Ui<Dropdown>("ddResolution").value]);
        // Index 2 of the default list is 1366 x 768; each setting reaches the screen or mixer as
        // soon as it changes.
        Run("set ddResolution 2", "set tglFullscreen false", "set sldVolume -20");
        Assert.Equal((1366, 768, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.True(Menu.Mixer.GetFloat("MasterVolume", out float volume) && volume == -20f);
        SaveGame.Instance.QualityLevel = 1;
        SaveGame.Save();

        // Screen and quality go back to the defaults before the restart, so the checks after it
        // show the saved values are reapplied at start-up.
        Screen.SetResolution(1920, 1080, true);
        QualitySettings.SetQualityLevel(5);
        Restart();
        Assert.Equal((1366, 768, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.True(Menu.Mixer.GetFloat("MasterVolume", out volume) && volume == -20f);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Run("click btnSettings");
        Assert.Equal("1366 x 768", Options[Ui<Dropdown>("ddResolution").value]);
        Assert.False(Ui<Toggle>("tglFullscreen").isOn);
        Assert.Equal(-20f, Ui<Slider>("sldVolume").value);
    }

    [Theory]
    [InlineData("800x600 1024x768 1024x768", "800x600", "1024 x 768|800 x 600", 1)]
    [InlineData("800x600 1024x768 800x600", "1024x768", "800 x 600|1024 x 768|800 x 600", 1)]
    [InlineData("800x600 1024x768", "640x480", "1024 x 768|800 x 600", 0)]
    public void TheResolutionListDropsAdjacentRepeatsAndSelectsTheSavedSize(string sizes, string saved, string options, int selected)
    {
        Resolution Size(string s) => new Resolution { width = int.Parse(s.Split('x')[0]), height = int.Parse(s.Split('x')[1]) };
        // The list comes out in reverse of Screen.resolutions, dropping a repeat only when next to
        // its copy: in the first row the two adjacent 1024x768 give one entry and saved 800x600 is
        // index 1; in the second the two 800x600 are apart and all three stay; a saved size not
        // listed, 640x480, selects index 0.
        Screen.resolutions = sizes.Split(' ').Select(Size).ToArray();
        (SaveGame.Instance.ScreenResolutionX, SaveGame.Instance.ScreenResolutionY) = (Size(saved).width, Size(saved).height);
        Run("click btnSettings");
        Assert.Equal(options, string.Join("|", Options));
        Assert.Equal(selected, Ui<Dropdown>("ddResolution").value);
    }

    [Theory]
    [InlineData(RuntimePlatform.LinuxPlayer, false, false)]
    [InlineData(RuntimePlatform.WindowsPlayer, false, false)]
    [InlineData(RuntimePlatform.OSXPlayer, false, true)]
    [InlineData(RuntimePlatform.IPhonePlayer, true, true)]
    [InlineData(RuntimePlatform.Android, true, false)]
    public void TheSettingsShowOnlyThePlatformsControls(RuntimePlatform platform, bool mobile, bool restore)
    {
        (Application.platform, Application.isMobilePlatform) = (platform, mobile);
        Run("click btnSettings");
        // Resolution and fullscreen controls hide on mobile, volume always shows, and only the
        // OSXPlayer and IPhonePlayer rows expect the restore-purchases button.
        foreach (var name in new[] { "ddResolution", "lblResolution", "tglFullscreen", "lblFullscreen" })
            Assert.Equal(!mobile, Shown(name));
        Assert.True(Shown("sldVolume"));
        Assert.Equal(restore, Shown("btnRestorePurchases"));
    }

    [Fact]
    public void RestorePurchasesRestoresTheFullVersionAndSaysDone()
    {
        Application.platform = RuntimePlatform.IPhonePlayer;
        UnityEngine.Purchasing.StoreStandIn.Paid = true;
        // With the store paid, restoring ends the demo and writes IAPFullVersion, checked after a
        // reload.
        Run("click btnSettings", "click btnRestorePurchases");
        Assert.Equal("Done!", Label("lblMessage"));
        Assert.False(MenuManager.Demo);
        SaveGame.Reload();
        Assert.True(SaveGame.Instance.IAPFullVersion);
    }

    [Fact]
    public void TheCoinsUnlockUpToTheSavedLevelAnimateOnceAndStartThatLevel()
    {
        (SaveGame.Instance.BallDiffiulty, SaveGame.Instance.BallDiffiultyAnimated) = (4, 3);
        // Saved level 4 with animation shown up to 3: coins 0 to 4 open, coin 3 jumps straight to
        // big, coin 4 plays its big animation and is active, coin 5 gets neither trigger.
        Run("click btnSinglePlayer", "click btnClassic");
        var coins = Get<UISinglePlayerCoins>();
        Assert.Same(coins.GameTypeTextures.Ball, coins.GameTypeImage.sprite);
        Assert.Equal("Classic", Label("lblGameType"));
        Assert.Equal(5, coins.Coins.Count(c => c.interactable));
        Assert.True(coins.Coins[4].interactable);
        Animator Anim(int i) => coins.Coins[i].GetComponentInChildren<Animator>();
        Assert.True(Anim(3).GetTrigger("InstantBig") && !Anim(3).GetTrigger("BigAnimation"));
        Assert.True(Anim(4).GetTrigger("BigAnimation") && !Anim(4).GetTrigger("InstantBig"));
        Assert.True(Anim(4).GetBool("Active"));
        Assert.False(Anim(5).GetTrigger("InstantBig") || Anim(5).GetTrigger("BigAnimation"));

        // Reopening shows coin 4 instantly, so its animation plays once: the animated level was
        // raised to 4.
        Run("click btnExit", "click btnClassic");
        Assert.True(Anim(4).GetTrigger("InstantBig") && !Anim(4).GetTrigger("BigAnimation"));

        // Starting from coin 4 sets difficulty 4 and runs offline with 29 bots, which with the
        // local player makes 30.
        Run("click coin4", "click btnExplainOk", "wait 0.2");
        Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(PhotonNetwork.OfflineMode && MenuManager.Game_SinglePlayer);
        Assert.Equal((4, 2, 29), (MenuManager.Game_Difficulty, MenuManager.Game_SinglePlayerWinsLeft, (int)MenuManager.Game_BotCount));
        Assert.Equal(30, Get<GameManager>().Players.Count);
    }

    [Theory]
    [InlineData("btnClassic", "Ball", "Classic", 1)]
    [InlineData("btnFootball", "Football", "Football", 4)]
    [InlineData("btnBomb", "Bomb", "Bomb", 7)]
    public void EachModeShowsItsImageNameAndOwnLevel(string button, string sprite, string name, int level)
    {
        BuyFullVersion();
        var save = SaveGame.Instance;
        (save.BallDiffiulty, save.FootballDiffiulty, save.BombDiffiulty) = (1, 4, 7);
        // Each mode reads its own saved level, so level + 1 coins open, and only the opened mode's
        // Animated value catches up with its level.
        Run("click btnSinglePlayer", "click " + button);
        Assert.Equal(sprite, Get<UISinglePlayerCoins>().GameTypeImage.sprite.name);
        Assert.Equal(name, Label("lblGameType"));
        Assert.Equal(level + 1, Get<UISinglePlayerCoins>().Coins.Count(c => c.interactable));
        Assert.Equal((level == 1, level == 4, level == 7), (save.BallDiffiultyAnimated == 1, save.FootballDiffiultyAnimated == 4, save.BombDiffiultyAnimated == 7));
    }

    [Theory]
    [InlineData("btnMultiPlayer", null, true)]
    [InlineData("btnSinglePlayer", "btnFootball", true)]
    [InlineData("btnSinglePlayer", "btnBomb", true)]
    [InlineData("btnSinglePlayer", "btnClassic", false)]
    public void WithPurchasesOffTheDemoSendsLockedModesToTheKickstarterPanel(string first, string mode, bool locked)
    {
        // With purchases off there is no store step: multiplayer, football and bomb lead to the
        // Kickstarter panel, while classic still reaches its coins.
        MenuManager.IAP = false;
        Run("click " + first);
        if (mode != null) Run("click " + mode);
        Assert.Equal(locked ? P.KICKSTARTER : P.SINGLE_PLAYER_COINS, MenuManager.CurrentPanel);
        // Printed captures the console, where the Kickstarter button's URL opening shows up.
        if (locked) Assert.Contains("Application.OpenURL(https://store.steampowered.com/", Printed(() => Run("click btnKickstarter")));
    }

    [Fact]
    public void AnUnpaidPurchaseShowsTheStoresErrorAndStaysInTheDemo()
    {
        // The store is unpaid by default, so the purchase fails: the error shows, the demo stays
        // and nothing is saved.
        Run("click btnMultiPlayer");
        Assert.Equal(P.MESSAGE, MenuManager.CurrentPanel);
        Assert.Equal("Connection error: PaymentDeclined", Label("lblMessage"));
        Assert.True(MenuManager.Demo);
        SaveGame.Reload();
        Assert.False(SaveGame.Instance.IAPFullVersion);
    }

    [Fact]
    public void APaidPurchaseSavesTheFullVersionAndGoesOnToTheChosenPanel()
    {
        UnityEngine.Purchasing.StoreStandIn.Paid = true;
        Run("click btnSinglePlayer", "click btnBomb");
        Assert.Equal(P.SINGLE_PLAYER_COINS, MenuManager.CurrentPanel);
        Assert.Equal("Bomb", Label("lblGameType"));
        Assert.False(MenuManager.Demo);
        SaveGame.Reload();
        Assert.True(SaveGame.Instance.IAPFullVersion);
        // After the purchase, multiplayer goes straight to its mode panel.
        Run("click btnExit", "click btnExit", "click btnMultiPlayer");
        Assert.Equal(P.MULTI_PLAYER_GAME_TYPE, MenuManager.CurrentPanel);
    }

    [Fact]
    public void TheHowToPlayPanelComesBeforeAGameAndCanBeTurnedOff()
    {
        Run("click btnSinglePlayer", "click btnClassic", "click coin0");
        Assert.True(Shown("ExplainPanel"));
        Assert.False(Shown("btnExit"));
        // Ticking the toggle before OK saves HideExplain; the 0.2 s wait lets the Main scene load.
        Run("set tglDontShowAgain true", "click btnExplainOk", "wait 0.2");
        Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        SaveGame.Reload();
        Assert.True(SaveGame.Instance.HideExplain);
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void TheHowToPlayPanelIsSkippedWhenTurnedOffOrOnMobile(bool hidden, bool mobile)
    {
        SaveGame.Instance.HideExplain = hidden;
        Application.isMobilePlatform = mobile;
        // No btnExplainOk click is made, so reaching Main shows the panel was skipped.
        Run("click btnSinglePlayer", "click btnClassic", "click coin0", "wait 0.2");
        Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MultiplayerJoinsAnOpenRoomOfItsModeWhileTheWheelSpins()
    {
        // Rooms exist with gm 2 and gm 0; classic joins the gm 0 one, and while it waits the wheel
        // turns and the menu scene stays.
        PhotonServer.HostRoom(new ExitGames.Client.Photon.Hashtable { { "gm", 2 } }, 12);
        var classic = PhotonServer.HostRoom(new ExitGames.Client.Photon.Hashtable { { "gm", 0 } }, 12);
        ToMultiplayer("btnClassic");
        Run("wait 0.1");
        Assert.Same(classic, PhotonNetwork.CurrentRoom);
        Assert.True(Shown("WaitPanel"));
        var angle = Find("imgWheel").transform.localRotation;
        Run("wait 0.1");
        Assert.NotEqual(angle, Find("imgWheel").transform.localRotation);
        Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MultiplayerCreatesAListedRoomOfItsModeAndTheMasterLoadsTheGame()
    {
        // Only a gm 0 room exists, so bomb, gm 2, creates a 12-player room with gm listed in the
        // lobby, read through Room's non-public field, and as master client loads Main.
        PhotonServer.HostRoom(new ExitGames.Client.Photon.Hashtable { { "gm", 0 } }, 12);
        ToMultiplayer("btnBomb");
        Run("wait 0.2");
        Room room = PhotonNetwork.CurrentRoom;
        Assert.Equal(12, room.MaxPlayers);
        Assert.Equal(2, room.CustomProperties["gm"]);
        var listed = (string[])typeof(Room).GetField("PropertiesListedInLobby", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(room);
        Assert.Contains("gm", listed);
        Assert.True(PhotonNetwork.IsMasterClient && !PhotonNetwork.OfflineMode);
        Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AConnectionFailureShowsItsCauseAndHidesTheWheel()
    {
        // With the server unreachable the message names ExceptionOnConnect, the wait panel hides
        // and the menu stays.
        PhotonServer.Reachable = false;
        ToMultiplayer("btnClassic");
        Run("wait 0.1");
        Assert.Equal(P.MESSAGE, MenuManager.CurrentPanel);
        Assert.Equal("Connection error: ExceptionOnConnect", Label("lblMessage"));
        Assert.False(Shown("WaitPanel"));
        Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AFailedRoomCreationCallsBackWithItsCause()
    {
        string cause = null;
        var net = Get<NetworkConnectionManager>();
        // The failure is fed straight to the handler, and the callback given to ConnectToRoom
        // receives its message.
        net.ConnectToRoom(0, (ok, message) => cause = message);
        net.OnCreateRoomFailed(32758, "Game full");
        Assert.Equal("Game full", cause);
    }

    [Fact]
    public void EachLabelShowsTheTextOfItsId()
    {
        // Collects translators on active objects; requiring more than five keeps the loop from
        // passing on a near-empty list, and the ISOCode id shows en rather than a field.
        var labels = EngineHost.SceneObjects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<I18nTextTranslator>()).Where(t => t != null).ToList();
        Assert.True(labels.Count > 5);
        foreach (var t in labels)
            Assert.Equal(t.TextId == "ISOCode" ? "en" : I18n.Fields[t.TextId], t.GetComponent<Text>().text);
        Assert.Equal("en", Label("lblLanguage"));
        Assert.Equal("Single Player", Label("lblSinglePlayer"));
    }

    [Fact]
    public void ADamagedSaveFileGivesAFreshStart()
    {
        // Invalid JSON in savegame.json makes the restart fall back to defaults: name Player, the
        // default screen, no full version and level 0.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "savegame.json"), "{ garbage ]");
        Restart();
        Assert.Equal("Player", Ui<InputField>("inputName").text);
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.False(SaveGame.Instance.IAPFullVersion);
        Assert.Equal(0, SaveGame.Instance.BallDiffiulty);
    }
}
