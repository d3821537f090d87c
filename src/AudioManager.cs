/*
 * Holds the scene's sound sources and gives one method per game event, so other scripts reach them
 * through the static Instance set in Awake. Each method only starts, delays or stops its
 * AudioSource components. Cannon sounds get a random pitch so that repeated shots vary.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public AudioSource ambience;
    public AudioSource gameStart;
    public AudioSource gameMusic;
    public AudioSource gameOver;

    public AudioSource cannonShot;
    public AudioSource[] cannonExplosions;
    public AudioSource sharkAppear;
    public AudioSource tentacleAppear;
    public AudioSource gojiAppear;
    public AudioSource cannonMissSplash;
    public AudioSource monsterSurface;

    public static AudioManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void PlayGameMusic()
    {
        ambience.Play();

        gameStart.Play();
        // Music starts 2 seconds after the start jingle begins.
        gameMusic.PlayDelayed(2.0f);
    }

    public void PlayAmbienceOnly()
    {
        ambience.Play();
    }

    public void PlayCannon()
    {
        cannonShot.pitch = Random.Range(0.75f, 1.25f);
        cannonShot.Play();

        // The int overload of Random.Range excludes its upper bound, so with three explosion
        // sources the index is 0, 1 or 2.
        var explosion = cannonExplosions[Random.Range(0, cannonExplosions.Length)];
        explosion.pitch = Random.Range(0.75f, 1.25f);
        explosion.Play();
    }

    public void PlayGameOver()
    {
        gameMusic.Stop();
        // Uses the second explosion source, so cannonExplosions needs at least two entries.
        cannonExplosions[1].Play();
        cannonMissSplash.Play();
        gameOver.PlayDelayed(0.1f);
    }

    public void PlaySharkAppear()
    {
        sharkAppear.Play();
        monsterSurface.Play();
    }

    public void PlayTentacleAppear()
    {
        tentacleAppear.Play();
    }

    public void PlayGojiAppear()
    {
        gojiAppear.Play();
    }

    public void PlaySplash()
    {
        cannonMissSplash.Play();
    }
}
