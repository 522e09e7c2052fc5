/*
 * Bot strategy that flees in bomb mode and otherwise guards its own goal. It chooses a guard point
 * from where the ball nearest that goal and the bot stand relative to the goal.
 */
using UnityEngine;

class DefensiveStrategy : BaseStrategy
{
    protected float Border = 10f;

    public DefensiveStrategy() : base() {
        // Border is set but never read.
        Border = Random.Range(5f, 15f);
    }

    public DefensiveStrategy(float border) : base() {
        Border = border;
    }

    public override void Step(GameManager gameManager, Player player)
    {
        if(MenuManager.Game_Mode == GameManager.GameMode.BOMB)
        {
            Flee(gameManager, player);
        }
        else
        {
            Defence(gameManager, player);
        }
    }

    private void Defence(GameManager gameManager, Player player)
    {
        Ball nearBall = NearestBall(gameManager.Balls, player.Goal.transform.position);

        if (nearBall == null)
        {
            return;
        }

        Vector3 ballFromGoal = nearBall.transform.position - player.Goal.transform.position;
        Vector3 playerFromGoal = player.transform.position - player.Goal.transform.position;

        Vector3 goTo = Vector3.zero;

        // Check if Balls are close
        if (ballFromGoal.magnitude > 20)
        {
            goTo = player.Goal.transform.position + (ballFromGoal / 3);
            goTo.y = 0;
        }
        else if (playerFromGoal.magnitude < ballFromGoal.magnitude)
        {
            goTo = nearBall.transform.position;
        }
        // Check if BallOppositePlayer
        else if(Mathf.Abs(Vector3.SignedAngle(ballFromGoal, playerFromGoal, Vector3.up)) < 20)
        {
            goTo = player.Goal.transform.position + Vector3.Cross(Vector3.up, playerFromGoal).normalized * 3;
        }
        else
        {
            goTo = player.Goal.transform.position;
        }

        GoToPoint(player, goTo, nearBall);
    }
}
