/*
 * Runs one pooled cannonball. It resets when resetAfter seconds pass or when it touches an enemy
 * or a wave, spawning an explosion or a splash first. Every reset goes back to
 * CannonBallPoolManager.Instance, which parks the ball offscreen and deactivates it.
 */
using UnityEngine;

public class CannonBallController : MonoBehaviour
{
    public Collider2D collider;
    public Rigidbody2D body;
    public Vector2 poolOffscreenPosition;
    public float resetAfter;
    public float spawnTime;

    public GameObject explosionPrefab;
    public GameObject splashPrefab;

    // Start is called before the first frame update
    void Start()
    {
        spawnTime = Time.time;
    }

    void FixedUpdate()
    {
        // The pool rewrites spawnTime each time it hands the ball out, so the timeout counts from
        // the latest shot, not from Start.
        if(Time.time - spawnTime > resetAfter)
        {
            ResetCannonBall();
        }
    }

    // This is for cannonballs colliding with enemies
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.gameObject.CompareTag("Enemy"))
        {
            Debug.Log("HIT ENEMY!");
            ResetCannonBall();
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.gameObject.CompareTag("Enemy"))
        {
            var explosion = Instantiate(explosionPrefab);
            explosion.transform.position = transform.position;
            ResetCannonBall();
        }
        else if(collider.gameObject.CompareTag("Wave"))
        {
            var splash = Instantiate(splashPrefab);
            // The splash is placed 0.67 units above the ball's position when it touches the wave.
            splash.transform.position = new Vector2(transform.position.x, transform.position.y + 0.67f);
            ResetCannonBall();
        }
    }

    private void ResetCannonBall()
    {
        CannonBallPoolManager.Instance.ResetCannonBall(this);
    }
}
