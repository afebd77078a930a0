/*
 * Upper counterpart to CheckpointBottom. Each frame it reshapes the checkpoint mesh, stretching
 * its top vertices to half a viewport above the camera's top edge and pinning the bottom two at
 * fixed world heights. Visibility comes from vertex 3's viewport x. Changes are broadcast to the
 * parent hierarchy as OnVisibilityChanged, which this component also receives to set _isVisible
 * and tween the tint. Any other component there with that method, as CheckpointMarkersController
 * has, hears the same message. Triggering fades to inactive and stops later hide broadcasts; the
 * pool hooks reset flags and colour.
 */
using UnityEngine;

public class CheckpointTop : MonoBehaviour
{
    public Color defaultColor                   ;
    public Color activatedColor                 ;
    public Color inactiveColor                  ;
	
	private Mesh _mesh                          ;
	private Vector3[] _vertices                 ;
	private Camera _gamePlayCamera              ;
	private Material _material                  ;
	private bool _isVisible                     ;
	private bool _triggered                     ;
	
    // Use this for initialization
    private void Awake ()
	{
		// .mesh gives this renderer its own mesh copy, so vertex edits don't reach the shared
		// asset.
		_mesh           = GetComponent<MeshFilter>().mesh;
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
			
		// Vertex 3 alone decides visibility: viewport x below 1 means left of the right screen
		// edge.
		Vector3 topRightVertex = _vertices[3];
		topRightVertex = _gamePlayCamera.WorldToViewportPoint(topRightVertex);
		// Viewport y of 1.5 is half a screen above the top edge.
		topRightVertex.y = 1.5f;


		if(topRightVertex.x < 1)
			visible = true;
		else if(topRightVertex.x >= 1)
			visible = false;
		topRightVertex = _gamePlayCamera.ViewportToWorldPoint(topRightVertex);
		_vertices[3] =  topRightVertex;
		
		Vector3 topLeftVertex = _vertices[1];
		topLeftVertex = _gamePlayCamera.WorldToViewportPoint(topLeftVertex);
		topLeftVertex.y = 1.5f;
		topLeftVertex = _gamePlayCamera.ViewportToWorldPoint(topLeftVertex);
		_vertices[1] =  topLeftVertex;
		
		Vector3 bottomLeftVertex = _vertices[0];
		// The same two fixed world heights that CheckpointBottom gives its upper vertices.
		bottomLeftVertex.y =  -0.06f;
		_vertices[0] = bottomLeftVertex;
		
		Vector3 bottomRightVertex = _vertices[2];
		bottomRightVertex.y =   -0.32f;
		_vertices[2] = bottomRightVertex;
		
		// Back to local space, because mesh vertices are stored relative to the transform.
		for(int i = 0; i < _vertices.Length; i++)
			_vertices[i] = transform.InverseTransformPoint(_vertices[i]);
		
		_mesh.vertices = _vertices;
		
		// _isVisible changes only when the broadcast comes back to this component, so each change
		// is sent once rather than every frame.
		if(!_isVisible && visible)
		{
			transform.parent.BroadcastMessage("OnVisibilityChanged", true);
		}
		else if(_isVisible && !visible && !_triggered)
			transform.parent.BroadcastMessage("OnVisibilityChanged", false);
    }
	
	/// <summary>
	/// Sets the state and picks the fade direction; each tween runs 0 to 1 over 0.3 seconds.
	/// </summary>
	private void OnVisibilityChanged(bool visible)
	{
		_isVisible = visible;
		
		if(_isVisible)
		{
			LeanTween.value(gameObject, "AnimateTowardsDefaultColor", 0.0f, 1.0f, 0.3f ); 
			return;
		}
		LeanTween.value(gameObject, "AnimateTowardsInactiveColor", 0.0f, 1.0f, 0.3f );
	}
	
	
	/// <summary>
	/// Blocks later hide broadcasts from Update while the fade to inactive runs.
	/// </summary>
	private void OnCheckpointTriggered()
	{
		_triggered = true;
		LeanTween.value(gameObject, "AnimateTowardsInactiveColor", 0.0f, 1.0f, 0.3f ); 
	}
	
	/// <summary>
	/// Cleared so the first visible frame after reuse broadcasts again.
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
