using UnityEngine;
using Assets.Storage;
using GameStore;

/// <summary>
/// Offers one consumable for a few seconds, with how many the player holds: the head start or the
/// 2x score while the countdown runs, the continue once the game is over. A tap uses it, the time
/// running out takes the offer away. Both run on unscaled time, as the continue is offered while
/// the game is paused.
/// </summary>
public class ConsumableButtonController : MonoBehaviour
{
	public SpriteRenderer Background;
	public SpriteButton button;
	public TextMesh countText;
	public GameObject timeBar;
	public float duration = 4f;

	private GameStoreManager.StoreItemType _type;
	private LTDescr _timer;

	public void StartConsumableButton(GameStoreManager.StoreItemType type)
	{
		_type = type;
		countText.text = GameStoreManager.GetPowerUpData(type).Title + " x" + GameStorageManager.Instance.GetTotalItemCount(type);
		button.onClickedHandler += OnButtonClicked;
		_timer = LeanTween.scaleX(timeBar, 0f, duration).setUseEstimatedTime(true).setOnComplete(OnTimeOut);
	}

	/// <summary>
	/// Answers once: a tap or the time running out ends the offer.
	/// </summary>
	void EndOffer()
	{
		_timer.cancel();
		button.blockInput = true;
	}

	void OnButtonClicked()
	{
		EndOffer();
		if (_type == GameStoreManager.StoreItemType.SecondChanceConsumable)
		{
			// Spends the item and restarts the run once the button has gone.
			GameOverManager.Instance.UseContinueButton();
			return;
		}

		GameStorageManager.Instance.UseConsumable(_type);
		if (_type == GameStoreManager.StoreItemType.HeadStartConsumable)
		{
			// Taken when the countdown ends.
			HomeGUIManager.useHeadStart = true;
		}
		else
		{
			CollectiblesManager.Instance.IsUsing2xScore = true;
		}
		LeanTween.scale(gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack).setUseEstimatedTime(true).setOnComplete(Remove);
	}

	void Remove()
	{
		Destroy(gameObject);
	}

	void OnTimeOut()
	{
		EndOffer();
		if (_type == GameStoreManager.StoreItemType.SecondChanceConsumable)
		{
			GameOverManager.Instance.RemoveContinueButton();
		}
		else
		{
			CollectiblesManager.Instance.HideButtons();
		}
	}
}
