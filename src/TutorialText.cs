/*
 * Runs a tutorial speech bubble. Awake finds the Face and Area children and hides them at zero
 * scale. StartText animates the message in near the top of the GUI camera view. CloseText clears
 * the text, shrinks both parts and destroys the object.
 */
using UnityEngine;

public class TutorialText : MonoBehaviour {

	private const float textY = 0.85f;
	private const float introEndTime = 1f;

	private MultipleTextMeshLabel text;
	private GameObject face;
	private GameObject textArea;
	private Camera cam;

	// Use this for initialization
	void Awake () 
	{
		text = GetComponent<MultipleTextMeshLabel>();

		cam = GameObject.FindGameObjectWithTag(Tags.GUICamera).GetComponent<Camera>();
	

		for( int i = 0; i < transform.childCount; i++ )
		{
			// Children are matched by name substring; a name containing both words counts as Face,
			// and a later match replaces an earlier one.
			if( transform.GetChild( i ).name.Contains( "Face" ) )
			{
				face = transform.GetChild(i).gameObject;
				face.transform.localScale = Vector3.zero;
			}
			else if( transform.GetChild( i ).name.Contains( "Area" ) )
			{
				textArea = transform.GetChild(i).gameObject;				
				textArea.transform.localScale = Vector3.zero; 
			}

		}
		
	}

	
	public void StartText (string text, float xOffset) 
	{
		this.text.StartTextAnimation( 0.2f, text );
		this.text.TextColor = Color.black;

		// xOffset shifts the bubble left of 0.75 viewport width, so 0.2 puts it at 0.55, one unit
		// in front of the camera.
		transform.position = cam.ViewportToWorldPoint( new Vector3( 0.75f - xOffset, textY ,1));
		transform.localScale = new Vector3(0.8f, 0.8f);


		LeanTween.scale( face, Vector3.one, 0.25f);
		LeanTween.scale( textArea, Vector2.one, 0.6f).setEase( LeanTweenType.easeOutBounce );

	}

	public void CloseText()
	{
		ExitAnimation();
	}

	private void ExitAnimation()
	{
		text.Text = string.Empty;
		LeanTween.scale( face, Vector3.zero, 0.2f);
		LeanTween.scale( textArea, Vector3.zero, 0.6f).setEase( LeanTweenType.easeOutBounce ).setOnComplete(DestroyThis);
	}

	private void DestroyThis()
	{
		Destroy (gameObject);
	}
}
