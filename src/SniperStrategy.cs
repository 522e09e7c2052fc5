/*
 * Defends like DefensiveStrategy until a random countdown of 2 to 18 seconds expires, then chases
 * the ball nearest itself. On the step where GoToPoint asks for a kick, it turns toward the other
 * goal closest to its current facing, adds up to 2 units of jitter, restarts the countdown and
 * returns to defending.
 */
using UnityEngine;

class SniperStrategy : DefensiveStrategy
{
    protected Ball SniperBall;
    protected float CurrentSniperTime;
    protected float SniperTime = 18f;

    public SniperStrategy() : base() {
        CurrentSniperTime = Random.Range(2f, SniperTime);
    }

    public override void Step(GameManager gameManager, Player player)
    {
        CurrentSniperTime -= Time.deltaTime;

        if (SniperBall == null && CurrentSniperTime > 0)
        {
            base.Step(gameManager, player);
            return;
        }

        // The ball is chosen once and kept until the kick.
        if(SniperBall == null)
        {
            SniperBall = NearestBall(gameManager.Balls, player.transform.position, true);
        }

        if(SniperBall == null)
        {
            return;
        }

        // Clearing Kick first means that only GoToPoint's decision on this step can trigger the
        // aiming below.
        player.Input.Kick = false;

        GoToPoint(player, SniperBall.transform.position, SniperBall);

        if (player.Input.Kick)
        {
            // Excludes the bot's own goal; with no other goal, it kicks straight ahead.
            KdTree<Goal> otherGoals = gameManager.Goals.FindAll(g => g != player.Goal);

            // The goal is chosen by facing angle, not by distance.
            Goal lookTo = LookGoal(otherGoals, player.transform.position, player.transform.rotation);

            Vector3 goal = lookTo != null ? lookTo.transform.position : player.transform.position + player.transform.forward;
            goal += (new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f)));

            // Rotate only Y
            player.transform.rotation = Quaternion.AngleAxis(Vector3.SignedAngle(Vector3.forward, goal - player.transform.position, Vector3.up), Vector3.up);
            // The look input carries the aim to the kick, which Player applies from it.
            player.Input.LookX = goal.x - player.transform.position.x;
            player.Input.LookZ = goal.z - player.transform.position.z;

            CurrentSniperTime = Random.Range(2f, SniperTime);
            SniperBall = null;
        }
    }
}
