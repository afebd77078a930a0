/*
 * Level-editor drag tool: pressing M toggles a mode in which this object follows the mouse. A left
 * click ends that mode and clears the selection unless Left Control is held.
 */
using UnityEngine;

public class DragObject : MonoBehaviour {

	static public bool isDragging;

	private Vector3 offset;
	private PrefabsManager prefabsManager;
	
	public DragObject () {}
	
	// Use this for initialization
	void Start () {
		isDragging = false;
		prefabsManager = FindObjectOfType<LevelEditorManager>().gameObject.GetComponent<PrefabsManager> ();
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Input.GetKeyDown (KeyCode.M)) {
			isDragging = !isDragging;
			// Storing the cursor-to-object offset at toggle time keeps the object from jumping
			// onto the cursor.
			offset = Camera.main.ScreenToWorldPoint (Input.mousePosition) - transform.position;
		}

		if (isDragging) {
			transform.position = Camera.main.ScreenToWorldPoint (Input.mousePosition) - offset;
			// The depth from ScreenToWorldPoint is overwritten, so the dragged object stays at z
			// 10.
			transform.position = new Vector3 (transform.position.x, transform.position.y, 10);

			// selected water and island objects keep their height on the water
			foreach (GameObject selectedObject in prefabsManager.GetSelectedObjects ()) {
				if(selectedObject.name.Contains("Water") || selectedObject.name.Contains("Island"))
				{
					float yPos = PrefabsSpecifics.PrefabOnWaterPosY(selectedObject.name);
					selectedObject.transform.position = new Vector3(selectedObject.transform.position.x, yPos, selectedObject.transform.position.z);
				}
			}
		}
	
		if (Input.GetMouseButtonDown (0)) {
			if (!Input.GetKey (KeyCode.LeftControl)) {
				prefabsManager.DeselectAll ();
			}
			isDragging = false;
		}
	}
}
