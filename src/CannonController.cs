/*
 * Aims the player's cannon at the mouse and fires pooled cannonballs along the barrel. Orient
 * turns the transform so its local up axis points at the cursor. Fire reads that rotation back and
 * pushes the ball along it, then plays the muzzle animations and sound. Fire also stamps
 * lastFireTime, which CanFire compares against firePeriod to limit the rate.
 */
using UnityEngine;

public class CannonController : MonoBehaviour
{
    public GameObject cannonBallPrefab;
    public Transform cannonHole;
    public Animator animator;
    public Animator cannonExplosion;

    Vector3 mousePosition;
    public float cannonForceMagnitude;
    public float orientationSpeed;
    public float fireRate;
    float firePeriod;
    float lastFireTime;

    /// <summary>
    /// With fireRate 4, firePeriod is 0.25, so another shot is allowed once more than a quarter
    /// second has passed since the last.
    /// </summary>
    public bool CanFire { get { return Time.time - lastFireTime > firePeriod; } }

    // Start is called before the first frame update
    void Start()
    {
        firePeriod = 1.0f / fireRate;
    }

    public void Fire()
    {
        var cannonBall = CannonBallPoolManager.Instance.GetCannonBall();
        cannonBall.transform.position = cannonHole.position;

        // The barrel lies along the local up axis, so 90 degrees is added to z: at z = 0 the angle
        // is 90 degrees and the force points straight up.
        var angle = (transform.localRotation.eulerAngles.z + 90.0f) * Mathf.Deg2Rad;
        var cannonForce = new Vector2(cannonForceMagnitude * Mathf.Cos(angle), cannonForceMagnitude * Mathf.Sin(angle));
        cannonBall.GetComponent<Rigidbody2D>().AddForce(cannonForce); 

        animator.ResetTrigger("Idle");
        animator.ResetTrigger("Fire");
        animator.SetTrigger("Fire");

        cannonExplosion.gameObject.transform.position = cannonHole.position;
        cannonExplosion.gameObject.transform.rotation = transform.rotation;

        cannonExplosion.ResetTrigger("Idle");
        cannonExplosion.ResetTrigger("Explode");
        cannonExplosion.SetTrigger("Explode");

        AudioManager.Instance.PlayCannon();

        lastFireTime = Time.time;
    }

    public void Orient()
    {
        // The z value is the depth from the camera to the cannon, so ScreenToWorldPoint returns a
        // point in the cannon's plane.
        mousePosition.Set(Input.mousePosition.x, Input.mousePosition.y, Camera.main.transform.position.z - transform.position.z);
        mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);
        mousePosition.z = transform.position.z;

		float angle = Mathf.Atan2(mousePosition.y - transform.position.y, mousePosition.x - transform.position.x ) * Mathf.Rad2Deg;
        // Atan2 measures from the +x axis. Subtracting 90 makes local up face the cursor, which
        // matches the +90 in Fire.
        angle -= 90.0f;
		transform.rotation = Quaternion.Euler( transform.rotation.x, transform.rotation.y, angle );
    }

    float NormalizeAngle(float angle)
    {
        if (angle > 180.0f)
        {
            angle -= 360.0f;
        }

        return angle;
    }
}
