using System;
using System.IO;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

// One engine stand-in is shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the program as the example does (the same scenes, at the menu), from a clean engine,
// server, store, Steam, screen and save folder.
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        EngineHost.Reset();
        PhotonServer.Reset();
        Steamworks.SteamStandIn.Stop();
        UnityEngine.Purchasing.StoreStandIn.Paid = false;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Application.isMobilePlatform = false;
        Application.platform = RuntimePlatform.LinuxPlayer;
        Screen.SetResolution(1920, 1080, true);
        Screen.dpi = 96f;
        QualitySettings.SetQualityLevel(5);
        SaveGame.Reload();
        MenuManager.Demo = true;
        MenuManager.IAP = true;
        MenuManager.CurrentPanel = MenuManager.PreviousPanel = MenuManager.MenuPanel.START;
        MenuManager.Game_Mode = GameManager.GameMode.BALL;
        MenuManager.Game_SinglePlayer = false;
        MenuManager.Game_Difficulty = 3;
        MenuManager.Game_BotCount = 10;
        MenuManager.Game_SinglePlayerWinsLeft = 0;
        Scenes.Register();
        EngineHost.LoadScene("Menu");
        EngineHost.RunFrame(1f / 60f);
    }

    // Runs the start's commands; gives what they print.
    protected static string Run(params string[] commands) => string.Concat(commands.Select(Program.Run));

    protected static GameObject Find(string name) => Program.Find(name);

    // What the game prints while the action runs.
    protected static string Printed(Action action)
    {
        var old = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { action(); } finally { Console.SetOut(old); }
        return output.ToString();
    }

    protected static T Get<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    // Buys the full version from the start panel, through the purchase panel, with the store set to
    // paid by the test; back at the start panel.
    protected static void BuyFullVersion()
    {
        UnityEngine.Purchasing.StoreStandIn.Paid = true;
        Run("click btnMultiPlayer", "click btnExit");
    }

    // Single player from the menu, through the explain panel, until the round runs. Football and
    // bomb are bought on the way, through the purchase panel, with the store set to paid by the test.
    protected static GameManager StartSinglePlayer(string mode = "btnClassic", int coin = 0)
    {
        if (mode != "btnClassic") UnityEngine.Purchasing.StoreStandIn.Paid = true;
        Run("click btnSinglePlayer", "click " + mode, "click coin" + coin, "click btnExplainOk", "wait 0.2");
        return Get<GameManager>();
    }

    public virtual void Dispose() => Assert.Empty(EngineHost.Exceptions);
}
