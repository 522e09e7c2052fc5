/*
 * Drives the match HUD. On wake it hides the power-up icons and the crosshair, finds the on-screen
 * joystick, button and touch field, and shows them only on mobile. Each frame it maps Escape and
 * Tab to the tab panel and locks the cursor on desktop while that panel is hidden. Other code
 * pushes values in through the public methods: the alive count, the wave countdown, death banners
 * and a short message that hides itself after three seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GUIManager : MonoBehaviour {
    public Text GoalText;
    public Text CounterText;
    public Text CircleText;

    public UITabPanel TabPanel;
    public UIPanelDied PanelDied;
    public GameObject Crosshair;
    public Animator Finger;
    public RectTransform BurgerMenu;

    public PowerUpUI PowerUpRun;
    public PowerUpUI PowerUpWall;
    public PowerUpUI PowerUpShield;
    public PowerUpUI PowerUpGravityGun;
    public PowerUpUI PowerUpFrostGun;

    [HideInInspector]
    public Joystick Joystick;

    [HideInInspector]
    public FixedButton Button;

    [HideInInspector]
    public FixedTouchField TouchField;

    private int[] _oldTime = new int[2];

    private void Awake() {
        PowerUpRun.gameObject.SetActive(false);
        PowerUpWall.gameObject.SetActive(false);
        PowerUpGravityGun.gameObject.SetActive(false);
        PowerUpFrostGun.gameObject.SetActive(false);
        PowerUpShield.gameObject.SetActive(false);
        Crosshair.gameObject.SetActive(false);

        Joystick = FindObjectOfType<Joystick>();
        Button = FindObjectOfType<FixedButton>();
        TouchField = FindObjectOfType<FixedTouchField>();
        TabPanel.Visible = true;
        BurgerMenu.gameObject.SetActive(Crossplattform.isMobile);

        if (!Crossplattform.isMobile) {
            Joystick.gameObject.SetActive(false);
            Button.gameObject.SetActive(false);
            TouchField.gameObject.SetActive(false);
        } else {
            Joystick.gameObject.SetActive(true);
            Button.gameObject.SetActive(true);
            TouchField.gameObject.SetActive(true);

            // Width over dpi is the screen width in inches. A 2048 px screen at 264 dpi gives
            // about 7.8, so larger screens get the joystick and button at half size, with the
            // joystick moved to 150,150.
            if (Screen.width / Screen.dpi > 7f) {
                Joystick.transform.localScale = Vector3.one * 0.5f;
                Joystick.GetComponent<RectTransform>().anchoredPosition = new Vector2(150f, 150f);
                Button.transform.localScale = Vector3.one * 0.5f;
            }
        }
    }

    internal void ShowFinger() {
        Finger.SetBool("show", true);
    }
    internal void HideFinger() {
        Finger.SetBool("show", false);
        // Also records in the save that the hint was shown, and writes the save at once.
        SaveGame.Instance.FingerShown = true;
        SaveGame.Save();
    }


    // Update is called once per frame
    private void Update() {
        // Escape flips the lasting Visible flag. Tab only closes the panel when it is open, while
        // holding Tab shows it for as long as the key is down without changing Visible.
        if (Input.GetKeyDown(KeyCode.Escape)) ToggleTab();
        if (Input.GetKeyDown(KeyCode.Tab) && TabPanel.Visible == true) TabPanel.Visible = !TabPanel.Visible;
        TabPanel.gameObject.SetActive((TabPanel.Visible || Input.GetKey(KeyCode.Tab)));

        // The cursor is locked and hidden only on desktop with the panel inactive, so an open
        // panel always frees the mouse.
        if (!Crossplattform.isMobile && !TabPanel.gameObject.activeSelf) {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        } else {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }

    public void ToggleTab() {
        TabPanel.Visible = !TabPanel.Visible;
    }

    /// <summary>
    /// Each call instantiates a separate death panel under this transform.
    /// </summary>
    public  void ShowDie(string player, Color color) {
        var die = Instantiate(PanelDied, this.transform).GetComponent<UIPanelDied>();
        die.Disappear(player, color);
    }

    public void SetAlive(int alive) {
        CounterText.text = alive.ToString();
    }

    public void SetCircleTime(float time) {
        // The cast truncates, so 125.7 seconds gives 2 minutes and 5 seconds, shown as 2:05.
        int minutes = (int)time / 60;
        int seconds = (int)time % 60;

        // _oldTime starts at 0:00, so the text is rebuilt only when the shown value changes. A
        // first call below one second leaves the text as it was.
        if (_oldTime[0] == minutes && _oldTime[1] == seconds) return;

        _oldTime[0] = minutes;
        _oldTime[1] = seconds;

        CircleText.text = minutes + ":" + (seconds < 10 ? "0" : string.Empty) + seconds;
        
        // color seconds red
        if ((minutes == 0 && seconds <= 5) && CircleText.color != Color.red) CircleText.color = Color.red;
        // From 0:05 down the countdown is red and above it white, and the color is only written
        // when it changes.
        if (minutes > 0 || seconds > 5) 
            if (CircleText.color != Color.white) 
                CircleText.color = Color.white;
    }

    private Coroutine _shortText;

    public void ShowShortText(string text) {
        // A newer text ends the older one's wait, so that its hide can't cut the newer one short.
        if (_shortText != null) StopCoroutine(_shortText);
        _shortText = StartCoroutine(CoShowShortText(text));
    }

    protected IEnumerator CoShowShortText(string text) {
        GoalText.gameObject.SetActive(true);
        GoalText.text = text;
        yield return new WaitForSeconds(3);
        GoalText.gameObject.SetActive(false);
    }

}
