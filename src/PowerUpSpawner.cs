using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Places the pickups of a level. Only the master client places them, as room objects, so every
/// client has the same ones.
/// </summary>
public class PowerUpSpawner : MonoBehaviour
{
    public const int PowerUpCount = 3;

    public PowerUp[] Prefabs;

    protected List<GameObject> Spawned = new List<GameObject>();

    public void ResetPowerUps()
    {
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }

        foreach (GameObject spawned in Spawned)
        {
            if (spawned != null)
            {
                PhotonNetwork.Destroy(spawned);
            }
        }
        Spawned.Clear();

        if (Prefabs == null || Prefabs.Length == 0)
        {
            return;
        }

        // Spots within 80 percent of the arena radius, as balls are placed.
        float radius = FindObjectOfType<LevelGenerator>().Radius;
        for (int i = 0; i < PowerUpCount; i++)
        {
            PowerUp prefab = Prefabs[Random.Range(0, Prefabs.Length)];
            Vector3 position = Vector3.up + Vector3.Scale(Random.insideUnitSphere, new Vector3(1f, 0, 1f) * radius * 0.8f);
            Spawned.Add(PhotonNetwork.InstantiateSceneObject(prefab.gameObject.name, position, Quaternion.identity));
        }
    }
}
