/*
 * Spawns a new shark at x = 16 every sharkSpawnInterval seconds, counted from Start. It keeps no
 * reference to the sharks it spawns.
 */
using UnityEngine;

public class EnemiesManager : MonoBehaviour
{
    public GameObject sharkPrefab;
    public float sharkSpawnInterval;
    private float lastSharkSpawnTime;

    // Start is called before the first frame update
    void Start()
    {
        lastSharkSpawnTime = Time.time;
    }

    void FixedUpdate()
    {
        if(Time.time - lastSharkSpawnTime > sharkSpawnInterval)
        {
            lastSharkSpawnTime = Time.time;
            Instantiate(sharkPrefab, Vector2.right * 16, Quaternion.identity);

        }
    }
}
