/// <summary>
/// The level editor's state as the game reads it, and the metadata of the chunk being edited, which
/// XMLGenerator writes out.
/// </summary>
public static class LevelEditorGlobals
{
	public static bool IsInEditor;
	public static bool IsInEditMode;
	public static bool FreezeTime;

	public static string currentChunkGUID;
	public static string currentChunkName;
	public static System.DateTime currentChunkCreated;
	public static System.DateTime currentChunkLastEdited;
	public static string currentChunkOriginalAuthor;
	public static string currentChunkLastAuthor;
	public static int currentChunkDifficulty;
	public static bool currentChunkWow;
	public static bool currentChunkHasExtender;

	public static LevelChunkData levelData = new LevelChunkData();
}
