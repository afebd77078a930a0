using UnityEngine;
using System.Collections.Generic;

public class BrushManager : MonoBehaviour {

	static public List<Brush> BrushList;

	public BrushManager()
	{
	}

	void Start () {

		FeedBrushList ();
	}

	static public void FeedBrushList ()
	{
	}
			
	/// <summary>
	/// Loads a .brush file
	/// </summary>
	/// <returns>The brush.</returns>
	/// <param name="fileContent">Xml content of the file.</param>
	static public List<GameElementData> LoadBrush (string fileContent) {

		List<GameElementData> gameElements = new List<GameElementData> ();

		// analize xml
		LevelChunkData data = new LevelChunkData();

		// Parses through the chunk loader into a temporary chunk. Only its elements are returned,
		// and its other fields are discarded.
		using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(fileContent)))
		{
			LevelChunkLoader.ReadListOfObjects(ref data, reader);
		}
		
		// convert xml to Object
		foreach (GameElementData elementData in data.gameElements) {
			// The foreach casts each entry to GameElementData, so any other element type throws
			// here.
			gameElements.Add(elementData);
		}
		
		return gameElements;
	}


	// Update is called once per frame
	void Update () {

	}
}
