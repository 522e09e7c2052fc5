using Photon.Pun;
using UnityEngine;

/// <summary>
/// A pickup in the arena, a room object placed by PowerUpSpawner. The client owning the player that
/// runs into it announces the power-up to everyone; every client hides the pickup, and the master
/// removes it with the next ResetPowerUps.
/// </summary>
public class PowerUp : MonoBehaviour
{
    public enum Type { Run, Wall, Shield, GravityGun, FrostGun }

    public Type PowerUpType;

    private void OnTriggerEnter(Collider other)
    {
        Player player = other.GetComponent<Player>();
        if (player == null || player.PlayerInfo == null)
        {
            return;
        }

        if (player.PlayerInfo.photonView.IsMine)
        {
            player.PlayerInfo.photonView.RPC("RpcPowerUp", RpcTarget.All, PowerUpType);
        }
        gameObject.SetActive(false);
    }
}
