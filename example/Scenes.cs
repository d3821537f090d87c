/*
 * Builds the two scenes in code and registers them with SceneManager in build order, so a load of
 * index 0 or 1 runs StartScreen or MainScreen inside a frame's LoadPending. MainScreen wires the
 * scripts it adds by setting their fields, through small helpers that each add one component with
 * its size or settings. The static fields hold the scripts made, and Click uses them; they are set
 * only when a scene is built, so Register must come before any load, and a frame must run before
 * Click.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The StartScreen and MainScreen scenes, built in code as Unity would load them, with blank
/// placeholder art: a sprite is only a size.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer index of the wave objects; floaters get the mask 1 &lt;&lt; 4 = 16, and the raycast
    /// tests that bit against each collider's layer.
    /// </summary>
    public const int WaterLayer = 4;
    public static StartScreenManager startScreen;
    public static WavesController waves;
    public static EnemiesManager enemies;
    public static TentacleController tentacle;
    public static GojiController monster;

    public static void Register()
    {
        // Registration order sets the build index: StartScreen is 0 and MainScreen is 1, and the
        // first load and Click's check rely on this.
        SceneManager.Register("StartScreen", StartScreen);
        SceneManager.Register("MainScreen", MainScreen);
    }

    /// <summary>Plays the frames of that many seconds.</summary>
    public static void Run(float seconds)
    {
        // The 0.001 margin absorbs float error from summing 0.02 s steps, so "wait 1" from 0 stops
        // after 50 frames even if the total lands just under 1.0. Zero or negative seconds run no
        // frame.
        for (var end = Time.time + seconds - 0.001f; Time.time < end;)
            Engine.Frame();
    }

    /// <summary>Presses the button the screen shows: Start, or Restart on the game-over canvas.</summary>
    public static void Click()
    {
        // On the start screen this needs startScreen, which a frame has set by building the scene.
        // On the main screen a click does nothing while the game-over canvas is hidden.
        if (SceneManager.GetActiveScene().buildIndex == 0)
            startScreen.StartGame();
        else if (GameManager.Instance.gameOverCanvas.gameObject.activeSelf)
            GameManager.Instance.Restart();
    }

    static void StartScreen()
    {
        MainCamera();
        Audio();
        startScreen = Make("StartScreenManager").AddComponent<StartScreenManager>();
    }

    static void MainScreen()
    {
        MainCamera();
        Audio();
        var game = Make("GameManager").AddComponent<GameManager>();
        game.gameStartCanvas = Make("GameStartCanvas").AddComponent<Canvas>();
        game.gameOverCanvas = Make("GameOverCanvas").AddComponent<Canvas>();
        game.gameOverCanvas.gameObject.SetActive(false);

        // Four waves 16 wide, each line drawn from 20 to 4 units left of its own position, so the
        // water reaches from x -16 to +16 however they scroll and wrap.
        waves = Make("Waves").AddComponent<WavesController>();
        waves.waveSpeed = 1;
        waves.direction = 1;
        // 33 crest points at x = i/2 - 20, from -20 to -4, with y = 0.2·sin(45°·i), which repeats
        // every 8 points; i = 2 gives (-19, 0.2).
        var crests = Enumerable.Range(0, 33).Select(i => new Vector2(i / 2f - 20, 0.2f * Mathf.Sin(i * 45 * Mathf.Deg2Rad))).ToArray();
        waves.waves = Enumerable.Range(0, 4).Select(i =>
        {
            // Goes on the water layer that the floaters' mask names; x is 16·i, so the waves start
            // at 0, 16, 32 and 48.
            var wave = Make("Wave" + i, null, 16 * i, -2, "Wave");
            wave.layer = WaterLayer;
            var line = wave.AddComponent<EdgeCollider2D>();
            // All four lines share this one array, so changing its elements reshapes every wave.
            line.points = crests;
            line.isTrigger = true;
            return (Collider2D)line;
        }).ToArray();

        var boat = Make("Boat", null, 0, -1.7f);
        var player = game.player = boat.AddComponent<PlayerController>();
        // Gravity scale 0, so the physics step adds no gravity to this body.
        player.body = Body(boat, 0);
        Box(boat, 2, 1, true);
        player.spriteRenderer = Sprite(boat, 2, 1);
        player.animator = boat.AddComponent<Animator>();
        player.floater = Floating(boat, player.body, 0.3f);
        player.floater.controllable = true;
        player.floater.sailSpeed = 3;
        player.jumpForce = new Vector2(100, 350);
        player.jumpGravityScale = 2;
        var centre = boat.AddComponent<CenterOfMass>();
        centre.body = player.body;
        // A child of the boat 0.3 below its centre, so it moves and turns with the boat.
        centre.centerOfMass = Make("CenterOfMass", boat.transform, 0, -0.3f).transform;

        var cannonObject = Make("Cannon", boat.transform, 0, 0.5f);
        Sprite(cannonObject, 0.3f, 0.8f);
        var cannon = player.cannon = cannonObject.AddComponent<CannonController>();
        cannon.animator = cannonObject.AddComponent<Animator>();
        // The hole is 0.8 along the cannon's own up axis, so it follows the cannon's turn; the
        // explosion below is a root object and does not.
        cannon.cannonHole = Make("CannonHole", cannonObject.transform, 0, 0.8f).transform;
        cannon.cannonExplosion = Make("CannonExplosion").AddComponent<Animator>();
        cannon.cannonForceMagnitude = 600;
        cannon.fireRate = 4;

        var pool = Make("CannonBallPool").AddComponent<CannonBallPoolManager>();
        GameObject explosion = Prefab("Explosion", 1, 1), splash = Prefab("Splash", 1, 0.5f);
        // One parking spot per ball, (-30, 10), (-30, 12) up to (-30, 18), so the five pooled
        // balls never overlap.
        pool.offscreenPositions = Enumerable.Range(0, 5).Select(i => new Vector2(-30, 10 + 2 * i)).ToArray();
        pool.cannonBalls = pool.offscreenPositions.Select((position, i) =>
        {
            var ballObject = Make("CannonBall" + i, null, position.x, position.y, "CannonBall");
            var ball = ballObject.AddComponent<CannonBallController>();
            // A solid box with gravity scale 1, so a ball falls and its contacts arrive as
            // OnCollisionEnter2D.
            ball.collider = Box(ballObject, 0.3f, 0.3f, false);
            ball.body = Body(ballObject, 1);
            Sprite(ballObject, 0.3f, 0.3f);
            ball.explosionPrefab = explosion;
            ball.splashPrefab = splash;
            ball.poolOffscreenPosition = position;
            ball.resetAfter = 1;
            ballObject.SetActive(false);
            return ball;
        }).ToArray();

        enemies = Make("EnemiesManager").AddComponent<EnemiesManager>();
        enemies.sharkSpawnInterval = 5;
        var sharkObject = enemies.sharkPrefab = Enemy("Shark", 0, 0, 1.5f, 0.6f);
        // Flagged as a prefab, so the asset itself never runs; its clones do.
        sharkObject.prefab = true;
        var shark = sharkObject.AddComponent<SharkController>();
        shark.body = Body(sharkObject, 0);
        shark.spriteRenderer = sharkObject.GetComponent<SpriteRenderer>();
        shark.animator = sharkObject.AddComponent<Animator>();
        shark.floater = Floating(sharkObject, shark.body, 0.2f);
        shark.floater.autoMove = true;
        shark.floater.alignToWaves = true;
        shark.swimSpeed = -2;
        shark.swimFloatOffset = 0.2f;
        shark.attackSpeed = -3;
        shark.attackTriggerDistance = 3;
        shark.attackFloatOffset = 0.3f;

        // The camera shows y -5 to 5, so this 3-high tentacle at -7.3 tops out at -5.8, out of
        // view; the monster's top at -9.1 is lower still.
        var tentacleObject = Enemy("Tentacle", 0, -7.3f, 0.6f, 3);
        tentacle = tentacleObject.AddComponent<TentacleController>();
        tentacle.body = Body(tentacleObject, 0);
        tentacle.animator = tentacleObject.AddComponent<Animator>();
        tentacle.spriteRenderer = tentacleObject.GetComponent<SpriteRenderer>();
        tentacle.floater = Floating(tentacleObject, tentacle.body, 0.3f);
        tentacle.floater.autoMove = true;
        tentacle.floater.autoMoveSpeed = 1;
        tentacle.RISE_SPEED = 3;
        tentacle.RISE_PERIOD = 6;
        tentacle.RECOVERY_PERIOD = 2;

        var monsterObject = Enemy("Monster", 6.36f, -11.1f, 3, 4);
        monster = monsterObject.AddComponent<GojiController>();
        monster.spriteRenderer = monsterObject.GetComponent<SpriteRenderer>();
        monster.RISE_SPEED = 2;
        monster.SPAWN_PERIOD = 10;
        monster.DELAY_TO_START_CHARGING_UP = 1;
        monster.CHARGE_UP_TIME = 1;
        monster.fireBallSpawnOffset = new Vector2(-1.5f, 1);
        monster.fireBallLaunchMagnitude = 400;
        monster.speed = 0.5f;
        monster.threshold = 4;
        monster.MAX_HP = 3;
        // A prefab tagged Enemy with a solid box and no gravity; it shares the splash prefab with
        // the cannon balls.
        var fireBall = monster.fireBall = Prefab("FireBall", 0.5f, 0.5f);
        fireBall.tag = "Enemy";
        Box(fireBall, 0.5f, 0.5f, false);
        Body(fireBall, 0);
        fireBall.AddComponent<FireBallController>().splash = splash;
    }

    static void MainCamera()
    {
        var camera = Make("Main Camera", null, 0, 0, "MainCamera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        camera.orthographicSize = 5;
        // Aspect 1280/720 ≈ 1.78 gives a view 17.8 units wide, so ScreenToWorldPoint maps mouse
        // (1280, 360) to world (8.89, 0).
        camera.pixelWidth = 1280;
        camera.pixelHeight = 720;
    }

    /// <summary>The AudioManager, with each source it names as a child object of that name.</summary>
    static void Audio()
    {
        var manager = Make("AudioManager").AddComponent<AudioManager>();
        AudioSource Source(string name) => Make(name, manager.transform).AddComponent<AudioSource>();
        // Every public AudioSource field gets a child object named after the field; the
        // cannonExplosions array is of another type, so it is filled by hand.
        foreach (var field in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
            field.SetValue(manager, Source(field.Name));
        manager.cannonExplosions = new[] { Source("cannonExplosion0"), Source("cannonExplosion1") };
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, string tag = "Untagged")
    {
        var made = new GameObject(name) { tag = tag };
        made.transform.parent = parent;
        made.transform.localPosition = new Vector3(x, y, 0);
        return made;
    }

    static GameObject Prefab(string name, float width, float height)
    {
        var prefab = Make(name);
        // The prefab flag makes the object inactive in the hierarchy, so the frame loop runs none
        // of its parts.
        prefab.prefab = true;
        Sprite(prefab, width, height);
        prefab.AddComponent<Animator>();
        return prefab;
    }

    static GameObject Enemy(string name, float x, float y, float width, float height)
    {
        var enemy = Make(name, null, x, y, "Enemy");
        Box(enemy, width, height, true);
        Sprite(enemy, width, height);
        return enemy;
    }

    static Floater Floating(GameObject floating, Rigidbody2D body, float floatOffset)
    {
        var floater = floating.AddComponent<Floater>();
        floater.body = body;
        floater.waterLayer = 1 << WaterLayer;
        floater.enableFloating = true;
        floater.floatOffset = floatOffset;
        return floater;
    }

    static Rigidbody2D Body(GameObject owner, float gravityScale)
    {
        var body = owner.AddComponent<Rigidbody2D>();
        body.gravityScale = gravityScale;
        return body;
    }

    static BoxCollider2D Box(GameObject owner, float width, float height, bool isTrigger)
    {
        var box = owner.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = isTrigger;
        return box;
    }

    static SpriteRenderer Sprite(GameObject owner, float width, float height)
    {
        var sprite = owner.AddComponent<SpriteRenderer>();
        sprite.size = new Vector2(width, height);
        return sprite;
    }
}
