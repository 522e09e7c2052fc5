/*
 * Bot strategy that defends like DefensiveStrategy until a random countdown runs out. It then
 * picks the nearest ball and tries to kick it toward the human player, meaning the first player
 * not flagged as a bot, or the first player if every player is a bot. In bomb mode it aims at that
 * player's own position, and otherwise at that player's goal. After a kick it restarts the
 * countdown with a new random value between zero and SniperTime, drops the chosen ball and goes
 * back to defending.
 */
using UnityEngine;

class AgainstHumanStrategy : DefensiveStrategy
{
    protected Ball SniperBall;
    public float SniperTime;
    protected float CurrentSniperTime;

    public AgainstHumanStrategy(float sniperTime = 10) : base()
    {
        SniperTime = sniperTime;
        // The first switch happens at a random moment within the range, e.g. between 0 and 10
        // seconds with the default.
        CurrentSniperTime = Random.Range(0, SniperTime);
    }

    public override void Step(GameManager gameManager, Player player)
    {
        CurrentSniperTime -= Time.deltaTime;

        // Once a ball is chosen, the countdown no longer matters and the bot keeps chasing until
        // it kicks.
        if (SniperBall == null && CurrentSniperTime > 0)
        {
            base.Step(gameManager, player);
            return;
        }

        // This runs again every step, but with cache on it returns the same ball until FreezeTime
        // has passed.
        SniperBall = NearestBall(gameManager.Balls, player.transform.position, true);

        if(SniperBall == null)
        {
            return;
        }

        PlayerInfo humanPlayer = gameManager.GameInfo.Players.Find(p => !p.Bot);
        if (humanPlayer == null)
        {
            humanPlayer = gameManager.GameInfo.Players[0];
        }

        Vector3 aimPoint = MenuManager.Game_Mode == GameManager.GameMode.BOMB ? humanPlayer.Player.transform.position : humanPlayer.Player.Goal.transform.position;

        Debug.DrawLine(player.transform.position + Vector3.up, aimPoint + Vector3.up);

        player.Input.Kick = false;

        float distanceBeyondBall = 1.9f;

        // The target lies on the far side of the ball from the aim point, at the player's distance
        // plus 1.9 behind it. If the ball is already within 10 degrees of the line to the aim
        // point, the offset becomes minus 1.9. E.g. with the player 5 units from the ball, the
        // target is 6.9 behind the ball when not lined up, and 3.1 behind when lined up.
        if (Mathf.Abs(Vector3.SignedAngle(SniperBall.transform.position - player.transform.position, aimPoint - player.transform.position, Vector3.up)) < 10)
        {
            distanceBeyondBall = -distanceBeyondBall;
        }
      
        Vector3 targetInFrontOfBall = Vector3.zero;
        // Within 2.5 units the bot runs straight at the ball, and GoToPoint asks for a kick once
        // the ball is under 1 unit away.
        if(MathSBR.DistanceSquared(SniperBall.transform.position, player.transform.position) < 2.5f * 2.5f)
        {
            targetInFrontOfBall = SniperBall.transform.position;
        }
        else
        {
            targetInFrontOfBall = SniperBall.transform.position + (SniperBall.transform.position - aimPoint).normalized * (Vector3.Distance(SniperBall.transform.position, player.transform.position) + distanceBeyondBall);
        }

        GoToPoint(player, targetInFrontOfBall, SniperBall);

        if (player.Input.Kick)
        {
            // Jitter of up to 1 unit on x and z keeps the shots from landing at exactly the same
            // point.
            aimPoint += (new Vector3(Random.Range(-1f, 1), 0f, Random.Range(-1f, 1f)));

            // Rotate only Y
            player.transform.rotation = Quaternion.AngleAxis(Vector3.SignedAngle(Vector3.forward, aimPoint - player.transform.position, Vector3.up), Vector3.up);
            // The look input carries the aim to the kick, which Player applies from it.
            player.Input.LookX = aimPoint.x - player.transform.position.x;
            player.Input.LookZ = aimPoint.z - player.transform.position.z;

            CurrentSniperTime = Random.Range(0, SniperTime);
            SniperBall = null;
        }
    }
}
