// Does Unity's part: loads the start screen, takes one command a line and runs the frames.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// The scenes must be registered first, because LoadScene(0) only records an index into that list.
Scenes.Register();
SceneManager.LoadScene(0);
// One frame builds the start screen and runs its scripts' Awake and Start, so the first command
// already finds it.
Engine.Frame();
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // A missing word gives the fallback, so "mouse 640" sets (640, 0). The invariant culture reads
    // "0.5" with a dot whatever the locale, and a word that is not a number makes float.Parse
    // throw.
    float Number(int index, float otherwise) =>
        words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : otherwise;
    switch (words.FirstOrDefault())
    {
        case "wait":
            Scenes.Run(Number(1, 0));
            PrintScreen();
            break;
        case "mouse":
            Input.mousePosition = new Vector3(Number(1, 0), Number(2, 0), 0);
            break;
        case "hold":
            // Needs a name after the word; the value defaults to 1, which GetButton reads as held.
            Input.Set(words[1], Number(2, 1));
            break;
        case "release":
            Input.Set(words[1], 0);
            break;
        case "click":
            Scenes.Click();
            break;
        case null:
            break;
        default:
            Console.WriteLine("commands: wait SECONDS, mouse X Y, hold NAME [VALUE], release NAME, click");
            break;
    }
}

static void PrintScreen()
{
    Console.WriteLine($"=== {Time.time:F2} s, {SceneManager.GetActiveScene().name}");
    // Only active canvases, sprites and colliders are listed; a canvas is named without a
    // position.
    foreach (var shown in Engine.objects.Where(o => o.activeInHierarchy))
        if (shown.GetComponent<Canvas>() != null)
            Console.WriteLine($"  canvas {shown.name}");
        else if (shown.GetComponent<SpriteRenderer>() != null || shown.GetComponent<Collider2D>() != null)
            Console.WriteLine($"  {shown.name} at {(Vector2)shown.transform.position}, turned {shown.transform.rotation.eulerAngles.z:F0}");
}
