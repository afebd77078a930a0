/*
 * Scrolls this renderer's material texture sideways each frame, at a speed built from the player's
 * forward velocity plus a constant drift, to give a parallax background.
 */
using UnityEngine;

public class RelativeParallaxBackgroundPanel : MonoBehaviour 
{
    public float parallaxWeight = 0; 
	
    public float naturalVelocity = 0;


	private GameObject _player;
    private float _damping = 100;
    private float _maxOffset = 1;
	
	
	void Start()
	{
		TrySetupPlayer();
	}
	
	
	private bool TrySetupPlayer()
	{
		if( _player == null )
			_player = GameManager.Instance.GetPlayer();
		return _player != null;
	}
	
	
	void LateUpdate ()
	{
		if( !TrySetupPlayer() )
			return;

        // Only positive player x velocity counts, and the step is divided by _damping: weight 2,
        // velocity 5, drift 0 and dt 0.02 give 10 * 0.02 / 100 = 0.002.
        Vector2 tmp = renderer.material.mainTextureOffset + (Vector2.right * (parallaxWeight * Mathf.Max(0,_player.rigidbody2D.velocity.x) + naturalVelocity) * Time.deltaTime) / _damping;

        if (tmp.x > _maxOffset)
            tmp.x = tmp.x - _maxOffset;

        renderer.material.mainTextureOffset = tmp;
	}
}
