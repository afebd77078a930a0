/*
 * Lazily created singleton with no behaviour of its own: the getter adds the component to a new
 * object, and Awake records it.
 */
using UnityEngine;

public class SpriteSortingOrderManager : MonoBehaviour {
	
	private static SpriteSortingOrderManager _instance = null;
	public static SpriteSortingOrderManager Instance {
		get {
			if(_instance == null) {
				GameObject go = SelveFenUtils.NewGameObject("SpriteSortingOrderManager", Tags.Untagged, SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Blue);
				go.AddComponent<SpriteSortingOrderManager>();
			}
			
			return _instance;
		}
	}
	
	void Awake() {
		_instance = this;
	}
}
