/*
 * Records balls inside a goal's trigger volume and, when a ball enters an open goal, reports the
 * goal's player as dead. Goal.SetStop reads TouchingBalls and Goal.ResetGoal clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoalTrigger : MonoBehaviour
{
    protected GameManager GameManager;
    protected Goal Goal;
    [HideInInspector]
    public List<Ball> TouchingBalls = new List<Ball>();

    private void Start()
    {
        GameManager = FindObjectOfType<GameManager>();
        Goal = GetComponentInParent<Goal>();
    }

    private void Update()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        Ball ball = other.GetComponent<Ball>();
        if (Goal != null && Goal.gameObject.activeSelf && ball != null)
        {
            // A stopped goal neither records balls nor kills its player.
            if (!Goal.Stop)
            {
                TouchingBalls.Add(ball);

                // Gettting killed
                if (!GameManager.DebugImmortable && ball.photonView.IsMine)
                {
                    Goal.Player.PlayerInfo.Dead(false);
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<Ball>() != null)
        {
            // Remove has no effect for a ball that was never added, such as one that entered while
            // the goal was stopped.
            TouchingBalls.Remove(other.GetComponent<Ball>());
        }
    }
}
