/*
 * Shows a goal's state: Update switches meshes on and off each frame from the Stop, Wall and Small
 * flags and places screen-space name labels for the player and the goal. Both labels are created
 * under the GUIManager in Awake and destroyed in OnDestroy. SetStop closes the goal and resets the
 * balls that GoalTrigger records inside it, and ResetGoal clears that record.
 */
using UnityEngine;
using UnityEngine.UI;

public class Goal : MonoBehaviour
{
    [HideInInspector]
    public bool Stop;
    [HideInInspector]
    public bool Wall;
    [HideInInspector]
    public bool Small;
    public GameObject NetMesh;
    public GameObject StopMesh;
    public GameObject GoalMesh;
    public GameObject LineMesh;
    public GameObject SideSmall;
    public GameObject Side;
    public GameObject WallMesh;
    public GameObject FlagMesh;
    public GoalTrigger GoalTrigger;
    [HideInInspector]
    public Player Player;
    public Text PlayerNamePrefab;

    [HideInInspector]
    public bool ShowPlayerName;
    protected Text PlayerNameInstance;
    protected Text GoalNameInstance;

    [HideInInspector]
    public string NickName;

    private void Awake()
    {
        GUIManager guimanager = FindObjectOfType<GUIManager>();

        if (PlayerNameInstance == null)
        {
            PlayerNameInstance = Instantiate(PlayerNamePrefab, guimanager.transform);
        }

        if (GoalNameInstance == null)
        {
            GoalNameInstance = Instantiate(PlayerNamePrefab, guimanager.transform);
        }
    }

    private void Update()
    {
        // The stop mesh appears for stopped or walled goals, and a stopped goal hides its net,
        // frame and line.
        StopMesh.SetActive(Stop || Wall);
        NetMesh.GetComponent<MeshRenderer>().enabled = !Stop;
        GoalMesh.GetComponent<MeshRenderer>().enabled = !Stop;
        LineMesh.GetComponent<MeshRenderer>().enabled = !Stop;
        WallMesh.GetComponent<MeshRenderer>().enabled = Wall;
        Side.gameObject.SetActive(!Small);
        SideSmall.gameObject.SetActive(Small);

        UpdatePlayerName();
    }

    internal void UpdatePlayerName()
    {
        // Both labels hide unless the goal has a player who is playing and names are enabled.
        if (Player == null || Player.PlayerInfo.State != PlayerInfo.PlayerStateCode.Play || !ShowPlayerName)
        {
            PlayerNameInstance.gameObject.SetActive(false);
            GoalNameInstance.gameObject.SetActive(false);
            return;
        }

        var posPlayer = Camera.main.WorldToScreenPoint(Player.transform.position);
        var posGoal = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * 3);

        // A screen z of 0 or less means the point is behind the camera, so the label is hidden
        // instead of drawn in a mirrored place.
        PlayerNameInstance.gameObject.SetActive(posPlayer.z > 0);
        PlayerNameInstance.transform.position = posPlayer;

        // The goal label is never shown in BOMB mode.
        GoalNameInstance.gameObject.SetActive(posGoal.z > 0 && MenuManager.Game_Mode != GameManager.GameMode.BOMB);
        GoalNameInstance.transform.position = posGoal;

    }

    internal void Sound()
    {
        GetComponent<AudioSource>().Play();
    }

    public void SetIdentity(Color color, string nickName)
    {
        NickName = nickName;
        PlayerNameInstance.text = GoalNameInstance.text = nickName;
        SetColor(color);
    }

    public void SetColor(Color color)
    {
        GoalMesh.GetComponent<MeshRenderer>().material.color = color;
        LineMesh.GetComponent<MeshRenderer>().material.color = color;
        if (Player != null)
        { // on not logged in goals that don't change, but still exist
            Player.SetColor(color);
        }
    }

    public void SetStop()
    {
        Stop = true;
        // The touching list is not cleared here; ResetGoal clears it.
        foreach (Ball ball in GoalTrigger.TouchingBalls)
        {
            ball.ResetBall();
        }
    }

    internal void ResetGoal()
    {
        GoalTrigger.TouchingBalls.Clear();
    }

    public void SetFlags(bool on)
    {
        FlagMesh.gameObject.SetActive(on);
    }

    public override string ToString()
    {
        return "Goal (Stop: " + Stop + ") - Player: " + Player;
    }

    public void OnDestroy()
    {
        // The labels live under the GUI rather than under this goal, so they have to be destroyed
        // here explicitly.
        if (PlayerNameInstance != null)
            Destroy(PlayerNameInstance.gameObject);
        if (GoalNameInstance != null)
            Destroy(GoalNameInstance.gameObject);
    }
}
