using UnityEngine;

public class CenterOfMass : MonoBehaviour
{
    public Transform centerOfMass;
    public Rigidbody2D body;

    // Start is called before the first frame update
    void Start()
    {
        // Only applied when both references are set, leaving the physics default otherwise.
        if(centerOfMass != null && body != null)
        {
            body.centerOfMass = centerOfMass.localPosition;
        }
    }
}
