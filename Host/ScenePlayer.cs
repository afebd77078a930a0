using UnityEngine;

public static partial class Scenes
{
    /// <summary>The player, floating on the water at x 0, left of where the level chunks begin.</summary>
    static partial void Player()
    {
        SelveFenUtils.InstantiatePrefab(Resources.Load<GameObject>("Prefabs/Gameplay/Player/Player"), Vector3.zero);
    }
}
