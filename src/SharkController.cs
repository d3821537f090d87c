/*
 * Sets a shark's Floater for each state and varies its float depth with distance. While swimming,
 * the shark sinks deeper as it nears the player. Within attackTriggerDistance it records the
 * player's x and attacks once, rising toward attackFloatOffset near that spot. Beyond that range
 * it swims again. A cannonball kills it only while it is attacking. The shark is destroyed past x
 * = -16, or 3 seconds after dying.
 */
using UnityEngine;

public class SharkController : MonoBehaviour
{
    public Rigidbody2D body;
    public SpriteRenderer spriteRenderer;
    public Animator animator;
    public Floater floater;

    [Header("Swimming")]
    public float swimSpeed;
    public float swimFloatOffset;

    [Header("Attacking")]
    public float attackSpeed;
    public float attackTriggerDistance;
    public float attackFloatOffset;
    float attackPosition;
    bool hasAttacked;

    private SharkState _state;
    enum SharkState
    {
        NONE,
        SWIMMING,
        ATTACKING,
        DEAD
    }

    SharkState State 
    {
        get
        {
            return _state;
        }
        set
        {
            // Returning on an unchanged state stops the shark sound from replaying and the Floater
            // from being reset on repeated assignments.
            if(_state == value)
            {
                return;
            }

            animator.ResetTrigger("Idle");
            animator.ResetTrigger("Death");

            _state = value;

            switch(_state)
            {
                case SharkState.SWIMMING:
                    floater.originalAngle = 90.0f;
                    floater.enableFloating = true;
                    floater.autoMoveSpeed = swimSpeed;
                    break;

                case SharkState.ATTACKING:
                    floater.originalAngle = 0.0f;
                    floater.enableFloating = true;
                    floater.autoMoveSpeed = attackSpeed;
                    AudioManager.Instance.PlaySharkAppear();
                    break;

                case SharkState.DEAD:
                    floater.originalAngle = 0.0f;
                    floater.enableFloating = false;
                    floater.autoMoveSpeed = 0.0f;
                    floater.autoMove = false;
                    floater.alignToWaves = false;
                    body.gravityScale = 1.0f;
                    animator.SetTrigger("Death");
                    DestroyDelayed();
                    break;
            }

        }
    }

    private void Start()
    {
        State = SharkState.SWIMMING;
    }

    // Update is called once per frame
    void Update()
    {   
        var currentDistanceToPlayer = Mathf.Abs(transform.position.x - GameManager.Instance.player.transform.position.x);
        var distanceFromAttackPosition = Mathf.Abs(transform.position.x - attackPosition);

        switch (State)
        {
            case SharkState.SWIMMING:
                // hasAttacked is never cleared, so each shark attacks once. Afterwards, depth
                // follows the distance from the recorded attack spot instead of from the player.
                Dive(hasAttacked ? distanceFromAttackPosition : currentDistanceToPlayer);

                if (currentDistanceToPlayer < attackTriggerDistance && !hasAttacked)
                {
                    attackPosition = GameManager.Instance.player.transform.position.x;
                    hasAttacked = true;
                    State = SharkState.ATTACKING;
                }
                break;

            case SharkState.ATTACKING:                    
                Attack(distanceFromAttackPosition);

                if(distanceFromAttackPosition > attackTriggerDistance)
                {
                    State = SharkState.SWIMMING;
                }
                break;
        }

        // Past x = -16, the mirror of the spawn x in EnemiesManager, the shark removes itself.
        if(transform.position.x < -16.0f)
        {
            Destroy(gameObject);
        }
    }

    // This is for kill gameObject
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.gameObject.CompareTag("CannonBall"))
        {
            Debug.Log("SHARK CANNONBALL TRIGGER");
            // Hits while swimming are ignored, so only an attacking shark can die.
            if(State == SharkState.ATTACKING)
            {
                State = SharkState.DEAD;
            }   
        }
    }

    void Dive(float currentDistance)
    {
        float threshold = 5.0f;
        float thresholdEnd = 3.0f;
        float thresholdRange = Mathf.Abs(threshold - thresholdEnd);

        // Maps distances from 5 down to 3 onto 0 to 1. At 4 units the value is 0.5, so floatOffset
        // lies halfway between swimFloatOffset and minus half the sprite's width.
        float normalizedDistance = Mathf.Clamp(threshold - currentDistance, 0.0f, thresholdRange) / thresholdRange;
        floater.floatOffset = Mathf.Lerp(swimFloatOffset, -spriteRenderer.bounds.extents.x, normalizedDistance);
    }

    void Attack(float currentDistance)
    {
        float threshold = 3.0f;
        float thresholdEnd = 1.0f;
        float thresholdRange = Mathf.Abs(threshold - thresholdEnd);

        float normalizedDistance = Mathf.Clamp(threshold - currentDistance, 0.0f, thresholdRange) / thresholdRange;
        // Uses the same mapping over 3 to 1 units. Beyond 3, the shark sits half its height below
        // the hit point. Within 1 unit of the attack spot, it reaches attackFloatOffset.
        floater.floatOffset = Mathf.Lerp(-spriteRenderer.bounds.extents.y, attackFloatOffset, normalizedDistance);
    }

    /// <summary>
    /// The 3 second delay leaves time for the death animation and the fall under gravity before
    /// removal.
    /// </summary>
    void DestroyDelayed() => Destroy(gameObject, 3.0f);
}
