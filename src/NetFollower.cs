/*
 * Drives a Player from target values set elsewhere. Each physics step turns the gap to Goto into
 * run input and smooths the look input toward RotateTo. It does nothing for bots on the master
 * client, or when the player is not in the Play state.
 */
using Photon.Pun;
using UnityEngine;

class NetFollower : MonoBehaviour
{
    public Vector3 Goto;
    public Vector3 RotateTo;
    protected Vector3 RotateVelocity;

    [HideInInspector]
    public Player Player;
    protected GameManager GameManager;

    // Start is called before the first frame update
    void Start()
    {
        Player = GetComponent<Player>();
        GameManager = FindObjectOfType<GameManager>();
    }

    private void FixedUpdate()
    {
        // Do not override master bots
        if (PhotonNetwork.IsMasterClient && Player.Bot)
        {
            return;
        }

        if (Player.PlayerInfo.State != PlayerInfo.PlayerStateCode.Play)
        {
            return;
        }

        Vector3 inputRun = Goto - Player.transform.position;
        inputRun.y = 0;

        // Past NetConstants.TeleportDistance the player snaps straight to Goto and gets no run
        // input for this step.
        if (inputRun.magnitude > NetConstants.TeleportDistance)
        {
            Player.transform.position = Goto;
            inputRun = Vector3.zero;
        }

        // Nerf
        if (inputRun.magnitude < 0.3f)
        {
            inputRun *= 0.7f;
        }

        Player.Input.RunX = inputRun.x;
        Player.Input.RunZ = inputRun.z;

        Vector3 inputLook = new Vector3(Player.Input.LookX, 0, Player.Input.LookZ);

        // A smooth time of 0.01 seconds with a maximum speed of 1000 makes the look direction
        // reach RotateTo almost at once while avoiding a hard jump.
        inputLook = Vector3.SmoothDamp(inputLook, RotateTo, ref RotateVelocity, 0.01f, 1000, Time.fixedDeltaTime);

        Player.Input.LookX = inputLook.x;
        Player.Input.LookZ = inputLook.z;
    }
}
