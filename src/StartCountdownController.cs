/*
 * Shows a countdown in the centre of the GUI camera's view. Each step spawns a child sprite, then
 * fades and shrinks it after a delay, and the end of the shrink spawns the next step. The first
 * five steps use NumberSprite entries 0 to 4. The sixth shows goSprite, and when its shrink ends
 * it destroys this controller's object along with its children.
 */
using UnityEngine;

public class StartCountdownController : MonoBehaviour
{
    public Sprite[] NumberSprite;
	public Sprite goSprite;

    int count;

    /// <summary>
    /// This always holds the newest step's sprite, and alphaValue fades it.
    /// </summary>
    GameObject _gameObject;
	GameObject guiCamera;
	
	void Start ()
	{
		CreateNumber();
	}

	 void CreateNumber()
	{
		if(guiCamera == null)
		{
			guiCamera = GameObject.FindGameObjectWithTag(Tags.GUICamera);
		}
		
		if(count == 5)
		{
			_gameObject = new GameObject();
	        _gameObject.name = "go";        
	        _gameObject.transform.parent = gameObject.transform;
	        _gameObject.layer = gameObject.layer;
	        _gameObject.transform.position = guiCamera.camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f));
	        // This keeps the viewport centre's x and y but sets z to 0.
	        _gameObject.transform.position = new Vector3(_gameObject.transform.position.x, _gameObject.transform.position.y, 0);

	        _gameObject.AddComponent<SpriteRenderer>().sprite = goSprite;

	        // Alpha drops from 1 to 0 in 0.1 s after the 0.6 s delay, while the shrink takes 0.3
	        // s, so the sprite vanishes before it stops shrinking.
	        LeanTween.value (_gameObject, alphaValue, 1f, 0f, 0.1f).setEase (LeanTweenType.linear).setDelay(0.6f);
	        LeanTween.scale (_gameObject, Vector3.zero, 0.3f).setEase (LeanTweenType.linear).setDelay(0.6f).setOnComplete (delegate {
				Destroy(gameObject);
			});
		}
		else
		{
			_gameObject = new GameObject();
	        _gameObject.name = NumberSprite[count].name;
	        _gameObject.transform.parent = gameObject.transform;
	        _gameObject.layer = gameObject.layer;
	        _gameObject.transform.position = guiCamera.camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f));
	        _gameObject.transform.position = new Vector3(_gameObject.transform.position.x, _gameObject.transform.position.y, 0);

	        _gameObject.AddComponent<SpriteRenderer>().sprite = NumberSprite[count];

	        LeanTween.value (_gameObject, alphaValue, 1f, 0f, 0.1f).setEase (LeanTweenType.linear).setDelay(0.6f);
	        LeanTween.scale (_gameObject, Vector3.zero, 0.3f).setEase (LeanTweenType.linear).setDelay(0.6f).setOnComplete (CreateNumber);
				
	        // The increment comes after scheduling, and the completion callback runs later, so the
	        // next call sees the new count.
	        count ++;
		}
	}

	void alphaValue(float value)
	{
		var color = _gameObject.renderer.material.color;
		_gameObject.renderer.material.color = new Color(color.r, color.g, color.b, value);
	}
}
