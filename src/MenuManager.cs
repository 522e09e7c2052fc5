/*
 * Controls the main menu. Static fields hold the chosen game settings and the current panel across
 * scene loads. Navigate shows the requested panel, hides the others and wires up the exit button.
 * Demo users are redirected from locked modes to the purchase or Kickstarter panel. StartGame
 * chains the explanation screen, the master connection, joining a room and loading the scene. Back
 * maps each panel to where it returns.
 */
using System;

using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

using Photon.Pun;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    public enum MenuPanel { START, SINGLE_PLAYER_COINS, MULTI_PLAYER, SETTINGS, END_ROUND, MESSAGE, SINGLE_PLAYER_GAME_TYPE, MULTI_PLAYER_GAME_TYPE, KICKSTARTER, EXPLAIN, IAP };

    /// <summary>
    /// Static for the whole process; LevelGenerator reads Game_Mode from here.
    /// </summary>
    public static int Game_Difficulty = 3;
    public static bool Game_SinglePlayer;
    public static GameManager.GameMode Game_Mode;
    public static int Game_SinglePlayerWinsLeft = 0;
    public static byte Game_BotCount = 10;
    /// <summary>
    /// Demo is cleared in Awake once the full version is owned. IAP decides whether locked panels
    /// lead to the purchase panel or the Kickstarter panel.
    /// </summary>
    public static bool Demo = true;
    public static bool IAP = true;

    /// <summary>
    /// Where Back goes from the MESSAGE panel.
    /// </summary>
    public static MenuPanel PreviousPanel;
    public static MenuPanel CurrentPanel;
    public static string PlayerName;
    
    [Serializable]
    public struct VisualElements
    {
        public UIPanel StartPanel;
        public UISinglePlayerCoins SinglePlayerCoinsPanel;
        public UIPanel GameTypePanel;
        public UIMultiplayer MultiPlayerPanel;
        public UISettings SettingsPanel;
        public UIPanel EndRoundPanel;
        public MessageUI MessagePanel;
        public UIWaitWheel WaitPanel;
        public UIKickstarter KickstarterPanel;
        public UIExplain ExplainPanel;
        public UIIAP IAPPanel;

        public Text ExitText;
        public Selectable Exit;
    };
    
    public AudioMixer Mixer;

    public VisualElements UIElements;

    protected AudioSource MenuMusic;

    private void Awake()
    {
        if (SaveGame.Instance.IAPFullVersion)
            Demo = false;

        if( Application.isMobilePlatform )
        {
            // Caps mobile builds at 30 fps.
            Application.targetFrameRate = 30;
        }
        
    }

    /// <summary>
    /// MenuMusic must be cached before Navigate, which plays it. Navigating to the static
    /// CurrentPanel brings back the last panel shown when the menu scene reloads.
    /// </summary>
    private void Start()
    {
        WaitActive(false);

        MenuMusic = GetComponent<AudioSource>();
        
        Ads.LoadAdmobAd();

        ApplySavedSettings();

        Navigate(CurrentPanel);
    }

    public void ApplySavedSettings()
    {
        // Resolution and fullscreen are changed only when they differ from the saved values.
        if (SaveGame.Instance.ScreenResolutionX != Screen.currentResolution.width || SaveGame.Instance.ScreenResolutionY != Screen.currentResolution.height || Screen.fullScreen != SaveGame.Instance.Fullscreen)
        {
            Screen.fullScreen = SaveGame.Instance.Fullscreen;
            Screen.SetResolution(SaveGame.Instance.ScreenResolutionX, SaveGame.Instance.ScreenResolutionY, SaveGame.Instance.Fullscreen);
        }
        // The saved volume goes directly into the mixer's exposed "MasterVolume" parameter.
        Mixer.SetFloat("MasterVolume", SaveGame.Instance.Volume);

        if (QualitySettings.GetQualityLevel() != SaveGame.Instance.QualityLevel)
            QualitySettings.SetQualityLevel(SaveGame.Instance.QualityLevel);
    }
    
    private void Update()
    {
        // Unlocks and shows the cursor every frame, overriding any lock set elsewhere.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    /// <summary>
    /// Lets UI events that pass an int pick a panel by casting it to MenuPanel.
    /// </summary>
    public void Navigate(int panel)
    {
        Navigate((MenuPanel)panel);
    }

    public void Message( string Message )
    {
        // Records the panel to return to from the message.
        PreviousPanel = CurrentPanel;
        UIElements.MessagePanel.MessageText.text = Message;
        Navigate(MenuPanel.MESSAGE);
    }

    public UIPanel GetPanel(MenuPanel panel )
    {
        // Both game-type entries map to the same GameTypePanel.
        switch (panel)
        {
            case MenuPanel.SINGLE_PLAYER_COINS: return UIElements.SinglePlayerCoinsPanel;
            case MenuPanel.START: return UIElements.StartPanel;
            case MenuPanel.MULTI_PLAYER: return UIElements.MultiPlayerPanel;
            case MenuPanel.SETTINGS: return UIElements.SettingsPanel;
            case MenuPanel.END_ROUND: return UIElements.EndRoundPanel;
            case MenuPanel.SINGLE_PLAYER_GAME_TYPE: return UIElements.GameTypePanel;
            case MenuPanel.MULTI_PLAYER_GAME_TYPE: return UIElements.GameTypePanel;
            case MenuPanel.KICKSTARTER: return UIElements.KickstarterPanel;
            case MenuPanel.EXPLAIN: return UIElements.ExplainPanel;
            case MenuPanel.IAP: return UIElements.IAPPanel;
            case MenuPanel.MESSAGE: return UIElements.MessagePanel;
            default: return null;
        }

    }

    public void Navigate(MenuPanel panel)
    {
        // Demo gate: the multiplayer game-type panel, and single-player coins in BOMB or FOOTBALL
        // mode, are redirected. With IAP, the requested panel is kept in the IAP panel's
        // NextPanel.
        if( Demo )
            if (panel == MenuPanel.MULTI_PLAYER_GAME_TYPE ||
                (panel == MenuPanel.SINGLE_PLAYER_COINS && (Game_Mode == GameManager.GameMode.BOMB || Game_Mode == GameManager.GameMode.FOOTBALL)))
            {
                if (IAP)
                {
                    UIElements.IAPPanel.NextPanel = panel;
                    panel = MenuPanel.IAP;
                }else
                {
                    panel = MenuPanel.KICKSTARTER;
                }
            }
        UIElements.StartPanel.gameObject.SetActive(panel == MenuPanel.START);
        UIElements.SinglePlayerCoinsPanel.gameObject.SetActive(panel == MenuPanel.SINGLE_PLAYER_COINS );
        UIElements.MultiPlayerPanel.gameObject.SetActive(panel == MenuPanel.MULTI_PLAYER);
        UIElements.SettingsPanel.gameObject.SetActive(panel == MenuPanel.SETTINGS);
        UIElements.EndRoundPanel.gameObject.SetActive(panel == MenuPanel.END_ROUND);
        UIElements.MessagePanel.gameObject.SetActive(panel == MenuPanel.MESSAGE);

        UIElements.GameTypePanel.gameObject.SetActive(panel == MenuPanel.SINGLE_PLAYER_GAME_TYPE || panel == MenuPanel.MULTI_PLAYER_GAME_TYPE);
        UIElements.KickstarterPanel.gameObject.SetActive(panel == MenuPanel.KICKSTARTER);

        UIElements.ExplainPanel.gameObject.SetActive(panel == MenuPanel.EXPLAIN);
        UIElements.IAPPanel.gameObject.SetActive(panel == MenuPanel.IAP);
        
        // Shows "exit" on the start panel and "back" everywhere else, taken from I18n.
        UIElements.ExitText.text = panel == MenuPanel.START? I18n.Fields["exit"]: I18n.Fields["back"];
        
        // Navigation is a struct, so it is copied, changed and assigned back.
        Navigation nav = UIElements.Exit.navigation;
        nav.selectOnUp = GetPanel(panel).ExitUp;
        UIElements.Exit.navigation = nav;

        // Selects the panel's default button so that navigation by keys or controller starts
        // there.
        GetPanel(panel).DefaultButton.Select();

        // Music is not started on the end-of-round panel.
        if (panel != MenuPanel.END_ROUND)
            if (!MenuMusic.isPlaying)
                MenuMusic.Play();

        // EXPLAIN is never stored, so while it shows, CurrentPanel still names the panel before
        // it, and Back and error messages use that panel.
        if (panel != MenuPanel.EXPLAIN)
            CurrentPanel = panel;
    }

    /// <summary>
    /// Connecting happens only when the explain panel invokes Ready. The callback connects to the
    /// master and then to a room for Game_Mode. Each failure shows conn_error with "&amp;1"
    /// replaced by the message and sets PreviousPanel so Back returns. On success the master loads
    /// "Main" unless it is already active, and AutomaticallySyncScene makes the other clients
    /// follow.
    /// </summary>
    public void StartGame(bool offline)
    {
        UIElements.ExplainPanel.Ready = () =>
        {
            WaitActive(true);
            // Without a NetworkConnectionManager instance, the menu goes back and hides the wait
            // wheel.
            if (NetworkConnectionManager.Instance == null)
            {
                // Editor Test only
                Back();
                WaitActive(false);
                return;
            }

            NetworkConnectionManager.Instance.ConnectToMaster(offline, (okMaster, msg) =>
            {
                if (!okMaster)
                {
                    UIElements.MessagePanel.MessageText.text = I18n.Fields["conn_error"].Replace("&1", msg);
                    PreviousPanel = CurrentPanel;
                    WaitActive(false);
                    Navigate(MenuPanel.MESSAGE);
                }
                else
                {
                    NetworkConnectionManager.Instance.ConnectToRoom((int)Game_Mode, (okRoom, msg2) =>
                    {
                        if (!okRoom)
                        {
                            UIElements.MessagePanel.MessageText.text = I18n.Fields["conn_error"].Replace("&1", msg2);
                            PreviousPanel = CurrentPanel;
                            WaitActive(false);
                            Navigate(MenuPanel.MESSAGE);
                        }
                        else
                        {
                            PhotonNetwork.AutomaticallySyncScene = true;
                            if (PhotonNetwork.IsMasterClient)
                            {
                                if (SceneManager.GetActiveScene().name != "Main")
                                {
                                    PhotonNetwork.LoadLevel("Main");
                                }
                            }
                        }
                    });
                }
            });
        };
        Navigate(MenuPanel.EXPLAIN);
    }

    public void Back()
    {
        // The start panel quits the application; a message returns to PreviousPanel; the other
        // panels go to their parent panel.
        switch (CurrentPanel )
        {
            case MenuPanel.START: Application.Quit(); break;
            case MenuPanel.SETTINGS:
            case MenuPanel.END_ROUND:
            case MenuPanel.KICKSTARTER:
                Navigate(MenuPanel.START); break;
            case MenuPanel.SINGLE_PLAYER_COINS: Navigate(MenuPanel.SINGLE_PLAYER_GAME_TYPE); break;
            case MenuPanel.MULTI_PLAYER: Navigate(MenuPanel.MULTI_PLAYER_GAME_TYPE); break;
            case MenuPanel.MESSAGE: Navigate(PreviousPanel); break;
            case MenuPanel.SINGLE_PLAYER_GAME_TYPE:
            case MenuPanel.MULTI_PLAYER_GAME_TYPE:
            case MenuPanel.IAP:
                Navigate(MenuPanel.START); break;
            case MenuPanel.EXPLAIN: Navigate(MenuPanel.EXPLAIN); break;
        }
    }

    /// <summary>
    /// The wait panel is toggled apart from Navigate, so it can show over any panel.
    /// </summary>
    public  void WaitActive(bool show )
    {
        UIElements.WaitPanel.gameObject.SetActive(show);
    }
}
