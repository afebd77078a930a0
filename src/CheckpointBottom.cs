/*
 * Reshapes the lower part of a checkpoint mesh every frame and fades its tint. Update moves the
 * cached vertices to world space and pins the upper two at fixed world heights. It drops the lower
 * two to half a viewport below the camera's bottom edge, then writes everything back in local
 * space. Whether vertex 0 is left of the right screen edge decides visibility, and changes of it
 * tween the tint between inactive and default colours. A triggered checkpoint fades to inactive
 * and ignores later hide changes; the pool hooks reset the flags and colour.
 */
using UnityEngine;

public class CheckpointBottom : MonoBehaviour
{
    public Color defaultColor                   ;
    public Color activatedColor                 ;
    public Color inactiveColor                  ;
	
	private Mesh  _mesh                         ;
	private Vector3[] _vertices                 ;
	private Camera _gamePlayCamera              ;
	private Material _material                  ;
	private bool _isVisible                     ;
	private bool _triggered                     ;
	
    // Use this for initialization
    void Awake ()
	{
		// .mesh gives this renderer its own mesh copy, so vertex edits don't reach the shared
		// asset.
		_mesh           = GetComponent<MeshFilter>().mesh;
		// Kept in local space between frames; Update converts to world and back each time.
		_vertices       = _mesh.vertices;
		_gamePlayCamera = Camera.main;
		renderer.sortingLayerName = "Obstacles_background_01";
		renderer.sortingOrder     = 0;
		_material = renderer.material;
		_material.SetColor("_TintColor", inactiveColor);
	}

    // Update is called once per frame
    private void Update ()
    {
		// Until a main camera exists, the frame is skipped and the lookup retried.
		if(_gamePlayCamera == null)
		{
			_gamePlayCamera = Camera.main;
			return;
		}
		
		bool visible = false;
		
		for(int i = 0; i < _vertices.Length; i++)
			_vertices[i] = transform.TransformPoint(_vertices[i]);
		
		// Fixed world heights, so the upper edge stays at the same y wherever the object is
		// placed.
		Vector3 topLeftVertex = _vertices[1];
		topLeftVertex.y = -0.32f;
		_vertices[1] =  topLeftVertex;
		
		Vector3 topRightVertex = _vertices[3];
		topRightVertex.y = -0.06f;
		_vertices[3] = topRightVertex;
		
		Vector3 vertexBL = _vertices[0];
		// Viewport y of -0.5 is half a screen below the bottom edge; x below 1 means the vertex is
		// left of the right edge of the view.
		vertexBL = _gamePlayCamera.WorldToViewportPoint(vertexBL);
		vertexBL.y = -0.5f;
		
		if(vertexBL.x < 1)
			visible = true;
		else if(vertexBL.x >= 1)
			visible = false;
		
		vertexBL = _gamePlayCamera.ViewportToWorldPoint(vertexBL);
		
		_vertices[0] = vertexBL;
		
		Vector3 vertexBR = _vertices[2];
		vertexBR = _gamePlayCamera.WorldToViewportPoint(vertexBR);
		vertexBR.y = -0.5f;
		vertexBR = _gamePlayCamera.ViewportToWorldPoint(vertexBR);
		_vertices[2] = vertexBR;
		
		// Back to local space, because mesh vertices are stored relative to the transform.
		for(int i = 0; i < _vertices.Length; i++)
			_vertices[i] = transform.InverseTransformPoint(_vertices[i]);
		
		_mesh.vertices = _vertices;
		
		// Tweens start only on a change, not every frame; once triggered, leaving the view no
		// longer starts a fade.
		if(!_isVisible && visible)
		{
			_isVisible = true;
			LeanTween.value(gameObject, "AnimateTowardsDefaultColor", 0.0f, 1.0f, 0.3f ); 
		}
		else if(_isVisible && !visible && !_triggered)
		{
			_isVisible = false;
			LeanTween.value(gameObject, "AnimateTowardsInactiveColor", 0.0f, 1.0f, 0.3f ); 
		}
    }
	
	/// <summary>
	/// Receives the message broadcast by CheckpointController when the player passes.
	/// </summary>
	private void OnCheckpointTriggered()
	{
		_triggered = true;
		LeanTween.value(gameObject, "AnimateTowardsInactiveColor", 0.0f, 1.0f, 0.3f ); 
	}
	
	/// <summary>
	/// Cleared so the first visible frame after reuse starts the fade-in again.
	/// </summary>
	private void OnPoolObject()
	{
		_isVisible = false;
	}
	
	private void OnUnpoolObject()
	{
		_material.SetColor("_TintColor", inactiveColor);
		_triggered = false;
	}
	
	/// <summary>
	/// LeanTween.value calls this with values from 0 to 1 over 0.3 seconds.
	/// </summary>
	private void AnimateTowardsDefaultColor(float value)
	{
		Color finalColor = Color.Lerp(inactiveColor, defaultColor,value);
		_material.SetColor("_TintColor", finalColor);
	}
	
	private void AnimateTowardsInactiveColor(float value)
	{
		Color finalColor = Color.Lerp(defaultColor, inactiveColor,value);
		_material.SetColor("_TintColor", finalColor);
	}
}
