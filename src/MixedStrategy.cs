/*
 * Defends with its own DefensiveStrategy while the ball nearest its goal is within 14 units, and
 * otherwise runs its own AgressiveStrategy. Each inner strategy keeps its own cached lookups.
 */
using UnityEngine;

class MixedStrategy : BaseStrategy
{
    protected DefensiveStrategy defence = new DefensiveStrategy(15);
    protected AgressiveStrategy agressive = new AgressiveStrategy();

    public MixedStrategy() : base() { }

    public override void Step(GameManager gameManager, Player player)
    {
        Ball nearBall = NearestBall(gameManager.Balls, player.Goal.transform.position);

        if (nearBall == null)
        {
            return;
        }

        // The squared distance is compared against 196, which is 14 squared.
        if (MathSBR.DistanceSquared(nearBall.transform.position, player.Goal.transform.position) < (14 * 14))
        {
            defence.Step(gameManager, player);
        }else
        {
            agressive.Step(gameManager, player);
        }
    }
}
