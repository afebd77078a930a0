/*
 * Parses a level chunk XML document into LevelChunkData and turns its element list into scene
 * objects. Both LoadLevelChunk overloads read one forward-only XmlReader in a fixed order:
 * metadata, then margins, then objects. Each step uses ReadToFollowing, so the elements must
 * appear in that order in the file, because a skipped element is not found again. Elements are
 * later created either by loading prefabs from Resources or by asking the pool for objects by
 * prefab name.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Globalization;
using System.IO;

public class LevelChunkLoader {

	public static LevelChunkData LoadLevelChunk(string fileContent) {
		LevelChunkData levelChunkData = new LevelChunkData();

		using (XmlReader theReader = XmlReader.Create(new StringReader(fileContent))) {
			ReadMetadata(ref levelChunkData, theReader);
			ReadMargins(ref levelChunkData, theReader);
			ReadListOfObjects(ref levelChunkData, theReader);
		}

		return levelChunkData;
	}

	public static LevelChunkData LoadLevelChunk(TextAsset file) {
		LevelChunkData levelChunkData = new LevelChunkData();

		using (XmlReader theReader = XmlReader.Create(new StringReader(file.text))) {
			ReadMetadata(ref levelChunkData, theReader);
			ReadMargins(ref levelChunkData, theReader);
			ReadListOfObjects(ref levelChunkData, theReader);
		}

		return levelChunkData;
	}

	static void ReadMargins(ref LevelChunkData levelChunkData, XmlReader reader) {
		// Attributes are read by position, not by name. The first attribute of Margins is the left
		// margin and the second is the right, each stored as an x offset; for example, 3.5 becomes
		// (3.5, 0, 0).
		reader.ReadToFollowing("Margins");

		// Left
		reader.MoveToNextAttribute();
		levelChunkData.leftMargin = Vector3.right * float.Parse(reader.Value, CultureInfo.InvariantCulture);
		// Right
		reader.MoveToNextAttribute();
		levelChunkData.rightMargin = Vector3.right * float.Parse(reader.Value, CultureInfo.InvariantCulture);
	}

	public static void ReadListOfObjects(ref LevelChunkData levelChunkData, XmlReader reader) {
		reader.ReadToFollowing("Objects");

		levelChunkData.gameElements = new ArrayList();

		// Reads to the end of the document. Every GameObject element after Objects becomes one
		// GameElementData, and all other nodes are skipped.
		while(reader.Read()) {
			if(reader.NodeType == XmlNodeType.Element && reader.Name == "GameObject") {
				GameElementData element;
				element = new GameElementData();
				// GetAttribute does not move the reader. The following MoveToNextAttribute then
				// lands on the element's first attribute, whatever its name, and that value is
				// taken as the prefab path.
				element.layer = System.Convert.ToInt32(reader.GetAttribute("Layer"));
				reader.MoveToNextAttribute();
				element.prefabPath = reader.Value;

				// Position
				reader.ReadToFollowing("Position");
				reader.MoveToNextAttribute();
				Vector3 position = Vector3.zero;
				position.x  = float.Parse (reader.Value, CultureInfo.InvariantCulture);
				reader.MoveToNextAttribute();
				position.y  = float.Parse (reader.Value, CultureInfo.InvariantCulture);
				reader.MoveToNextAttribute();
				position.z  = float.Parse (reader.Value, CultureInfo.InvariantCulture);
				element.position = position;

				// Rotation
				reader.ReadToFollowing("Rotation");
				reader.MoveToNextAttribute();
				Vector3 eulerAngles = Vector3.zero;
				eulerAngles.x  = float.Parse (reader.Value, CultureInfo.InvariantCulture);
				reader.MoveToNextAttribute();
				eulerAngles.y  = float.Parse (reader.Value, CultureInfo.InvariantCulture);
				reader.MoveToNextAttribute();
				eulerAngles.z  = float.Parse (reader.Value, CultureInfo.InvariantCulture);
				element.eulerAngles = eulerAngles;

				// Scale
				reader.ReadToFollowing("Scale");
				reader.MoveToNextAttribute();
				Vector3 scale = Vector3.zero;
				scale.x  = float.Parse (reader.Value, CultureInfo.InvariantCulture);
				reader.MoveToNextAttribute();
				scale.y  = float.Parse (reader.Value, CultureInfo.InvariantCulture);
				reader.MoveToNextAttribute();
				scale.z  = float.Parse (reader.Value, CultureInfo.InvariantCulture);
				element.scale = scale;

				levelChunkData.gameElements.Add (element);
			}
		}
	}

	static void ReadMetadata(ref LevelChunkData levelChunkData, XmlReader reader) {
		// GUID
		reader.ReadToFollowing("GUID");
		levelChunkData.guid = reader.ReadElementContentAsString();

		// Name
		reader.ReadToFollowing("Name");
		levelChunkData.name = reader.ReadElementContentAsString();

		// Creation date
		reader.ReadToFollowing("DateOfCreation");
		// Dates are three positional attributes: year, month and day. System.DateTime throws for
		// an impossible date such as month 2, day 30.
		reader.MoveToNextAttribute();
		int year = int.Parse(reader.Value);
		reader.MoveToNextAttribute();
		int month = int.Parse(reader.Value);
		reader.MoveToNextAttribute();
		int day = int.Parse(reader.Value);
		System.DateTime date = new System.DateTime(year, month, day);
		levelChunkData.creationDate = date;

		// Last edition Date
		reader.ReadToFollowing("DateOfLastEdit");
		reader.MoveToNextAttribute();
		year = int.Parse(reader.Value);
		reader.MoveToNextAttribute();
		month = int.Parse(reader.Value);
		reader.MoveToNextAttribute();
		day = int.Parse(reader.Value);
		date = new System.DateTime(year, month, day);
		levelChunkData.lastEditDate = date;

		// Original Author
		reader.ReadToFollowing("OriginalAuthor");
		levelChunkData.originalAuthor = reader.ReadElementContentAsString();

		// Last Author
		reader.ReadToFollowing("LastAuthor");
		levelChunkData.lastAuthor = reader.ReadElementContentAsString();

		// Difficulty level
		reader.ReadToFollowing("DifficultyLevel");
		levelChunkData.difficultyLevel = reader.ReadElementContentAsInt();

		// Has Wow Moment
		reader.ReadToFollowing("HasWowMoment");
		levelChunkData.hasWowMoment = reader.ReadElementContentAsBoolean();

		// Has Time extender
		reader.ReadToFollowing("HasTimeExtender");
		// The HasTimeExtender value is stored in hasCheckpoint.
		levelChunkData.hasCheckpoint = reader.ReadElementContentAsBoolean();
	}

	public static void InstantiateElements (ArrayList gameElementsData, Transform container) {
		for (int i = 0; i < gameElementsData.Count; i++) {
			InstantiateElement ((GameElementData)gameElementsData[i], container);
		}
	}

	public static GameObject InstantiateElement (GameElementData gameElementData, Transform container) {
		// Loads the prefab from its Resources path on every call, then parents it and sets the
		// stored local position. Rotation and scale from the file are not applied here.
		GameObject gameElement = SelveFenUtils.InstantiatePrefab (Resources.Load (gameElementData.prefabPath) as GameObject, Vector3.zero, null);
		gameElement.transform.parent = container;
		gameElement.transform.localPosition = gameElementData.position;
		return gameElement;
	}

	public static void GetElementsFromPool (ArrayList gameElementsData, Transform container) {
		for (int i = 0; i < gameElementsData.Count; i++) {
			GetElementFromPool ((GameElementData)gameElementsData[i], container);
		}
	}

	public static GameObject GetElementFromPool (GameElementData gameElementData, Transform container) {
		// The pool is keyed by the last path segment; for example, A/B/Name requests Name.
		string[] pathParts = gameElementData.prefabPath.Split('/');
		return GameElementsPoolManager.Instance.GetObjectOfPrefabType (pathParts[pathParts.Length - 1], container, gameElementData.position);
	}
}

/// <summary>
/// A plain holder filled by LevelChunkLoader. Its gameElements list holds GameElementData entries,
/// which are cast back when elements are created.
/// </summary>
public class LevelChunkData {
	public string guid;
	public string name;
	public string originalAuthor;
	public string lastAuthor;
	public System.DateTime creationDate;
	public System.DateTime lastEditDate;
	public int difficultyLevel;
	public bool hasWowMoment;
	public bool hasCheckpoint;
	public float distanceToReachCheckpoint;
	public float estimatedDistanceToCross;
	public float estimatedAdditionalTime;
	public int totalFrozenPowerUp;
	public int totalMagnetPowerUp;
	public int totalDoubleCoinPowerUp;
	public int totalPowerUps;
	public Vector3 leftMargin;
	public Vector3 rightMargin;
	public ArrayList gameElements;
}
