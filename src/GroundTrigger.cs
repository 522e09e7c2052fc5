/*
 * Keeps the list of Ground objects overlapping this trigger, and Player counts itself as grounded
 * while the list is not empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroundTrigger : MonoBehaviour
{
    [HideInInspector]
    public List<Ground> TouchingGround;

    // Use this for initialization
    void Start()
    {
        // Player.ResetPlayer also empties this list.
        TouchingGround = new List<Ground>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Ground>() != null)
        {
            TouchingGround.Add(other.GetComponent<Ground>());
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<Ground>() != null)
        {
            TouchingGround.Remove(other.GetComponent<Ground>());
        }
    }
}
