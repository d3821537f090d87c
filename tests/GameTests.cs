/*
 * Drives the game's scenes frame by frame and checks what they do. Each test calls Load to start a
 * scene with no input held, sets Input values or the mouse aim, advances time with Engine.Frame,
 * Scenes.Run or RunUntil, and then checks positions, enemy states and the text the game writes to
 * the console. That text goes into one shared StringWriter, so Heard and Count see everything
 * written since it was last cleared. Throw places a pooled cannonball at a point to hit whatever
 * is there, Aim turns a world point into mouse pixels, and Surface finds the water's height under
 * an x.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TentacleController.TentacleState;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job, through the example's scenes: set input, run frames, check what the game did.</summary>
public class GameTests
{
    /// <summary>
    /// Shared by all tests; Load clears it, and tests that count sounds after a setup step clear it
    /// again so earlier messages stay out of the count.
    /// </summary>
    static readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Runs once, before the first test uses the class, so every test has the scenes registered and
    /// the console captured; the console is never set back.
    /// </summary>
    static GameTests()
    {
        Scenes.Register();
        Console.SetOut(output);
    }

    [Fact]
    public void StartScreenPlaysAmbienceAndStartLoadsTheGameWithItsMusic()
    {
        Load("StartScreen");
        Assert.Equal(1, Count("[sound] ambience plays"));
        Scenes.Click();
        Engine.Frame();
        Assert.Equal("MainScreen", SceneManager.GetActiveScene().name);
        // Output was not cleared when the scene changed, so the start screen's ambience and the
        // main screen's add up to two.
        Assert.Equal(2, Count("[sound] ambience plays"));
        Assert.Contains("[sound] gameStart plays", Heard);
        Assert.Contains("[sound] gameMusic plays in 2 s", Heard);
    }

    [Fact]
    public void CannonTurnsToFaceTheMouse()
    {
        Load();
        var cannon = PlayerController.instance.cannon.transform;
        Aim(cannon.position + new Vector3(-3, 3, 0));
        Engine.Frame();
        Assert.Equal(45, cannon.rotation.eulerAngles.z, 1f);
    }

    [Fact]
    public void Fire1ShootsFromTheHoleAlongTheCannonNoFasterThanFireRate()
    {
        Load();
        var pool = CannonBallPoolManager.Instance;
        var ball = pool.cannonBalls[0];
        // With a pool of just this ball, every shot reuses it, so the checks below can follow each
        // shot through it.
        pool.cannonBalls = new[] { ball };
        var cannon = PlayerController.instance.cannon;
        // Aimed down and to the right, into the water: the ball must go inactive within 0.5 s and
        // leave an active splash.
        Aim(cannon.transform.position + new Vector3(1, -3, 0));
        Input.Set("Fire1", 1);
        Engine.Frame();
        Input.Set("Fire1", 0);
        RunUntil(() => !ball.gameObject.activeSelf, 0.5f);
        Assert.Contains(Engine.objects, o => o.name == "Splash" && o.activeInHierarchy);

        Scenes.Run(0.3f);
        output.GetStringBuilder().Clear();
        Aim(cannon.transform.position + new Vector3(3, 3, 0));
        Input.Set("Fire1", 1);
        Engine.Frame();
        // On the firing frame the ball sits at the cannon's hole, within 0.05 on each axis.
        Assert.Equal(cannon.cannonHole.position.x, ball.transform.position.x, 0.05f);
        Assert.Equal(cannon.cannonHole.position.y, ball.transform.position.y, 0.05f);
        Engine.Frame();
        // One frame later the velocity follows the aim: an offset of (3, 3) gives Atan2(3, 3) = 45
        // degrees.
        Assert.Equal(45, Angle(ball.body.velocity), 1.5f);
        Aim(cannon.transform.position + new Vector3(-3, 3, 0));
        // With Fire1 still held, a second shot comes within 0.3 s; the aim is now (-3, 3), so its
        // velocity is at Atan2(3, -3) = 135 degrees.
        RunUntil(() => Count("[sound] cannonShot plays") == 2, 0.3f);
        Engine.Frame();
        Assert.Equal(135, Angle(ball.body.velocity), 1.5f);
        Scenes.Run(0.68f);
        // Holding fire for 0.68 s more brings the total to exactly four shots, each matched by one
        // explosion message, which limits how often the cannon fires.
        Assert.Equal(4, Count("[sound] cannonShot plays"));
        Assert.Equal(4, Count("[sound] cannonExplosion"));
    }

    [Fact]
    public void CannonBallsSplashOnWavesExplodeOnEnemiesAndTimeOutToTheirPool()
    {
        Load();
        var splashed = Throw(new Vector2(5, Surface(5)));
        var exploded = Throw(Scenes.tentacle.transform.position);
        // Nothing is at (0, 10), so this ball hits nothing and stays active until it times out.
        var lost = Throw(new Vector2(0, 10));
        Assert.Contains(Engine.objects, o => o.name == "Splash" && o.activeInHierarchy);
        Assert.Contains(Engine.objects, o => o.name == "Explosion" && o.activeInHierarchy);
        Assert.True(lost.gameObject.activeSelf);
        // After 1.1 s even the ball that hit nothing has timed out; the positions are compared as
        // Vector2, so z is ignored.
        Scenes.Run(1.1f);
        foreach (var ball in new[] { splashed, exploded, lost })
        {
            Assert.False(ball.gameObject.activeSelf);
            Assert.Equal(ball.poolOffscreenPosition, (Vector2)ball.transform.position);
        }
    }

    [Fact]
    public void BoatRidesTheWavesAndSailsWithHorizontal()
    {
        Load();
        var boat = PlayerController.instance.transform;
        Input.Set("Horizontal", 1);
        Scenes.Run(1);
        // The boat starts at x 0, as the restart test checks, so reaching x 3 after one second of
        // full Horizontal means 3 units per second.
        Assert.Equal(3, boat.position.x, 0.05f);
        // Riding the waves keeps it 0.3 above the water surface under its x.
        Assert.Equal(Surface(boat.position.x) + 0.3f, boat.position.y, 0.01f);
    }

    [Fact]
    public void JumpLiftsTheBoatOffTheWaterAndItFloatsAgainAfterLanding()
    {
        Load();
        var player = PlayerController.instance;
        var start = player.transform.position.y;
        Input.Set("Jump", 1);
        Engine.Frame();
        Input.Set("Jump", 0);
        Scenes.Run(0.3f);
        Assert.True(player.transform.position.y > start + 0.5f);
        RunUntil(() => player.floater.enableFloating, 2);
        // Once floating is back on, the gravity scale is 0 again, and 0.1 s later the boat is
        // again 0.3 above the surface.
        Assert.Equal(0, player.body.gravityScale);
        Scenes.Run(0.1f);
        Assert.Equal(Surface(player.transform.position.x) + 0.3f, player.transform.position.y, 0.01f);
    }

    [Fact]
    public void AnEnemyTouchingTheBoatSinksItAndEndsTheGameOnce()
    {
        Load();
        var player = PlayerController.instance;
        Scenes.tentacle.transform.position = player.transform.position;
        Engine.Frame();
        Assert.Equal(1, Count("GAMEOVER"));
        Assert.Equal(1, Count("[sound] gameOver plays"));
        Assert.True(GameManager.Instance.gameOverCanvas.gameObject.activeSelf);
        Assert.Equal("Death", player.animator.trigger);
        Assert.Equal("Water", player.spriteRenderer.sortingLayerName);
        Input.Set("Fire1", 1);
        Scenes.Run(0.5f);
        // Count matches the bare text, so no cannonShot message of any kind may appear after game
        // over, even with Fire1 held.
        Assert.Equal(0, Count("cannonShot"));
    }

    [Fact]
    public void RestartFromTheGameOverScreenLoadsTheGameAfresh()
    {
        Load();
        var dead = PlayerController.instance;
        Scenes.tentacle.transform.position = dead.transform.position;
        Engine.Frame();
        output.GetStringBuilder().Clear();
        Scenes.Click();
        Input.Set("Fire1", 1);
        Engine.Frame();
        Assert.Equal("MainScreen", SceneManager.GetActiveScene().name);
        Assert.NotSame(dead, PlayerController.instance);
        Assert.Equal(0, PlayerController.instance.transform.position.x);
        Assert.False(GameManager.Instance.gameOverCanvas.gameObject.activeSelf);
        // Only the sum is checked, so the test passes however the two messages split between
        // cannon shots and the game-start sound.
        Assert.Equal(2, Count("[sound] cannonShot plays") + Count("[sound] gameStart plays"));
    }

    [Fact]
    public void WavesScrollLeftAndOneLeavingTheLeftEndMovesToTheFarEnd()
    {
        Load();
        var waves = Scenes.waves.waves.Select(w => w.transform).ToArray();
        var before = waves.Select(w => w.position.x).ToArray();
        Scenes.Run(1);
        for (int i = 0; i < waves.Length; i++)
            Assert.Equal(before[i] - 1, waves[i].position.x, 0.01f);
        // The first wave passing the fourth marks its wrap to the far end; it then sits 16 units
        // beyond the fourth.
        RunUntil(() => waves[0].position.x > waves[3].position.x, 16);
        Assert.Equal(waves[3].position.x + 16, waves[0].position.x, 0.05f);
    }

    [Fact]
    public void SharksSpawnDiveAttackTheBoatDieOnlyWhileAttackingAndLeaveAtTheLeftEnd()
    {
        Load();
        // The tentacle and the monster are switched off, so only the shark spawner acts.
        Quiet(Scenes.tentacle, Scenes.monster);
        Scenes.Run(4.9f);
        // There is no shark at 4.9 s and one by 5.1 s, and it enters at x 16.
        Assert.Empty(Engine.Active<SharkController>());
        RunUntil(() => Engine.Active<SharkController>().Count == 1, 0.2f);
        var shark = Engine.Active<SharkController>()[0];
        Assert.Equal(16, shark.transform.position.x);

        RunUntil(() => shark.transform.position.x < 4, 7);
        Assert.True(shark.floater.floatOffset < shark.swimFloatOffset);
        Throw(shark.transform.position);
        // Past x 4 the shark dives below its swimming offset, and a hit while diving does not kill
        // it: its gravity scale stays 0.
        Assert.Equal(0, shark.body.gravityScale);

        RunUntil(() => Heard.Contains("[sound] sharkAppear plays"), 1);
        RunUntil(() => shark.transform.position.x < 0.5f, 2);
        Assert.Equal(shark.attackFloatOffset, shark.floater.floatOffset, 0.01f);
        Assert.Contains("GAMEOVER", Heard);

        var top = shark.transform.position.y;
        Throw(shark.transform.position);
        Scenes.Run(0.5f);
        // A hit while it attacks kills it: it sinks more than 0.5 in half a second and is removed
        // within 3 s.
        Assert.True(shark.transform.position.y < top - 0.5f);
        RunUntil(() => !Engine.objects.Contains(shark.gameObject), 3);

        var leaving = UnityEngine.Object.Instantiate(Scenes.enemies.sharkPrefab, new Vector2(-15.9f, 0), Quaternion.identity);
        Scenes.Run(0.2f);
        // A shark placed at x -15.9, near the left end, is removed within 0.2 s.
        Assert.DoesNotContain(leaving, Engine.objects);
    }

    [Fact]
    public void TentacleRisesTowardTheBoatSinksWhenHitComesBackAndHidesOffScreen()
    {
        Load();
        Quiet(Scenes.enemies, Scenes.monster);
        var tentacle = Scenes.tentacle;
        Scenes.Run(5.9f);
        Assert.Equal(Hidden, tentacle.State);
        // It stays hidden until 5.9 s and starts rising by 6.1 s.
        RunUntil(() => tentacle.State == Rising, 0.2f);
        Assert.Contains("[sound] tentacleAppear plays", Heard);
        RunUntil(() => tentacle.State == Normal, 3);
        var towardBoat = Mathf.Sign(PlayerController.instance.transform.position.x - tentacle.transform.position.x);
        Assert.Equal(towardBoat, Mathf.Sign(tentacle.floater.autoMoveSpeed));
        // It moves toward the boat, and its sprite is flipped when the boat is to its right.
        Assert.Equal(towardBoat > 0, tentacle.spriteRenderer.flipX);

        Throw(tentacle.transform.position + new Vector3(0, 1, 0));
        // A ball one unit above the tentacle puts it straight into Hiding; it then goes through
        // Hit and back to Normal.
        Assert.Equal(Hiding, tentacle.State);
        RunUntil(() => tentacle.State == Hit, 2);
        RunUntil(() => tentacle.State == Normal, 3);
        Throw(tentacle.transform.position + new Vector3(0, 1, 0));
        Engine.Frame();
        Assert.Equal(Hiding, tentacle.State);
        RunUntil(() => tentacle.State == Normal, 5);

        Scenes.Run(0.1f);
        // Moved to x 12, it hides at once at y -7.3 and stays hidden for the next 5 s.
        tentacle.transform.position = new Vector2(12, 0);
        Engine.Frame();
        Assert.Equal(Hidden, tentacle.State);
        Assert.Equal(-7.3f, tentacle.transform.position.y, 0.01f);
        Scenes.Run(5);
        Assert.Equal(Hidden, tentacle.State);

        // Hit while still rising, it sinks, comes back and moves on toward the boat.
        RunUntil(() => tentacle.transform.position.y > -3.5f, 2);
        Throw(tentacle.transform.position + new Vector3(0, 1, 0));
        RunUntil(() => tentacle.State != Hiding, 2);
        Assert.Equal(Hit, tentacle.State);
        RunUntil(() => tentacle.State == Normal, 3);
        towardBoat = Mathf.Sign(PlayerController.instance.transform.position.x - tentacle.transform.position.x);
        // This compares the speed itself with the sign, so after coming back it moves at exactly 1
        // or -1, toward the boat.
        Assert.Equal(towardBoat, tentacle.floater.autoMoveSpeed);
    }

    [Fact]
    public void MonsterRisesWalksToTheBoatFiresAndHidesAfterMaxHpHits()
    {
        Load();
        Quiet(Scenes.enemies, Scenes.tentacle);
        var monster = Scenes.monster.transform;
        Scenes.Run(9.9f);
        // At 9.9 s the monster is still waiting at y -11.1; the appear sound comes by 10.1 s.
        Assert.Equal(-11.1f, monster.position.y, 0.01f);
        RunUntil(() => Heard.Contains("[sound] gojiAppear plays"), 0.2f);
        RunUntil(() => monster.position.y > -1.1f, 3);
        var risenX = monster.position.x;

        FireBallController fireBall = null;
        RunUntil(() => (fireBall = Engine.Active<FireBallController>().FirstOrDefault()) != null, 1.1f);
        // The monster walks left while the fireball appears as its child, 1.5 to its left.
        Assert.True(monster.position.x < risenX);
        Assert.Same(monster, fireBall.transform.parent);
        Assert.Equal(monster.position.x - 1.5f, fireBall.transform.position.x, 0.01f);
        var body = fireBall.GetComponent<Rigidbody2D>();
        RunUntil(() => body.velocity.x != 0, 1.1f);
        var boat = PlayerController.instance.transform.position;
        // Once launched, the fireball flies at the boat, to within 2 degrees.
        Assert.Equal(Angle(boat - fireBall.transform.position), Angle(body.velocity), 2f);

        Scenes.monster.SPAWN_PERIOD = 1;
        // The second round's hits land while the monster still rises.
        for (int round = 0; round < 2; round++)
        {
            RunUntil(() => monster.position.y > (round == 0 ? -1.1f : -4), 4);
            Scenes.Run(0.1f);
            var risen = monster.position.y;
            Throw(monster.position + new Vector3(1, 0.5f, 0));
            Throw(monster.position + new Vector3(1, 0.5f, 0));
            // Two hits don't stop its rise; the third makes it sink below y -10 within 5 s.
            Assert.True(monster.position.y >= risen);
            Throw(monster.position + new Vector3(1, 0.5f, 0));
            RunUntil(() => monster.position.y < -10, 5);
        }
    }

    [Fact]
    public void FireBallFliesAtItsTargetAndSplashesOnAWave()
    {
        Load();
        var start = new Vector2(6, 2);
        var fireBall = UnityEngine.Object.Instantiate(Scenes.monster.fireBall, start, Quaternion.identity);
        var target = new Vector2(3, Surface(3));
        // From (6, 2) toward the wave at x 3, the velocity one frame later must point at the
        // target to within 0.5 degrees.
        fireBall.GetComponent<FireBallController>().FireAt(target, 400);
        Engine.Frame();
        Assert.Equal(Angle(target - start), Angle(fireBall.GetComponent<Rigidbody2D>().velocity), 0.5f);
        RunUntil(() => !fireBall.activeSelf, 2);
        Assert.Contains("[sound] cannonMissSplash plays", Heard);
        // The flight ends with the fireball inactive, a miss splash sound, and a splash within 0.5
        // of the target's x.
        Assert.Contains(Engine.objects, o => o.name == "Splash" && Mathf.Abs(o.transform.position.x - target.x) < 0.5f);
    }

    [Fact]
    public void BoatBodyTakesTheMarkersCentreOfMass()
    {
        Load();
        var centre = PlayerController.instance.GetComponent<CenterOfMass>();
        // Checking for non-zero first keeps the equality below from passing with both values at
        // zero.
        Assert.NotEqual(Vector2.zero, centre.body.centerOfMass);
        Assert.Equal((Vector2)centre.centerOfMass.localPosition, centre.body.centerOfMass);
    }

    /// <summary>Loads a scene afresh with no input held and runs its first frame.</summary>
    static void Load(string scene = "MainScreen")
    {
        // Input values persist between tests, so every axis and button the tests use is released
        // first.
        foreach (var name in new[] { "Fire1", "Jump", "Horizontal" })
            Input.Set(name, 0);
        output.GetStringBuilder().Clear();
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    static void Quiet(params Behaviour[] scripts)
    {
        foreach (var script in scripts)
            script.enabled = false;
    }

    static void RunUntil(Func<bool> done, float seconds)
    {
        // The condition is tested before each frame, so one that is already true runs no frames;
        // otherwise the test fails at a frame reached at or after the deadline, for example from
        // time 5.0 with 0.2 s, at 5.2 or later.
        for (var end = Time.time + seconds; !done(); Engine.Frame())
            Assert.True(Time.time < end, "not within " + seconds + " s");
    }

    /// <summary>Hands out a pooled cannonball at a point and runs the frame in which it lands there.</summary>
    static CannonBallController Throw(Vector2 at)
    {
        var ball = CannonBallPoolManager.Instance.GetCannonBall();
        ball.transform.position = at;
        Engine.Frame();
        return ball;
    }

    /// <summary>
    /// Inverts a 1280 by 720 pixel view centred on the world origin, reaching 5 units up and 5 ×
    /// 1280 / 720 ≈ 8.89 units across: world (0, 0) gives pixel (640, 360), and (8.89, 5) gives
    /// (1280, 720).
    /// </summary>
    static void Aim(Vector2 world) =>
        Input.mousePosition = new Vector3((world.x / (5 * 1280f / 720) + 1) * 640, (world.y / 5 + 1) * 360, 0);

    /// <summary>
    /// Casts 25 units down from y 5 against the water layer only, so it finds a surface lying
    /// between y 5 and y -20.
    /// </summary>
    static float Surface(float x) => Physics2D.Raycast(new Vector2(x, 5), Vector2.down, 25, 1 << Scenes.WaterLayer).point.y;

    /// <summary>
    /// Gives degrees between -180 and 180: (1, 1) gives 45 and (-3, 3) gives 135.
    /// </summary>
    static float Angle(Vector2 direction) => Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

    static string Heard => output.ToString();

    /// <summary>
    /// Escaping makes the brackets in "[sound]" match literally, and matches don't overlap.
    /// </summary>
    static int Count(string text) => Regex.Matches(Heard, Regex.Escape(text)).Count;
}
