/*
 * Bot strategy that runs at the ball nearest its own goal, with the choice cached for FreezeTime,
 * and leaves kicking and bomb avoidance to GoToPoint.
 */
using UnityEngine;

class AgressiveHouseKeeping : BaseStrategy
{
    public AgressiveHouseKeeping() : base() { }

    public override void Step(GameManager gameManager, Player player)
    {
        Ball nearestBall = NearestBall(gameManager.Balls, player.Goal.transform.position);

        if(nearestBall == null)
        {
            return;
        }

        GoToPoint(player, nearestBall.transform.position, nearestBall);
    }
}
