/*
 * Bot strategy that runs at the ball with the fewest following bots, choosing the nearer ball on
 * ties, and leaves kicking to GoToPoint.
 */
using UnityEngine;

class AgressiveStrategy : BaseStrategy
{
    public AgressiveStrategy() : base() { }

    public override void Step(GameManager gameManager, Player player)
    {
        Ball nearestBall = NearestBallWithFewFollower(gameManager.Balls, player.transform.position);

        if(nearestBall == null)
        {
            return;
        }

        GoToPoint(player, nearestBall.transform.position, nearestBall);
    }
}
