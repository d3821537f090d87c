using UnityEngine;

public class CannonBallPoolManager : MonoBehaviour
{
    public CannonBallController[] cannonBalls;
    public Vector2[] offscreenPositions;
    public static CannonBallPoolManager Instance;

    int poolIndex = 0;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Hands out balls round-robin, whether or not they are still in flight; with 5 balls the sixth
    /// shot reuses the first, reset first so it keeps none of its last flight's motion.
    /// </summary>
    public CannonBallController GetCannonBall()
    {
        CannonBallController cannonBall = cannonBalls[poolIndex];
        ResetCannonBall(cannonBall);
        cannonBall.spawnTime = Time.time;
        cannonBall.gameObject.SetActive(true);
        poolIndex = (poolIndex + 1) % cannonBalls.Length;

        return cannonBall;
    }

    public void ResetCannonBall(CannonBallController cannonBall)
    {
        // Velocity and spin are cleared so a reused ball does not keep the motion of its last
        // flight.
        cannonBall.body.velocity = Vector2.zero;
        cannonBall.body.angularVelocity = 0.0f;
        cannonBall.transform.rotation = Quaternion.identity;
        cannonBall.transform.position = cannonBall.poolOffscreenPosition;
        cannonBall.gameObject.SetActive(false);
    }
}
