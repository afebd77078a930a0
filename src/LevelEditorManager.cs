using UnityEngine;

/// <summary>
/// Marks the level editor's object, which holds its PrefabsManager.
/// </summary>
public class LevelEditorManager : MonoBehaviour
{
}
