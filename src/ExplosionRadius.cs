/*
 * Tracks the players inside this object's trigger collider and fades its particle rings by
 * changing the alpha of the material's _TintColor.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplosionRadius : MonoBehaviour
{
    protected ParticleSystemRenderer Rings;
    protected Color StartColor;
    public List<Player> PlayersInRange;

    void Awake()
    {
        Rings = GetComponent<ParticleSystemRenderer>();
        // The colour is captured once here, and SetVisiblitiy only replaces its alpha, so the
        // colour channels stay as they were set on the material.
        StartColor = Rings.material.GetColor("_TintColor");
        PlayersInRange = new List<Player>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetVisiblitiy(float visiblitiy)
    {
        StartColor.a = visiblitiy;
        Rings.material.SetColor("_TintColor", StartColor);
    }

    public void OnTriggerEnter(Collider other)
    {
        Player player = other.GetComponent<Player>();
        if(player != null)
        {
            // A player is listed only when the entering collider is on the same object as the
            // Player component.
            PlayersInRange.Add(player);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        Player player = other.GetComponent<Player>();
        if (player != null)
        {
            PlayersInRange.Remove(player);
        }
    }
}
