/*
 * Keeps an object on the water by casting a ray down onto waterLayer each frame and snapping the
 * object floatOffset above the hit point. Horizontal movement works by shifting the ray's x before
 * the cast, from input when controllable or at a constant speed when autoMove is set.
 * AdjustRotation reuses that raycastOrigin, so it tilts the object to the slope of the column
 * Float just sampled.
 */
using UnityEngine;

public class Floater : MonoBehaviour
{
    public Rigidbody2D body;
    public LayerMask waterLayer;
    public bool enableFloating;

    [Header("Float Height")]
    public float floatOffset;
    float rayDistance = 25.0f;
    /// <summary>
    /// The ray starts at y = 5 and reaches 25 units down, so it finds water between y = 5 and y =
    /// -20.
    /// </summary>
    Vector2 raycastOrigin = new Vector2(0.0f, 5.0f);

    [Header("Rotation")]
    public bool alignToWaves;
    public float originalAngle;

    [Header("Control")]
    public bool controllable;
    public float sailSpeed;
    public Vector2 jumpForce;
    public float jumpGravityScale;

    [Header("Auto Move")]
    public bool autoMove;
    public float autoMoveSpeed;

    // Start is called before the first frame update
    void Start()
    {
        raycastOrigin.x = transform.position.x;
    }

    // Update is called once per frame
    void Update()
    {
        if(enableFloating)
        {
            Float();
        }
        
        if(alignToWaves)
        {
            AdjustRotation(originalAngle);
        }
    }

    public void Float()
    {
        raycastOrigin.x = transform.position.x;

        if(controllable)
        {
            raycastOrigin.x += Input.GetAxis("Horizontal") * sailSpeed * Time.deltaTime;
        }

        if(autoMove)
        {
            raycastOrigin.x += autoMoveSpeed * Time.deltaTime;
        }

        Debug.DrawRay(raycastOrigin, Vector2.down * rayDistance, Color.green);
        var raycast = Physics2D.Raycast(raycastOrigin, Vector2.down, rayDistance, waterLayer);

        Vector2 position = raycast.point;
        position.y += floatOffset;
        // The object moves only through this assignment, so its new x is the shifted ray origin
        // and its y follows the wave height.
        transform.position = position;
    }

    private void AdjustRotation(float originalAngle = 0.0f)
    {
        Vector2 leftOffset = raycastOrigin;
        leftOffset.x -= 0.1f;
        Vector2 rightOffset = raycastOrigin;
        rightOffset.x += 0.1f;

        var raycastLeft = Physics2D.Raycast(leftOffset, Vector2.down, rayDistance, waterLayer);
        var raycastRight = Physics2D.Raycast(rightOffset, Vector2.down, rayDistance, waterLayer);     
        // Samples 0.1 units to either side to get the slope. If the right point is 0.02 higher,
        // Atan2(0.02, 0.2) is about 5.7 degrees, which is added to originalAngle.
        Vector2 difference = raycastRight.point - raycastLeft.point;
        var angle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;

        transform.localRotation = Quaternion.Euler(transform.localRotation.x, transform.localRotation.y, originalAngle + angle);
    }
}
