/*
 * Shared base for bot strategies: each Step picks a target and calls GoToPoint, which turns it
 * into the Player.Input run, look, kick and shot values that Player reads in FixedUpdate. Ball and
 * goal lookups are cached per instance for FreezeTime, a random 1.5 to 2.5 seconds, so a bot keeps
 * the same choice for a while. GoToPoint also keeps each ball's Follower count up to date by
 * moving the bot's Enemy.FollowBall from the old ball to the new one.
 */
using UnityEngine;

abstract class BaseStrategy : IEnemyStrategy
{
    protected float FreezeTime = Random.Range(1.5f, 2.5f);

    protected float NearBallFreeze;
    protected Ball NearBall;

    protected float NearGoalFreeze;
    protected Goal NearGoal;

    protected BaseStrategy() { }

    public abstract void Step(GameManager gameManager, Player player);

    public void GoToPoint(Player player, Vector3 target, Ball ball)
    {
        Enemy enemy = player.GetComponent<Enemy>();

        Bomb bomb = ball == null ? null : ball.GetComponent<Bomb>();

        // When a bomb is under one second from exploding, the bot runs away from it unless it is
        // protected.
        if (bomb != null && bomb.TimeToExplode < 1 && !player.PowerUp.IsProtected)
        {
            // A point 30 units from the player, away from the bomb.
            target = player.transform.position + (player.transform.position - ball.transform.position).normalized * 30;
        }

        Vector3 goTo = target - player.transform.position;
        // Normalising only above length 1 makes the run input shrink near the target, e.g. a
        // target 0.5 units away gives half input.
        if (goTo.magnitude > 1)
        {
            goTo.Normalize();
        }

        // While airborne and chasing a ball, a direction whose unit y part exceeds 0.4 is reversed
        // before y is dropped.
        if (!player.Grounded && ball != null)
        {
            if(Mathf.Abs(goTo.normalized.y) > 0.4f)
            {
                goTo = -goTo;
            }
        }
      
        goTo.y = 0;

        // The follower count moves from the previously followed ball to this one, and
        // NearestBallWithFewFollower reads that count.
        if (enemy.FollowBall != null)
        {
            enemy.FollowBall.Follower--;
        }
        enemy.FollowBall = ball;
        if (ball != null) enemy.FollowBall.Follower++;

        // Within 0.5 units of the target the bot stands still, but it keeps looking and can still
        // kick.
        if (MathSBR.DistanceSquared(player.transform.position, target) < 0.5f * 0.5f)
        {
            goTo = Vector3.zero;
        }

        // Without a ball the bot looks at its target.
        Vector3 lookAt = ((ball != null ? ball.transform.position : target) - enemy.transform.position);
        //Look at Point here
        player.Input.RunX = goTo.x;
        player.Input.RunZ = goTo.z;

        player.Input.LookX = lookAt.x;
        player.Input.LookZ = lookAt.z;

        // Shoot gun
        if (player.PowerUp.HasGun)
        {
            // Flipping the value on every call makes Shot true on every other step while the bot
            // has a gun.
            player.Input.Shot = !player.Input.Shot;
        }

        player.Input.Kick = false;
        // The squared distance is compared against 1, so the ball must be within 1 unit. Player
        // only acts on the kick when grounded.
        if (ball != null && MathSBR.DistanceSquared(player.transform.position, ball.transform.position) < 1)
        {
            player.Input.Kick = true;
        }
    }

    /// <summary>
    /// With cache true, returns the previous result until FreezeTime has passed; the timestamp is
    /// refreshed on every lookup.
    /// </summary>
    public Ball NearestBall(KdTree<Ball> balls, Vector3 point, bool cache = true)
    {
        // With cache false, the lookup always runs.
        if (cache)
        {
            if(NearBall != null && Time.timeSinceLevelLoad - NearBallFreeze < FreezeTime)
            {
                return NearBall;
            }
            NearBallFreeze = Time.timeSinceLevelLoad;
        }

        NearBall = balls.FindClosest(point);
        NearBallFreeze = Time.timeSinceLevelLoad;
        return NearBall;
    }

    public Ball NearestBallWithFewFollower(KdTree<Ball> balls, Vector3 point, bool cache = true)
    {
        if (cache)
        {
            if (NearBall != null && Time.timeSinceLevelLoad - NearBallFreeze < FreezeTime)
            {
                return NearBall;
            }
            NearBallFreeze = Time.timeSinceLevelLoad;
        }

        // The fewest followers wins, and ties go to the nearer ball. E.g. a ball 9 units away with
        // 0 followers beats a ball 2 units away with 1 follower. Only balls returned by FindClose
        // are considered, and the result is null if there are none.
        int MinFollower = int.MaxValue;
        float minDistance = float.MaxValue;
        NearBall = null;
        foreach (Ball ball in balls.FindClose(point))
        {
            float distance = MathSBR.DistanceSquared(ball.transform.position, point);
            if (ball.Follower < MinFollower || (MinFollower == ball.Follower && distance < minDistance))
            {
                minDistance = distance;
                MinFollower = ball.Follower;
                NearBall = ball;
            }
        }
        return NearBall;
    }

    public Goal NearestGoal(KdTree<Goal> goals, Vector3 point, bool cache = true)
    {
        if (cache)
        {
            // Recalculate every x time
            if (NearGoal != null && Time.timeSinceLevelLoad - NearGoalFreeze < FreezeTime)
            {
                return NearGoal;
            }
            NearGoalFreeze = Time.timeSinceLevelLoad;
        }

        NearGoal = goals.FindClosest(point);
        return NearGoal;
    }

    /// <summary>
    /// Returns the goal whose direction from point turns least around the vertical axis away from
    /// the rotation's forward. Returns null if there are no goals.
    /// </summary>
    public Goal LookGoal(KdTree<Goal> goals, Vector3 point, Quaternion rotation)
    {
        Vector3 forward = rotation * Vector3.forward;
        float angle = float.MaxValue;
        Goal lookat = null;
        foreach (Goal goal in goals)
        {
            Vector3 toGoal = goal.transform.position - point;
            if (Mathf.Abs(Vector3.SignedAngle(forward, toGoal, Vector3.up)) < angle)
            {
                angle = Mathf.Abs(Vector3.SignedAngle(forward, toGoal, Vector3.up));
                lookat = goal;
            }
        }
        return lookat;
    }

    /// <summary>
    /// Bomb-mode movement, based on the ball nearest the bot's own goal. Within 7 units the bot
    /// targets the ball, and GoToPoint turns this into running away once the fuse is short. Between
    /// 7 and 40 units it heads for a point away from the ball. Farther than that it stays where it
    /// is.
    /// </summary>
    protected void Flee(GameManager gameManager, Player player)
    {
        Vector3 goTo = Vector3.zero;

        Ball nearBall = NearestBall(gameManager.Balls, player.Goal.transform.position);

        if (nearBall == null)
        {
            return;
        }

        if (MathSBR.DistanceSquared(nearBall.transform.position, player.transform.position) < (7 * 7))
        {
            goTo = nearBall.transform.position;
        }
        else if (MathSBR.DistanceSquared(nearBall.transform.position, player.transform.position) < (40 * 40))
        {
            // The position is normalised from the world origin, so the target is 45 units from the
            // origin on the opposite side from the ball, not relative to the player.
            goTo = nearBall.transform.position.normalized * -45;
        }
        else
        {
            goTo = player.transform.position;
        }

        GoToPoint(player, goTo, nearBall);
    }
}
