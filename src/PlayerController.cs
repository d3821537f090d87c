/*
 * Reads input each frame to aim the cannon, fire it when allowed, and jump off the water. A jump
 * hands the body from Floater to physics by disabling floating and setting jumpGravityScale.
 * Touching a wave while airborne hands it back. Touching an enemy sets DEAD, whose setter runs
 * GameOver.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public static PlayerController instance;
    public Rigidbody2D body;
    public SpriteRenderer spriteRenderer;
    public CannonController cannon;
    public Animator animator;
    public Floater floater;

    public Vector2 jumpForce;
    public float jumpGravityScale;
    bool isAirborne;

    enum PlayerState
    {
        NONE,
        PLAYING,
        DEAD
    }

    private PlayerState _state;

    PlayerState State 
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;

            switch(_state)
            {
                case PlayerState.DEAD:
                    GameOver();
                break;
            }
        }
    }

    private void Awake()
    {
        instance = this;
    }
        
    // Update is called once per frame
    void Update()
    {
        cannon.Orient();

        // isAirborne blocks another jump until a wave trigger lands the player.
        if(!isAirborne && Input.GetButton("Jump"))
        {
            Jump();
        }

        if(Input.GetButton("Fire1") && cannon.CanFire && State != PlayerState.DEAD)
        {
            cannon.Fire();
        }
    }

    private void Jump()
    {
        float direction = Input.GetAxis("Horizontal") < 0.0f ? -1.0f : 1.0f;

        floater.enableFloating = false;

        // The x force is signed for the push, then set back to its absolute value so the field
        // stays positive. Pressing left with x = 3 pushes by -3.
        jumpForce.x = direction * jumpForce.x;
        body.AddForce(jumpForce);

        jumpForce.x = Mathf.Abs(jumpForce.x);

        body.gravityScale = jumpGravityScale;
        isAirborne = true;
    }

    // This is for kill gameObject
    private void OnTriggerEnter2D(Collider2D collider)
    {
        Debug.Log("PLAYER TRIGGER");
        if(collider.CompareTag("Wave") && isAirborne)
        {
            // Zeroing gravity and velocity stops the fall so that Floater can place the body on
            // the water again.
            body.gravityScale = 0.0f;
            body.velocity = Vector2.zero;
            isAirborne = false;

            floater.enableFloating = true;
        }

        if(collider.CompareTag("Enemy") && State != PlayerState.DEAD)
        {
            State = PlayerState.DEAD;
            spriteRenderer.sortingLayerName = "Water";
            spriteRenderer.sortingOrder = 1;
            animator.ResetTrigger("Idle");
            animator.ResetTrigger("Death");
            animator.SetTrigger("Death");
        }
    }

    public void GameOver()
    {
        Debug.Log("GAMEOVER");

        floater.controllable = false;
        AudioManager.Instance.PlayGameOver();
        GameManager.Instance.gameOverCanvas.gameObject.SetActive(true);
    }
}
