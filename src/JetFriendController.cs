using UnityEngine;

public class JetFriendController : MonoBehaviour 
{	
	void Update () 
	{
        if (GameManager.Instance.GameState == GameState.Play)
        {
            // Left of -0.5, the speed equals the distance from x = 0. For example, x = -4 gives 4
            // units/s, slowing as the helper approaches. Past that it moves at a constant 7
            // units/s.
            if ( transform.position.x < -0.5f )
            {
                transform.Translate(new Vector3( Mathf.Abs( transform.position.x ) * Time.deltaTime, 0 ));
            }
            else 
            {
                transform.Translate(new Vector3( 7 * Time.deltaTime, 0));
            }
        }
	}
	
	/// <summary>
	/// This removes the helper once no camera renders it.
	/// </summary>
	private void OnBecameInvisible()
	{
		//Destroy the Jet friends helper as soon as it leaves the main camera view
		Object.Destroy(gameObject);
	}
}
