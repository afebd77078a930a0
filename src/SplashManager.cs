/*
 * Splash scene. Awake lays five randomly chosen cloud sprites along the bottom of the main
 * camera's view, and the GamePlay scene loads two seconds after Start.
 */
using UnityEngine;


public class SplashManager: MonoBehaviour {


	public Sprite[] Cloud;

	void Awake()
	{

		for(int i = 1; i <= 5; i++)
		{
			GameObject cloudClone = new GameObject();
			cloudClone.name = "cloud"+i;
			int randomNumber= Random.Range(0,Cloud.Length);
			cloudClone.AddComponent<SpriteRenderer>().sprite = Cloud[randomNumber];
			// Viewport x values are 0.2 to 1.0, so the fifth cloud sits on the right edge, 1 unit
			// from the camera.
			cloudClone.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.2f*i,0,1));
		}
	}

	// Use this for initialization
	void Start () {
		Invoke("startGame",2f);
	}


	void startGame()
	{
		Application.LoadLevel ("GamePlay");
	}

}
