using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The world's scene objects: the background (clouds, water, props) and the score keeper, which
    /// measures distance from where the player stands when it starts. The level chunks and their
    /// pools are made on demand when the game manager starts the level.
    /// </summary>
    static partial void World()
    {
        // The background first: its Start makes the game manager, whose Awake clears the event
        // observers, before the score keeper's Start subscribes.
        new GameObject("BackgroundManager") { tag = Tags.BackgroundManager }.AddComponent<BackgroundManager>();
        new GameObject("ScoreManager") { tag = Tags.ScoreManager }.AddComponent<ScoreManager>();
    }
}
