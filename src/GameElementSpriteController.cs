using UnityEngine;

[RequireComponent( typeof( SpriteRenderer ) )]
public class GameElementSpriteController : MonoBehaviour 
{
	public const int safeMaxPosX =  30000;
	
	public Transform rootTransform;
	public int offset;
	private int targetSortingOrder;

	void Awake()
	{
		CheckSortingOrder();
		
		// A random start phase spreads the half-second checks across frames.
		float invokeDelta = Random.Range(0, 0.5f);
		InvokeRepeating("CheckSortingOrder", invokeDelta, 0.5f);
	}

	private void CheckSortingOrder()
	{
		Transform transformToUse = (rootTransform == null) ? transform : rootTransform;
		// Objects further right draw behind; higher y draws in front. For example, x = 2 and y = 1
		// give floor(100 - 10) = 90, so the order is offset + 29910. The constant keeps orders
		// positive up to x = 600 and within the 16-bit sorting range (at most 32767).
		targetSortingOrder      =  offset + safeMaxPosX - Mathf.FloorToInt(transformToUse.localPosition.x * 50 - transformToUse.localPosition.y * 10 );
		
		if(renderer.sortingOrder != targetSortingOrder)
			renderer.sortingOrder = targetSortingOrder;
	}

}
