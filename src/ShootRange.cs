/*
 * Tracks the balls overlapping this trigger, and Player kicks every ball in the list. On mobile
 * the trigger is scaled to 2, which enlarges the kick area.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShootRange : MonoBehaviour
{
    [HideInInspector]
    public List<Ball> TouchingBalls;

    // Use this for initialization
    void Start()
    {
        TouchingBalls = new List<Ball>();

        if(Crossplattform.isMobile)
        {
            transform.localScale = Vector3.one * 2;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Ball>() != null)
        {
            TouchingBalls.Add(other.GetComponent<Ball>());
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<Ball>() != null)
        {
            // Player.ResetPlayer also empties this list.
            TouchingBalls.Remove(other.GetComponent<Ball>());
        }
    }
}
