/*
 * Sets the material's texture offset from the public fields every frame, with Y negated.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour {
	public float offsetX;
	public float offsetY;

	// Use this for initialization
	void Start () {
	
	}
	
	
	void Update () {
		renderer.material.mainTextureOffset = new Vector2 (offsetX, -offsetY);
	}
}
