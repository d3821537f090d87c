/*
 * Launches a fireball toward a target with a fixed force and removes it when it touches a wave,
 * leaving a splash and playing the splash sound.
 */
using UnityEngine;

public class FireBallController : MonoBehaviour
{
    public GameObject splash;

    public void FireAt(Vector3 target, float magnitude)
    {
        // Normalizing makes the force depend only on magnitude, not on how far away the target is.
        Vector3 direction = (target - transform.position);
        direction.Normalize();
        direction *= magnitude;

        GetComponent<Rigidbody2D>().AddForce(direction);
        GetComponent<Animator>().SetTrigger("Fire");
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.gameObject.CompareTag("Wave"))
        {
            var splashInstance = Instantiate(splash);
            splashInstance.transform.position = transform.position;

            gameObject.SetActive(false);
            AudioManager.Instance.PlaySplash();
        }
    }
}
