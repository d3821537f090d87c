/*
 * Drives a boss that waits below the screen, rises on a timer, follows the player's x, then
 * charges a fireball and fires it at the player. It sinks back after MAX_HP cannon hits. The State
 * setter resets the timer or HP of each state it enters, and FixedUpdate advances those timers and
 * switches state when one runs out. Rising and hiding run as coroutines, and leaving the screen on
 * the left also returns the boss to Hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GojiController : MonoBehaviour
{
    Vector2 HIDDEN_POSITION = new Vector2(6.36f, -11.1f);
    Vector2 RISE_POSITION = new Vector2(6.36f, -0.54f);

    public float RISE_SPEED;
    public float SPAWN_PERIOD;
    public float DELAY_TO_START_CHARGING_UP;
    public float CHARGE_UP_TIME;
    public Vector2 fireBallSpawnOffset;
    public float fireBallLaunchMagnitude;

    public float speed;
    public float threshold;
    public int MAX_HP;
    /// <summary>
    /// Refilled to MAX_HP on every entry to Hidden, so each appearance starts at full health.
    /// </summary>
    int HP;

    public SpriteRenderer spriteRenderer;
    public GameObject fireBall;
    GameObject currentFireBall;

    float timeElapsedSinceLastAppearance;
    float timeElapsedSinceHit;
    float timeElapsedSinceIdle;
    float timeElapsedSinceChargingUp;

    private GojiState _state;

    enum GojiState
    {
        NONE,
        Hidden,
        Rising,
        Idle,
        Hit,
        Hiding,
        ChargingUp,
        DEAD
    }

    GojiState State
    {
        get
        {
            return _state;
        }
        set
        {
            // The setter does not check for an unchanged state, so assigning Hidden again still
            // snaps the position and resets the timer and HP.
            switch(value)
            {
                case GojiState.Hidden:
                    transform.position = HIDDEN_POSITION;
                    timeElapsedSinceLastAppearance = 0.0f;
                    HP = MAX_HP;
                    break;

                case GojiState.Rising:
                    break;
                
                case GojiState.Idle:
                    timeElapsedSinceIdle = 0.0f;
                    break;

                case GojiState.ChargingUp:
                    timeElapsedSinceChargingUp = 0.0f;
                    break;
            }

            _state = value;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        State = GojiState.Hidden;
    }

    void FixedUpdate()
    {
        switch(State)
        {
            case GojiState.Hidden:
                timeElapsedSinceLastAppearance += Time.fixedDeltaTime;
                if(timeElapsedSinceLastAppearance >= SPAWN_PERIOD)
                {
                    Rise();
                }
                break;

            // Rising and Hiding advance inside their coroutines instead of here.
            case GojiState.Rising:
                break;
            
            case GojiState.Idle:
                timeElapsedSinceIdle += Time.fixedDeltaTime;
                if(timeElapsedSinceIdle >= DELAY_TO_START_CHARGING_UP)
                {
                    ChargeUpHyperBeam();
                }
                break;

            case GojiState.ChargingUp:                
                timeElapsedSinceChargingUp += Time.fixedDeltaTime;
                if(timeElapsedSinceChargingUp >= CHARGE_UP_TIME)
                {
                    FireHyperBeam();
                }
                break;

            case GojiState.Hit:
                break;

            case GojiState.Hiding:
                break;

            default:
                break;
        }

        // Only while Idle or ChargingUp does the boss move toward the player's x at speed,
        // stopping once within threshold. Sign gives +1 when the player is to the right.
        if(State == GojiState.ChargingUp || State == GojiState.Idle)
        {
            float diff = Mathf.Abs(transform.position.x - PlayerController.instance.transform.position.x);
            if(diff > threshold)
            {
                transform.Translate(new Vector2(speed * Time.fixedDeltaTime * Mathf.Sign(-transform.position.x + PlayerController.instance.transform.position.x), 0.0f));
            }
        }

        // The left screen edge is the camera x minus half the view width, with 2 units of margin.
        // For camera x 0, size 5 and aspect 2, the edge is -12.
        var leftEndOfScreen = Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect - 2.0f;
        if(transform.position.x < leftEndOfScreen)
        {
            State = GojiState.Hidden;
        }
    }

    void ChargeUpHyperBeam()
    {
        State = GojiState.ChargingUp;
        // The fireball is parented to the boss, so it moves with the boss while charging.
        currentFireBall = Instantiate(fireBall, transform);

        var position = transform.position;
        position.x += fireBallSpawnOffset.x;
        position.y += fireBallSpawnOffset.y;
        
        currentFireBall.transform.position = position;
    }

    void FireHyperBeam()
    {
        State = GojiState.Idle;
        // Aims at where the player is at the moment of firing.
        currentFireBall.GetComponent<FireBallController>().FireAt(PlayerController.instance.transform.position, fireBallLaunchMagnitude);
    }

    // This is for the player to kill gameObject
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.gameObject.CompareTag("CannonBall"))
        {
            Debug.Log("GOJI CANNONBALL HIT");
            TintHit();
            HP -= 1;

            // Hide runs only on the hit that brings HP to exactly zero. Later hits during the sink
            // take HP below zero without calling Hide again.
            if(HP == 0)
            {
                Hide();
            }
        }
    }

    private void Hide()
    {
        // A last hit while rising stops the rise, and a fireball still charging is removed, as it
        // would never be fired.
        StopCoroutine("Rise_Coroutine");
        if(State == GojiState.ChargingUp)
            Destroy(currentFireBall);
        StartCoroutine(Hide_Coroutine());
    }

    private IEnumerator Hide_Coroutine()
    {
        State = GojiState.Hiding;

        Vector3 hiddenPosition = transform.position;
        hiddenPosition.y = HIDDEN_POSITION.y;

        // Stops 0.5 units short, because lerping by a fraction only approaches the target. The
        // Hidden setter then snaps the boss to HIDDEN_POSITION.
        while(transform.position.y > HIDDEN_POSITION.y + 0.5f)
        {
            // Each step covers RISE_SPEED * fixedDeltaTime of the remaining gap. At 0.1, the boss
            // closes a tenth of the gap per step and slows as it nears the target.
            transform.position = Vector3.Lerp(transform.position, hiddenPosition, RISE_SPEED * Time.fixedDeltaTime);
            yield return new WaitForFixedUpdate();
        }

        State = GojiState.Hidden;
    }

    private void Rise()
    {
        // Started by name so that Hide can stop it with StopCoroutine and the same string.
        StartCoroutine("Rise_Coroutine");
    }
        
    private IEnumerator Rise_Coroutine()
    {
        State = GojiState.Rising;
        AudioManager.Instance.PlayGojiAppear();

        while(transform.position.y < RISE_POSITION.y - 0.5f)
        {
            transform.position = Vector2.Lerp(transform.position, RISE_POSITION, RISE_SPEED * Time.fixedDeltaTime);
            yield return new WaitForFixedUpdate();
        }

        State = GojiState.Idle;
    }

    private void TintHit()
    {
        // Stopping first restarts the fade on a quick second hit, rather than running two fades on
        // one colour.
        StopCoroutine("TintHit_Coroutine");
        StartCoroutine("TintHit_Coroutine");
    }

    IEnumerator TintHit_Coroutine()
    {
        spriteRenderer.color = Color.red;
        float duration = 0.3f;
        
        float elapsedTime = 0.0f;
        while (elapsedTime <= duration)
        {
            elapsedTime += Time.deltaTime;
            // The interpolant goes from 0 to 1 over 0.3 seconds, so at 0.15 seconds the colour is
            // halfway from red to white.
            var interpolant = elapsedTime / duration;
            spriteRenderer.color = Color.Lerp(Color.red, Color.white, interpolant);
            yield return new WaitForFixedUpdate();
        }

        spriteRenderer.color = Color.white;
    }
}
