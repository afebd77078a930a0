/*
 * Serialises a level chunk or a brush to XML, with a PNG screenshot for the scene-based writers.
 * GenerateLevelXML() reads the chunk's metadata from LevelEditorGlobals and its objects from the
 * current scene. The LevelChunkData extension writes the same layout from stored data to a chosen
 * folder. GenerateBrushXML writes only the object list, under a new random name. Both scene-based
 * writers walk every object tagged as a layer and emit each direct child with its prefab name,
 * layer number and transform.
 */
using System.Xml;
using System.IO;
using UnityEngine;

/// <summary>
/// Writes level chunks and brushes as XML files under LevelEditorData, in a layout of
/// Level/Meta/MetaJalremex/Margins followed by one GameObject element per object.
/// </summary>
public static class XMLGenerator
{
	/// <summary>
	/// Returns the chunk name, after queuing the screenshot and saving the XML.
	/// </summary>
	public static  string GenerateLevelXML()
	{
		XmlDocument xmlDoc = new XmlDocument();
		//Root element, no attribs
		XmlElement levelElem = xmlDoc.CreateElement("Level");
		xmlDoc.AppendChild(levelElem);

		// Meta Data Element
		XmlElement metaDataElem = xmlDoc.CreateElement("Meta");
		levelElem.AppendChild(metaDataElem);

		XmlElement id = xmlDoc.CreateElement("GUID");
		id.InnerText = LevelEditorGlobals.currentChunkGUID;

		XmlElement chunkName = xmlDoc.CreateElement("Name");
		chunkName.InnerText = LevelEditorGlobals.currentChunkName;

		XmlElement dateCreated = xmlDoc.CreateElement("DateOfCreation");
		// Dates keep only year, month and day as separate unpadded attributes, so March is written
		// as "3" and the time of day is dropped.
		dateCreated.SetAttribute("Year",LevelEditorGlobals.currentChunkCreated.Year.ToString());
		dateCreated.SetAttribute("Month",LevelEditorGlobals.currentChunkCreated.Month.ToString());
		dateCreated.SetAttribute("Day",LevelEditorGlobals.currentChunkCreated.Day.ToString());

		XmlElement lastEdited = xmlDoc.CreateElement("DateOfLastEdit");
		lastEdited.SetAttribute("Year",LevelEditorGlobals.currentChunkLastEdited.Year.ToString());
		lastEdited.SetAttribute("Month",LevelEditorGlobals.currentChunkLastEdited.Month.ToString());
		lastEdited.SetAttribute("Day",LevelEditorGlobals.currentChunkLastEdited.Day.ToString());

		XmlElement origAuthor = xmlDoc.CreateElement("OriginalAuthor");
		origAuthor.InnerText = LevelEditorGlobals.currentChunkOriginalAuthor;

		XmlElement lastAuthor = xmlDoc.CreateElement("LastAuthor");
		lastAuthor.InnerText = LevelEditorGlobals.currentChunkLastAuthor;

		//apply meta data to meta element
		metaDataElem.AppendChild(id);
		metaDataElem.AppendChild(chunkName);
		metaDataElem.AppendChild(dateCreated);
		metaDataElem.AppendChild(lastEdited);
		metaDataElem.AppendChild(origAuthor);
		metaDataElem.AppendChild(lastAuthor);

		// Meta Data for woodymeter
		XmlElement metaDataElemJalremex = xmlDoc.CreateElement("MetaJalremex");
		levelElem.AppendChild(metaDataElemJalremex);

		XmlElement diffLevel = xmlDoc.CreateElement("DifficultyLevel");
		diffLevel.InnerText = LevelEditorGlobals.currentChunkDifficulty.ToString();

		XmlElement wowMom = xmlDoc.CreateElement("HasWowMoment");
		// Booleans are lowercased, so True is written as "true".
		wowMom.InnerText = LevelEditorGlobals.currentChunkWow.ToString().ToLowerInvariant();

		XmlElement goalSet = xmlDoc.CreateElement("HasTimeExtender");
		goalSet.InnerText = LevelEditorGlobals.currentChunkHasExtender.ToString().ToLowerInvariant();

		metaDataElemJalremex.AppendChild(diffLevel);
		metaDataElemJalremex.AppendChild(wowMom);
		metaDataElemJalremex.AppendChild(goalSet);

		// Margins
		XmlElement margins = xmlDoc.CreateElement("Margins");
		// Only the x of each margin vector is stored; y and z are discarded.
		margins.SetAttribute("left",LevelEditorGlobals.levelData.leftMargin.x.ToString());
		margins.SetAttribute("right",LevelEditorGlobals.levelData.rightMargin.x.ToString());
		levelElem.AppendChild(margins);

		// Content element, no attribs
		XmlElement contentElem = xmlDoc.CreateElement("Objects");
		levelElem.AppendChild(contentElem);

		// Objects are found only if they are direct children of a GameObject tagged Tags.Layer.
		// Deeper descendants are not visited.
		GameObject[] layers = GameObject.FindGameObjectsWithTag(Tags.Layer);

		// Layers are numbered 1, 2, 3 in the order of the array, and empty layers still use up a
		// number. With three layers and an empty middle one, objects are written with Layer 1 and
		// Layer 3.
		int layerCounter = 1;
		// For each layer found...
		foreach (GameObject layer in layers)
		{
			// Does this layer have any objects?
			for (int childCount = 0; childCount < layer.transform.childCount; childCount ++)
			{
				GameObject actual  = layer.transform.GetChild(childCount).gameObject;
				XmlElement levelObjectElem = xmlDoc.CreateElement("GameObject");
				levelElem.AppendChild(levelObjectElem);
				
				// This renames the live scene object too. The written prefabPath is simply that
				// name, so "Rock(Clone)" becomes "Rock".
				actual.name = actual.name.Replace("(Clone)",string.Empty);
				// Actual prefab path
				levelObjectElem.SetAttribute("prefabPath", actual.name);

				// Layer the object is on
				levelObjectElem.SetAttribute("Layer",layerCounter.ToString());

				XmlElement transElem = xmlDoc.CreateElement("Transform");
				levelObjectElem.AppendChild(transElem);

				XmlElement posElem = xmlDoc.CreateElement("Position");
				XmlElement rotElem = xmlDoc.CreateElement("Rotation");
				XmlElement scaleElem = xmlDoc.CreateElement("Scale");

				transElem.AppendChild(posElem);
				transElem.AppendChild(rotElem);
				transElem.AppendChild(scaleElem);
				
				// Position and rotation are world values, from position and eulerAngles.
				posElem.SetAttribute("X",actual.transform.position.x.ToString());
				posElem.SetAttribute("Y",actual.transform.position.y.ToString());
				posElem.SetAttribute("Z",actual.transform.position.z.ToString());
				
				rotElem.SetAttribute("X",actual.transform.eulerAngles.x.ToString());
				rotElem.SetAttribute("Y",actual.transform.eulerAngles.y.ToString());
				rotElem.SetAttribute("Z",actual.transform.eulerAngles.z.ToString());
				
				// lossyScale is the world scale, so it includes any scaling of the parent layer.
				scaleElem.SetAttribute("X",actual.transform.lossyScale.x.ToString());
				scaleElem.SetAttribute("Y",actual.transform.lossyScale.y.ToString());
				scaleElem.SetAttribute("Z",actual.transform.lossyScale.z.ToString());
				
			}
			layerCounter++;
		}

		//Create filename and generate screenshot
		string fName = "level_chunk_"+LevelEditorGlobals.currentChunkName+"_{"+LevelEditorGlobals.currentChunkGUID +"}";

		// The PNG and the XML share one base name, such as level_chunk_Bridge_{abc}. Both land in
		// LevelEditorData/LevelChunks under the current directory.
		Application.CaptureScreenshot(Directory.GetCurrentDirectory()
			+Path.DirectorySeparatorChar
			+"LevelEditorData/LevelChunks"
			+Path.DirectorySeparatorChar+fName+".png");

		// And save the file to our new XML
		xmlDoc.Save("LevelEditorData/LevelChunks"+Path.DirectorySeparatorChar+fName+".xml");
		return LevelEditorGlobals.currentChunkName;
	}

	/// <summary>
	/// Unlike the scene version, this writes each element's stored prefabPath, layer, position,
	/// eulerAngles and scale as given. It takes no screenshot and returns nothing.
	/// </summary>
	public static  void GenerateLevelXML(this LevelChunkData data , string pathToSave = "")
	{
		XmlDocument xmlDoc = new XmlDocument();
		//Root element, no attribs
		XmlElement levelElem = xmlDoc.CreateElement("Level");
		xmlDoc.AppendChild(levelElem);
		
		// Meta Data Element
		XmlElement metaDataElem = xmlDoc.CreateElement("Meta");
		levelElem.AppendChild(metaDataElem);
		
		XmlElement id = xmlDoc.CreateElement("GUID");
		id.InnerText = data.guid;
		
		XmlElement chunkName = xmlDoc.CreateElement("Name");
		chunkName.InnerText = data.name;
		
		XmlElement dateCreated = xmlDoc.CreateElement("DateOfCreation");
		dateCreated.SetAttribute("Year",data.creationDate.Year.ToString());
		dateCreated.SetAttribute("Month",data.creationDate.Month.ToString());
		dateCreated.SetAttribute("Day",data.creationDate.Day.ToString());
		
		XmlElement lastEdited = xmlDoc.CreateElement("DateOfLastEdit");
		lastEdited.SetAttribute("Year",data.lastEditDate.Year.ToString());
		lastEdited.SetAttribute("Month",data.lastEditDate.Month.ToString());
		lastEdited.SetAttribute("Day",data.lastEditDate.Day.ToString());
		
		XmlElement origAuthor = xmlDoc.CreateElement("OriginalAuthor");
		origAuthor.InnerText = data.originalAuthor;
		
		XmlElement lastAuthor = xmlDoc.CreateElement("LastAuthor");
		lastAuthor.InnerText = data.lastAuthor;
		
		//apply meta data to meta element
		metaDataElem.AppendChild(id);
		metaDataElem.AppendChild(chunkName);
		metaDataElem.AppendChild(dateCreated);
		metaDataElem.AppendChild(lastEdited);
		metaDataElem.AppendChild(origAuthor);
		metaDataElem.AppendChild(lastAuthor);
		
		// Meta Data for woodymeter
		XmlElement metaDataElemJalremex = xmlDoc.CreateElement("MetaJalremex");
		levelElem.AppendChild(metaDataElemJalremex);
		
		XmlElement diffLevel = xmlDoc.CreateElement("DifficultyLevel");
		diffLevel.InnerText = data.difficultyLevel.ToString();
		
		XmlElement wowMom = xmlDoc.CreateElement("HasWowMoment");
		wowMom.InnerText = data.hasWowMoment.ToString().ToLowerInvariant();
		
		XmlElement goalSet = xmlDoc.CreateElement("HasTimeExtender");
		goalSet.InnerText = data.hasCheckpoint.ToString().ToLowerInvariant();
		
		XmlElement dtrc = xmlDoc.CreateElement("DistanceToReachCheckpoint");
		dtrc.InnerText = data.distanceToReachCheckpoint.ToString();
		
		metaDataElemJalremex.AppendChild(diffLevel);
		metaDataElemJalremex.AppendChild(wowMom);
		metaDataElemJalremex.AppendChild(goalSet);
		
		// Margins
		XmlElement margins = xmlDoc.CreateElement("Margins");
		margins.SetAttribute("left",data.leftMargin.x.ToString());
		margins.SetAttribute("right",data.rightMargin.x.ToString());
		levelElem.AppendChild(margins);
		
		// Content element, no attribs
		XmlElement contentElem = xmlDoc.CreateElement("Objects");
		levelElem.AppendChild(contentElem);
		
		for (int i = 0; i < data.gameElements.Count; i++)
		{
			// The cast throws if an entry of gameElements is not a GameElementData.
			GameElementData c = (GameElementData) data.gameElements[i];
			XmlElement levelObjectElem = xmlDoc.CreateElement("GameObject");
			
			levelElem.AppendChild(levelObjectElem);
			
			// Actual prefab path
			levelObjectElem.SetAttribute("prefabPath", c.prefabPath);
			
			// Layer the object is on
			levelObjectElem.SetAttribute("Layer",c.layer.ToString());
			
			XmlElement transElem = xmlDoc.CreateElement("Transform");
			levelObjectElem.AppendChild(transElem);
			
			XmlElement posElem = xmlDoc.CreateElement("Position");
			XmlElement rotElem = xmlDoc.CreateElement("Rotation");
			XmlElement scaleElem = xmlDoc.CreateElement("Scale");
			
			transElem.AppendChild(posElem);
			transElem.AppendChild(rotElem);
			transElem.AppendChild(scaleElem);
			
			posElem.SetAttribute("X",c.position.x.ToString());
			posElem.SetAttribute("Y",c.position.y.ToString());
			posElem.SetAttribute("Z",c.position.z.ToString());
			
			rotElem.SetAttribute("X",c.eulerAngles.x.ToString());
			rotElem.SetAttribute("Y",c.eulerAngles.y.ToString());
			rotElem.SetAttribute("Z",c.eulerAngles.z.ToString());
			
			scaleElem.SetAttribute("X",c.scale.x.ToString());
			scaleElem.SetAttribute("Y",c.scale.y.ToString());
			scaleElem.SetAttribute("Z",c.scale.z.ToString());
		}
		//Create filename
		string fName = "level_chunk_"+data.name+"_{"+data.guid +"}";

		// An empty or null pathToSave falls back to the chunk folder. A given path is prefixed as
		// is, so it must end with a separator: "Out/" yields "Out/level_chunk_Bridge_{abc}.xml".
		if(string.IsNullOrEmpty(pathToSave))
		{
			pathToSave = "LevelEditorData/LevelChunks"+Path.DirectorySeparatorChar;
		}

		Debug.Log(pathToSave + fName+".xml");
		// And save the file to our new XML
		xmlDoc.Save(pathToSave + fName+".xml");
	}

	/// <summary>
	/// A brush has no metadata or margins. The root is the Objects element, and each child object
	/// is added under it.
	/// </summary>
	public static void GenerateBrushXML()
	{
		XmlDocument xmlDoc = new XmlDocument();
		XmlElement contentElem = xmlDoc.CreateElement("Objects");
		// Object element, listing all objects on all layers
		xmlDoc.AppendChild(contentElem);

		GameObject[] layers = GameObject.FindGameObjectsWithTag(Tags.Layer);
		
		// Layer numbering works as in GenerateLevelXML, counting from 1 in array order.
		int layerCounter = 1;
		// For each layer found...
		foreach (GameObject layer in layers)
		{
			// Does this layer have any objects?
			for (int childCount = 0; childCount < layer.transform.childCount; childCount ++)
			{
				GameObject actual  = layer.transform.GetChild(childCount).gameObject;
				XmlElement levelObjectElem = xmlDoc.CreateElement("GameObject");
				contentElem.AppendChild(levelObjectElem);
				
				// As in GenerateLevelXML, the scene object loses its "(Clone)" suffix, and its
				// name becomes the prefabPath.
				actual.name = actual.name.Replace("(Clone)",string.Empty);
				// Actual prefab path
				levelObjectElem.SetAttribute("prefabPath", actual.name);
				
				// Layer the object is on
				levelObjectElem.SetAttribute("Layer",layerCounter.ToString());
				
				XmlElement transElem = xmlDoc.CreateElement("Transform");
				levelObjectElem.AppendChild(transElem);
				
				XmlElement posElem = xmlDoc.CreateElement("Position");
				XmlElement rotElem = xmlDoc.CreateElement("Rotation");
				XmlElement scaleElem = xmlDoc.CreateElement("Scale");

				transElem.AppendChild(posElem);
				transElem.AppendChild(rotElem);
				transElem.AppendChild(scaleElem);
				
				posElem.SetAttribute("X",actual.transform.position.x.ToString());
				posElem.SetAttribute("Y",actual.transform.position.y.ToString());
				posElem.SetAttribute("Z",actual.transform.position.z.ToString());
				
				rotElem.SetAttribute("X",actual.transform.eulerAngles.x.ToString());
				rotElem.SetAttribute("Y",actual.transform.eulerAngles.y.ToString());
				rotElem.SetAttribute("Z",actual.transform.eulerAngles.z.ToString());

				scaleElem.SetAttribute("X",actual.transform.lossyScale.x.ToString());
				scaleElem.SetAttribute("Y",actual.transform.lossyScale.y.ToString());
				scaleElem.SetAttribute("Z",actual.transform.lossyScale.z.ToString());
				
			}
			layerCounter++;
		}
		
		//Create filename and generate screenshot
		string fName = "brush_"+System.Guid.NewGuid();
		
		// The brush name comes from a fresh Guid, so every call writes a new pair of files and
		// never overwrites an earlier brush.
		Application.CaptureScreenshot(Directory.GetCurrentDirectory()
		                              +Path.DirectorySeparatorChar
		                              +"LevelEditorData/Brushes"
		                              +Path.DirectorySeparatorChar+fName+".png");
		
		// And save the file to our new XML
		xmlDoc.Save("LevelEditorData/Brushes"+Path.DirectorySeparatorChar+fName+".xml");
	}
}
