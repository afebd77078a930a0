using UnityEngine;

// SKELETON: members as called; the HUD developer replaces this file.
public class ConsumableButtonController : MonoBehaviour
{
	public SpriteRenderer Background;
	public void StartConsumableButton(GameStore.GameStoreManager.StoreItemType type) { }
}
