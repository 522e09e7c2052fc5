/*
 * Drives single-player scenes through the scripted `Run` commands and the `EngineHost` trigger
 * hook, then checks player movement, bot strategy choices, bombs and power-ups against the values
 * the game code exposes. Each test starts a fresh round with `StartSinglePlayer` and finds players
 * by their spawned object names. `Balls` lays out a known set of balls, and `Explode` forces a
 * bomb to go off. Some tests seed `UnityEngine.Random`, or overwrite the weight curves on
 * `DifficultyManager.Instance`, so that bot strategy draws come out the same each run.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// The local player is the only object named `Player(Clone)`. Bots are told apart by the `#n`
    /// suffix that `Find` accepts.
    /// </summary>
    static Player Me => Find("Player(Clone)").GetComponent<Player>();
    static Player Bot(int n) => Find("Enemy(Clone)#" + n).GetComponent<Player>();
    static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);
    /// <summary>
    /// The direction a player's input is asking it to run, in world space with no height. Bot tests
    /// compare this direction against the expected target instead of waiting for the body to move.
    /// </summary>
    static Vector3 Running(Player p) => new Vector3(p.Input.RunX, 0f, p.Input.RunZ);
    static string F(float v) => v.ToString(CultureInfo.InvariantCulture);
    /// <summary>
    /// Passes when the two points are closer than the tolerance. The default of 0.05 absorbs
    /// frame-step rounding in velocities.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f) => Assert.True(Vector3.Distance(expected, actual) < tolerance, expected + " != " + actual);
    /// <summary>
    /// Compares only horizontal directions, so a jump or a lifted target can't fail an aiming
    /// check. Both vectors must be non-zero on the ground plane for the angle to mean anything.
    /// </summary>
    static void Toward(Vector3 expected, Vector3 actual, float degrees = 2f) => Assert.True(Vector3.Angle(Flat(expected), Flat(actual)) < degrees, expected + " vs " + actual);
    /// <summary>
    /// Reports `other` touching the child object named `trigger` under the player, for example
    /// `ShootRange` or `GroundTrigger`, without any physics contact.
    /// </summary>
    static void Touch(Player p, string trigger, GameObject other) => EngineHost.Trigger(p.transform.Find(trigger).gameObject, other, true);
    /// <summary>
    /// Active power-up pickups in the scene, found by their `PowerUp` component rather than by
    /// name.
    /// </summary>
    static GameObject[] Pickups() => EngineHost.SceneObjects.Where(g => g.activeInHierarchy && g.GetComponent<PowerUp>() != null).ToArray();

    // Keeps as many balls as positions given, placed there; the rest leave the game.
    static Ball[] Balls(GameManager m, params Vector3[] at)
    {
        // `at.Length` must not exceed the number of balls returned. Balls past that count are
        // deactivated so they can't interfere with aiming or kicking.
        var all = m.Balls.FindClose(Vector3.zero);
        foreach (var b in all.Skip(at.Length)) b.gameObject.SetActive(false);
        // The tuple assignment moves each kept ball to its spot and sets its `Follower` to 0 in
        // one statement. Callers that need another follower value set it afterwards.
        for (int i = 0; i < at.Length; i++) (all[i].transform.position, all[i].Follower) = (at[i], 0);
        return all.Take(at.Length).ToArray();
    }

    /// <summary>
    /// Registers each listed player inside the bomb's explosion radius first, so the blast sees
    /// them. It then shortens the fuse to 0.01 s, and the 0.05 s wait is enough for the explosion
    /// to happen.
    /// </summary>
    static void Explode(Bomb bomb, params Player[] inRange)
    {
        foreach (var p in inRange) EngineHost.Trigger(bomb.GetComponentInChildren<ExplosionRadius>().gameObject, p.gameObject, true);
        bomb.TimeToExplode = 0.01f;
        Run("wait 0.05");
    }

    [Fact]
    public void TheJoystickAndTheKeysRunThePlayerRelativeToItsView()
    {
        StartSinglePlayer();
        var me = Me;
        var pad = Find("JoystickBackground").transform.position;
        // A drag 100 pixels right of the pad's centre is a full-right stick. The run velocity
        // should follow the player's own right axis at `SlowSpeed`.
        Run($"pointer down Joystick {F(pad.x + 100f)} {F(pad.y)}", "wait 0.1");
        Near(me.transform.right * Player.SlowSpeed, me.Rigidbody.velocity);
        // Lifting the pointer releases the joystick, so only the keyboard's Vertical axis drives
        // the forward run that is checked next.
        Run("pointer up Joystick 0 0", "axis Vertical 1", "wait 0.1");
        Near(me.transform.forward * Player.SlowSpeed, me.Rigidbody.velocity);
        Run("axis Vertical 0", "wait 0.1");
        Near(Vector3.zero, me.Rigidbody.velocity);
    }

    [Fact]
    public void AGamepadStickPushedLeftTurnsThePlayerToItsWalk()
    {
        StartSinglePlayer();
        Run("axis JoystickHorizontal -1", "axis Horizontal -1", "wait 0.2");
        // The expected look is the controller's input rotation applied to a pure left push,
        // compared on the ground plane.
        Toward(Get<Controller>().InputRotation * Vector3.left, new Vector3(Me.Input.LookX, 0f, Me.Input.LookZ));
    }

    [Theory]
    [InlineData(50f, 1f)]
    [InlineData(20f, 0.8f)]
    [InlineData(0.5f, 0f)]
    public void TheJoystickAxisIsFullPastAQuarterFourfoldBelowAndZeroAtTheCentre(float dx, float x)
    {
        StartSinglePlayer();
        var pad = Find("JoystickBackground").transform.position;
        Run($"pointer drag Joystick {F(pad.x + dx)} {F(pad.y)}");
        // The rows trace the mapping. A 50-pixel drag saturates at 1. A 20-pixel drag gives 0.8,
        // which is four times 0.2. A half-pixel drag reads as exactly zero.
        Near(new Vector3(x, 0f), Get<Joystick>().AxisNormalized, 0.001f);
    }

    [Fact]
    public void TheKickButtonKicksTheBallsInRangeOnlyWhenGroundedAndJumps()
    {
        var m = StartSinglePlayer();
        var me = Me;
        // The first ball sits one unit to the player's right, and the second three units ahead.
        // Only the first is reported inside `ShootRange`, so the second must stay still.
        var balls = Balls(m, me.transform.position + me.transform.right, me.transform.position + me.transform.forward * 3f);
        Touch(me, "ShootRange", balls[0].gameObject);
        // The player has not touched the ground yet, so this kick must move nothing and must not
        // lift the player.
        Run("pointer down KickButton 0 0", "wait 0.1", "pointer up KickButton 0 0", "wait 0.1");
        Assert.Equal(Vector3.zero, balls[0].Rigidbody.velocity);
        Assert.Equal(0f, me.Rigidbody.velocity.y);

        // Touching the floor marks the player grounded. Only after this does the kick button both
        // launch the ball and jump.
        Touch(me, "GroundTrigger", Find("Floor"));
        Run("pointer down KickButton 0 0", "wait 0.05");
        var v = balls[0].Rigidbody.velocity;
        // Kick strength is checked by its components: more than 8 upward and more than 18 across
        // the ground.
        Assert.True(v.y > 8f && Flat(v).magnitude > 18f, v.ToString());
        // mostly where the player looks, a fifth towards the ball
        Toward(me.transform.forward * 0.8f + me.transform.right * 0.2f, v);
        Assert.Equal(Vector3.zero, balls[1].Rigidbody.velocity);
        Assert.Equal(Player.JumpForce, me.Rigidbody.velocity.y);
    }

    [Fact]
    public void ADragOnTheTouchFieldTurnsThePlayerAndItsCameraAndHidesTheFingerHintForGood()
    {
        var m = StartSinglePlayer();
        var me = Me;
        var finger = m.GUIManager.Finger;
        // The finger hint must still be hidden at 9 s and must be showing by 10.5 s.
        Run("wait 9");
        Assert.False(finger.GetBool("show"));
        Run("wait 1.5");
        Assert.True(finger.GetBool("show"));

        var before = me.transform.forward;
        Run("pointer down TouchField 500 500", "pointer drag TouchField 600 500", "wait 0.5");
        // The turn expected from a 100-pixel drag is 100 / 10 × 100 × `fixedDeltaTime` degrees.
        // For example, a `fixedDeltaTime` of 0.02 gives 20 degrees.
        Assert.Equal(100f / 10f * 100f * Time.fixedDeltaTime, Vector3.SignedAngle(before, me.transform.forward, Vector3.up), 0.5f);
        Assert.False(finger.GetBool("show"));
        // Reloading the save proves the hidden hint was written to disk, not only held in memory.
        SaveGame.Reload();
        Assert.True(SaveGame.Instance.FingerShown);

        var camera = Camera.main.transform;
        // The camera should sit 10 units from a point 2 units above the player and look roughly
        // the way the player faces.
        Assert.Equal(10f, Vector3.Distance(camera.position, me.transform.position + Vector3.up * 2f), 0.1f);
        Toward(me.transform.forward, camera.forward, 3f);
    }

    [Theory]
    [InlineData("3,0,2,0,0,5", 0, Enemy.Stragegy.AGRESSIVE)]
    [InlineData("3,0,2,0,0,5", 2, Enemy.Stragegy.AGRESSIVE)]
    [InlineData("3,0,2,0,0,5", 3, Enemy.Stragegy.MIXED)]
    [InlineData("3,0,2,0,0,5", 4, Enemy.Stragegy.MIXED)]
    [InlineData("3,0,2,0,0,5", 5, Enemy.Stragegy.AGAINST_HUMAN)]
    [InlineData("3,0,2,0,0,5", 9, Enemy.Stragegy.AGAINST_HUMAN)]
    [InlineData("0,0,0,0,0,0", 0, Enemy.Stragegy.AGAINST_HUMAN)]
    public void ABotsStrategyIsDrawnByTheDifficultyWeights(string weights, int draw, Enemy.Stragegy expected)
    {
        StartSinglePlayer();
        // The six weights map in order to Agressive, AgressiveHousekeeping, Mixed, Defensive,
        // Sniper and AgainstHuman. Each becomes a flat curve, so its value is the same at any
        // difficulty.
        var w = weights.Split(',').Select(int.Parse).ToArray();
        var c = w.Select(x => new AnimationCurve(new Keyframe(0f, x))).ToArray();
        var d = DifficultyManager.Instance;
        (d.Agressive, d.AgressiveHousekeeping, d.Mixed, d.Defensive, d.Sniper, d.AgainstHuman) = (c[0], c[1], c[2], c[3], c[4], c[5]);
        // Searches for the first seed whose first `Range(0, sum)` equals `draw`. `draw` must be
        // below the sum, or equal 0 when the sum is 0, or the loop never ends. With weights
        // 3,0,2,0,0,5, draws 0–2 fall in Agressive, 3–4 in Mixed and 5–9 in AgainstHuman. All-zero
        // weights make `Range(0, 0)` return 0, and the expected result is AgainstHuman.
        int seed = 0;
        for (; ; seed++)
        {
            UnityEngine.Random.InitState(seed);
            if (UnityEngine.Random.Range(0, w.Sum()) == draw) break;
        }
        // Reseeding with the found seed makes the bot's own shuffle see the same first draw.
        UnityEngine.Random.InitState(seed);
        var bot = Bot(1).GetComponent<Enemy>();
        bot.ShuffleStragegy();
        Assert.Equal(expected, (Enemy.Stragegy)bot.DebugStrat);
    }

    // Spots are (out, side) from the bot's goal: out towards the arena's centre.
    [Theory]
    [InlineData("Agressive", 20, 0, 18, 0, 10, 5, 10, 5)]
    [InlineData("HouseKeeping", 20, 0, 18, 0, 3, 5, 3, 5)]
    [InlineData("Defensive", 10, 5, 30, 0, 50, 20, 10, 0)]
    [InlineData("Defensive", 5, 0, 10, 0, 50, 20, 10, 0)]
    [InlineData("Defensive", 10, 0, 5, 0, 50, 20, 0, 3)]
    [InlineData("Defensive", 7, 7, 5, 0, 50, 20, 0, 0)]
    [InlineData("Mixed", 18, 0, 13, 0, 50, 20, 0, 3)]
    [InlineData("Mixed", 18, 0, 15, 0, 50, 20, 15, 0)]
    public void EachBotStrategySteersToItsTargetAndFiresItsGun(string strategy, float botOut, float botSide, float aOut, float aSide, float bOut, float bSide, float toOut, float toSide)
    {
        var m = StartSinglePlayer();
        var bot = Bot(1);
        var goal = bot.Goal.transform.position;
        // `o` points from the goal toward the arena's origin, and `s` is the horizontal axis at
        // right angles to it. `At(a, b)` is therefore `a` units out and `b` units to the side.
        Vector3 o = -goal.normalized, s = Vector3.Cross(Vector3.up, o);
        Vector3 At(float a, float b) => goal + o * a + s * b;
        var balls = Balls(m, At(aOut, aSide), At(bOut, bSide));
        // `Balls` resets every follower to 0, so the Agressive case sets ball 0's `Follower` to 1
        // afterwards.
        if (strategy == "Agressive") balls[0].Follower = 1;
        bot.transform.position = At(botOut, botSide);
        bot.PowerUp.ActivatePowerUp(PowerUp.Type.GravityGun);
        IEnemyStrategy rule = strategy switch
        {
            "Agressive" => new AgressiveStrategy(),
            "HouseKeeping" => new AgressiveHouseKeeping(),
            "Defensive" => new DefensiveStrategy(),
            _ => new MixedStrategy(),
        };
        // A single strategy step is enough. The test reads the bot's input fields right away,
        // without running frames.
        rule.Step(m, bot);
        Toward(At(toOut, toSide) - bot.transform.position, Running(bot));
        Assert.True(bot.Input.Shot);
    }

    [Fact]
    public void WithoutABallABotRunsAndLooksToItsPoint()
    {
        StartSinglePlayer();
        var bot = Bot(1);
        new AgressiveStrategy().GoToPoint(bot, bot.transform.position + Vector3.right * 5f, null);
        Toward(Vector3.right, Running(bot));
        Toward(Vector3.right, new Vector3(bot.Input.LookX, 0f, bot.Input.LookZ));
    }

    [Fact]
    public void ASniperTurnsFromItsOwnGoalToKickAtAnother()
    {
        var m = StartSinglePlayer();
        var bot = Bot(15);
        var goal = bot.Goal.transform.position;
        // The bot starts on the far side of the centre from its own goal, 0.4 of the goal's
        // distance out, and faces its own goal with a ball half a unit in front.
        bot.transform.position = -goal * 0.4f;
        bot.transform.rotation = Quaternion.LookRotation(goal - bot.transform.position);
        Balls(m, bot.transform.position + bot.transform.forward * 0.5f);
        var start = bot.transform.rotation;
        var rule = new SniperStrategy();
        // Steps the strategy until the bot's rotation changes, capped at 1200 steps so a bot that
        // never turns fails instead of hanging.
        for (int i = 0; i < 1200 && bot.transform.rotation == start; i++) rule.Step(m, bot);
        Assert.True(bot.Input.Kick);
        float Off(Goal g) => Vector3.Angle(Flat(g.transform.position - bot.transform.position), Flat(bot.transform.forward));
        // Passes when some other goal lies within 4.5° of the bot's facing while its own goal is
        // more than 4° off.
        Assert.True(m.Goals.Where(g => g != bot.Goal).Min(Off) < 4.5f && Off(bot.Goal) > 4f);
    }

    [Fact]
    public void ABotHuntingTheHumanKicksTheBallAtTheHumansGoal()
    {
        var m = StartSinglePlayer();
        MenuManager.Game_Difficulty = 12;
        var bot = Bot(15);
        var goal = bot.Goal.transform.position;
        // The bot is placed 0.6 of the way from the centre toward its own goal and one unit up.
        // The ball is half a unit to its side, so the kick must turn toward the human's goal.
        bot.transform.position = goal * 0.6f + Vector3.up;
        var ball = Balls(m, bot.transform.position + Vector3.Cross(Vector3.up, goal).normalized * 0.5f)[0];
        bot.GetComponent<Enemy>().SetStragegy(Enemy.Stragegy.AGAINST_HUMAN);
        Touch(bot, "GroundTrigger", Find("Floor"));
        Touch(bot, "ShootRange", ball.gameObject);
        Run("wait 0.1");
        // the ball lies beside the bot: aimed, the kick blends a fifth of that side into the aim
        Toward(Me.Goal.transform.position - ball.transform.position, ball.Rigidbody.velocity, 20f);
    }

    [Theory]
    [InlineData("Agressive", 0.5f, false, -1)]
    [InlineData("Agressive", 0.5f, true, 1)]
    [InlineData("Agressive", 5f, false, 1)]
    [InlineData("Defensive", 5f, false, 0)]
    public void BotsFleeABombAboutToExplodeUnlessShielded(string strategy, float fuse, bool shielded, int way)
    {
        var m = StartSinglePlayer("btnBomb");
        var bot = Bot(1);
        // The bomb sits at offset (1, 0, 2) from the bot, about 2.24 units away. For `way` 0 the
        // offset is scaled by 5, giving about 11.2 units.
        var bomb = Balls(m, bot.transform.position + new Vector3(1f, 0f, 2f) * (way == 0 ? 5f : 1f))[0];
        bomb.GetComponent<Bomb>().TimeToExplode = fuse;
        if (shielded) bot.PowerUp.ActivatePowerUp(PowerUp.Type.Shield);
        IEnemyStrategy rule = strategy == "Agressive" ? new AgressiveStrategy() : new DefensiveStrategy();
        rule.Step(m, bot);
        var toBomb = bomb.transform.position - bot.transform.position;
        // way 0: the defender of bomb mode runs to the far side of the arena from a bomb past 7 units
        if (way == 0) Toward(bomb.transform.position.normalized * -45f - bot.transform.position, Running(bot));
        else Assert.True(Vector3.Dot(Running(bot).normalized, toBomb.normalized) * way > 0.5f);
    }

    [Fact]
    public void BombModeClosesTheGoalsAndStaggersTheBombsWithAFadingRingAndBurningFuse()
    {
        var m = StartSinglePlayer("btnBomb");
        Assert.All(m.Goals, g => Assert.True(g.Stop));
        Run("enter GoalTrigger#1 Bomb(Clone)");
        // A bomb entering a goal in bomb mode knocks nobody out, so all 30 players are still
        // alive.
        Assert.Equal(30, m.PlayersAlive);

        var bombs = m.Balls.Select(b => b.GetComponent<Bomb>()).ToArray();
        // Consecutive fuses must differ by 5 s on a 40 s cycle. Adding 40 before `% 40` handles
        // wrap-around. For example, fuses of 38 then 3 give (3 − 38 + 40) % 40 = 5.
        for (int i = 1; i < bombs.Length; i++) Assert.Equal(5f, (bombs[i].TimeToExplode - bombs[i - 1].TimeToExplode + 40f) % 40f, 0.01f);

        var bomb = bombs[0];
        var ring = bomb.GetComponentInChildren<ExplosionRadius>().GetComponent<ParticleSystemRenderer>().material;
        foreach (var time in new[] { 5f, 1.6f })
        {
            bomb.TimeToExplode = time;
            Run("wait 0.1");
            // The ring's alpha is 0 while more than 3 s remain and rises to 0.5 at zero. About 1.5
            // s left gives (1 − 1.5 / 3) × 0.5 = 0.25. The fuse's z scale is the remaining time
            // divided by 10.
            Assert.Equal(Mathf.Max(0f, 1f - bomb.TimeToExplode / 3f) * 0.5f, ring.GetColor("_TintColor").a, 0.01f);
            Assert.Equal(bomb.TimeToExplode / 10f, bomb.Fuse.transform.localScale.z, 0.01f);
        }
    }

    [Fact]
    public void TheExplosionKnocksOutTheUnshieldedInRangeWithShakeSoundAndParticlesAndTheBombReturns()
    {
        var m = StartSinglePlayer("btnBomb");
        var bomb = m.Balls[0].GetComponent<Bomb>();
        Player me = Me, near = Bot(1), far = Bot(2), outside = Bot(3);
        me.PowerUp.ActivatePowerUp(PowerUp.Type.Shield);
        var spot = bomb.transform.position;
        // `outside` is never reported in range, so only `me`, `near` and `far` are exposed. `me`
        // holds a shield and must survive.
        Explode(bomb, me, near, far);

        Assert.Equal(new[] { PlayerInfo.PlayerStateCode.Play, PlayerInfo.PlayerStateCode.Dead, PlayerInfo.PlayerStateCode.Dead, PlayerInfo.PlayerStateCode.Play },
            new[] { me, near, far, outside }.Select(p => p.PlayerInfo.State));
        Assert.True(Get<Controller>().CameraShakeTime < 0.15f);
        Assert.Same(bomb.ExplosionSound, bomb.GetComponent<AudioSource>().LastOneShot);
        Assert.All(bomb.ExplodeParticleSystem.GetComponentsInChildren<ParticleSystem>(), p => Assert.True(p.isPlaying));
        var body = bomb.transform.Find("BombBody").gameObject;
        Assert.False(body.activeSelf);

        // One second after the blast the bomb is back: visible again, at a new spot, with a fresh
        // fuse of 13 to 30 s.
        Run("wait 1");
        Assert.True(body.activeSelf);
        Assert.NotEqual(spot, bomb.transform.position);
        Assert.InRange(bomb.TimeToExplode, 13f, 30f);
    }

    [Fact]
    public void ABombWithEveryoneAliveInRangeSparesTheFarthest()
    {
        var m = StartSinglePlayer("btnBomb");
        var bomb = m.Balls[0].GetComponent<Bomb>();
        Player me = Me, a = Bot(1), b = Bot(2);
        // All other players are marked dead, leaving three alive, all inside the radius at 1, 2
        // and 3 units from the bomb.
        foreach (var p in m.Players.FindAll(p => p != me && p != a && p != b)) p.PlayerInfo.State = PlayerInfo.PlayerStateCode.Dead;
        me.transform.position = bomb.transform.position + Vector3.right * 3f;
        a.transform.position = bomb.transform.position + Vector3.right;
        b.transform.position = bomb.transform.position + Vector3.right * 2f;
        // entered far, near, middle: the entry order alone would spare the middle one
        Explode(bomb, me, a, b);
        Assert.Equal(1, m.PlayersAlive);
        Assert.Equal(PlayerInfo.PlayerStateCode.Dead, a.PlayerInfo.State);
        Assert.Equal(PlayerInfo.PlayerStateCode.Dead, b.PlayerInfo.State);
    }

    [Theory]
    [InlineData(PowerUp.Type.Run)]
    [InlineData(PowerUp.Type.Wall)]
    [InlineData(PowerUp.Type.Shield)]
    [InlineData(PowerUp.Type.GravityGun)]
    [InlineData(PowerUp.Type.FrostGun)]
    public void APickupGivesItsEffectAndBarForTenSeconds(PowerUp.Type type)
    {
        var m = StartSinglePlayer();
        var me = Me;
        var gui = m.GUIManager;
        var name = "Pickup" + type + "(Clone)";
        // Resets the power-ups until a pickup of the wanted type is active, trying at most 100
        // times with a short wait each time.
        for (int i = 0; i < 100 && !Pickups().Any(g => g.name == name); i++)
        {
            m.Spawner.ResetPowerUps();
            Run("wait 0.02");
        }
        var pickup = Find(name);
        Run("enter " + name + " Player(Clone)");
        Assert.False(pickup.activeSelf);

        // Indexing by `(int)type` relies on the `PowerUp.Type` values being 0 to 4 in the order of
        // this array.
        var bar = new[] { gui.PowerUpRun, gui.PowerUpWall, gui.PowerUpShield, gui.PowerUpGravityGun, gui.PowerUpFrostGun }[(int)type];
        bool On() => type switch
        {
            PowerUp.Type.Run => me.CurrentSpeed == Player.FastSpeed,
            PowerUp.Type.Wall => me.Goal.Wall,
            PowerUp.Type.Shield => me.PowerUp.IsProtected,
            _ => me.PowerUp.HasGun && gui.Crosshair.activeSelf,
        };
        Assert.True(On() && bar.gameObject.activeSelf);
        Run("wait 5");
        // Halfway through the ten seconds, the bar's fill should be about half.
        Assert.Equal(0.5f, bar.Bar.fillAmount, 0.02f);
        Run("wait 5.1");
        Assert.False(On() || bar.gameObject.activeSelf);
    }

    [Fact]
    public void EachLevelEndsThePowerUpsRespawnsThePickupsAndRedrawsTheBotStrategies()
    {
        var m = StartSinglePlayer();
        var me = Me;
        me.PowerUp.ActivatePowerUp(PowerUp.Type.Run);
        me.PowerUp.ActivatePowerUp(PowerUp.Type.FrostGun);
        var d = DifficultyManager.Instance;
        var none = new AnimationCurve(new Keyframe(0f, 0f));
        (d.Agressive, d.AgressiveHousekeeping, d.Mixed, d.Defensive, d.AgainstHuman) = (none, none, none, none, none);
        d.Sniper = new AnimationCurve(new Keyframe(0f, 1f));
        var pickups = Pickups();

        // Setting the wave time to almost zero ends the wave on the next frames. The 0.1 s wait
        // lets the level rebuild.
        m.CurrentWaveTime = 0.01f;
        Run("wait 0.1");
        Assert.Equal(Player.SlowSpeed, me.CurrentSpeed);
        Assert.False(me.PowerUp.HasGun || m.GUIManager.PowerUpRun.gameObject.activeSelf || m.GUIManager.Crosshair.activeSelf);
        Assert.Equal(3, Pickups().Length);
        // No pickup from before the level end may still be active, so all three have been
        // respawned.
        Assert.Empty(Pickups().Intersect(pickups));
        Assert.All(Pickups(), p => Assert.True(p.transform.position.y == 1f && Flat(p.transform.position).magnitude <= m.LevelGenerator.Radius * 0.8f));
        Assert.All(m.Players.FindAll(p => p != me), p => Assert.Equal((int)Enemy.Stragegy.SNIPER, p.GetComponent<Enemy>().DebugStrat));
    }

    [Fact]
    public void TheFrostGunFreezesThePlayerItAimsAtForThreeSeconds()
    {
        StartSinglePlayer();
        Player me = Me, target = Bot(1), other = Bot(2);
        me.PowerUp.ActivatePowerUp(PowerUp.Type.FrostGun);
        target.transform.position = me.transform.position + me.transform.forward * 3f;
        // Holding and releasing Fire2 fires the frost gun once. The gun is used up, which the
        // `HasGun` check confirms.
        Run("hold Fire2", "wait 0.05", "release Fire2", "wait 0.5");
        Assert.True(target.PowerUp.IsFrozen);
        Assert.Equal(Vector3.zero, target.Rigidbody.velocity);
        Assert.False(other.PowerUp.IsFrozen || me.PowerUp.HasGun);
        // 0.5 + 2.6 = 3.1 s after the shot, just past the three-second freeze.
        Run("wait 2.6");
        Assert.False(target.PowerUp.IsFrozen);
    }

    [Fact]
    public void TheGravityGunGrabsABallInFrontAndShootsItOnTheNextPull()
    {
        var m = StartSinglePlayer();
        var me = Me;
        me.PowerUp.ActivatePowerUp(PowerUp.Type.GravityGun);
        var ball = Balls(m, me.transform.position + me.transform.forward * 8f)[0];
        // The first pull grabs the ball eight units ahead. The ball then floats without gravity,
        // one unit up and `HoldDistance` in front of the player.
        Run("hold Fire2", "wait 0.05", "release Fire2", "wait 0.05");
        Assert.Same(ball, me.PowerUp.GravBall);
        Assert.False(ball.Rigidbody.useGravity);
        Near(me.transform.position + Vector3.up + me.transform.forward * PowerUpPlayerLogic.HoldDistance, ball.transform.position);

        // The next pull shoots the held ball forward at about `GravityShootForce`, restores its
        // gravity and uses up the gun.
        Run("hold Fire2", "wait 0.05");
        Near(me.transform.forward * PowerUpPlayerLogic.GravityShootForce, ball.Rigidbody.velocity, 1.5f);
        Assert.True(ball.Rigidbody.useGravity);
        Assert.False(me.PowerUp.HasGun);
    }
}
