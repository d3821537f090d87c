// Stands in for Unity's engine: camera, sprites, animators, sound and canvases. There is no screen
// or speaker here: the speaker prints a line for each sound.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An orthographic camera; the main one is tagged "MainCamera".</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth, pixelHeight;

        public static Camera main =>
            Engine.Active<Camera>().FirstOrDefault(camera => camera.CompareTag("MainCamera"));

        public float aspect => (float)pixelWidth / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var centre = transform.position;
            return new Vector3(centre.x + (position.x / pixelWidth * 2 - 1) * orthographicSize * aspect,
                centre.y + (position.y / pixelHeight * 2 - 1) * orthographicSize, centre.z + position.z);
        }
    }

    /// <summary>A sprite is only a size here; there is no image.</summary>
    public class SpriteRenderer : Component
    {
        public Vector2 size = new Vector2(1, 1);
        public Color color = Color.white;
        public bool flipX;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        public Bounds bounds => new Bounds(transform.position, size);
    }

    /// <summary>Holds the trigger last set; there are no animations to play.</summary>
    public class Animator : Behaviour
    {
        public string trigger;

        public void SetTrigger(string name) => trigger = name;

        public void ResetTrigger(string name)
        {
            if (trigger == name)
                trigger = null;
        }
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1;

        public void Play() => Console.WriteLine($"[sound] {gameObject.name} plays");
        public void PlayDelayed(float delay) => Console.WriteLine($"[sound] {gameObject.name} plays in {delay:0.##} s");
        public void Stop() => Console.WriteLine($"[sound] {gameObject.name} stops");
    }

    public class Canvas : Behaviour { }
}
