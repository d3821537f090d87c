/*
 * Scrolls a row of wave colliders and recycles them into an endless strip. Each fixed step moves
 * every wave left by waveSpeed times the frame time. With direction 1, a wave that is more than
 * its own width left of x 0 jumps to the right of the current last wave and becomes the last wave.
 * Direction -1 mirrors this at the front of the row.
 */
using UnityEngine;

public class WavesController : MonoBehaviour
{
    //Array qui contient les vagues qu'on instancie dans Unity
    public Collider2D [] waves;

    public float waveSpeed;
    //Vague au début du level
    public Collider2D firstWave;
    //Vague à la fin du level
    public Collider2D lastWave;
    //Direction des vagues
    public int direction;

    private Vector2 wavePosition;
    private Vector2 startPosition;
    private Vector2 endPosition;
    
    private void Start()
    {
        // Takes the row ends from the array order; an empty array throws here.
        firstWave   = waves[0];
        lastWave    = waves[waves.Length - 1];
    }

    private void FixedUpdate()
    {
        foreach(Collider2D wave in waves)
        {
            if (direction == 1)
            {
                if (wave.transform.position.x < -wave.bounds.size.x)
                {
                    // With the last wave at x 10 and 4 wide, the recycled wave lands at x 14 at
                    // the last wave's height.
                    endPosition.Set(lastWave.transform.position.x + lastWave.bounds.size.x, lastWave.transform.position.y);
                    wave.transform.position = endPosition;
                    lastWave = wave;
                }
            }
            else if (direction == -1)
            {
                if (wave.transform.position.x > wave.bounds.size.x)
                {
                    startPosition.Set(firstWave.transform.position.x - firstWave.bounds.size.x, firstWave.transform.position.y);
                    wave.transform.position = startPosition;
                    firstWave = wave;
                }
            }

            wavePosition.Set(wave.transform.position.x - waveSpeed *Time.deltaTime, wave.transform.position.y);
            wave.transform.position = wavePosition;
        }
        
    }
}
