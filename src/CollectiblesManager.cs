/*
 * Shows HUD buttons for the two consumables the player owns, points multiplier and head start, on
 * the GUI camera, and removes them again with HideButtons. The buttons are skipped during the
 * tutorial. Instance creates the manager on first use, and Awake stores it.
 */
using GameStore;
using UnityEngine;

public class CollectiblesManager : MonoBehaviour
{
	#region Constructors and Finalizers

	public CollectiblesManager()
	{
	}

	#endregion Constructors and Finalizers

	#region Static Fields and Constants

	private static CollectiblesManager _instance = null;

	#endregion Static Fields and Constants

	#region Fields

	public bool IsUsing2xScore;

	private GameObject consumableButton;
	private GameObject button2xScore;
	private GameObject buttonHeadStart;
	private GameObject guiCamera;

	#endregion Fields

	#region Public Properties

	public static CollectiblesManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject myObject = SelveFenUtils.NewGameObject(
					"CollectiblesManager",
					Tags.CollectiblesManager,
					SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Gray);
				myObject.transform.position = Vector3.zero;
				myObject.AddComponent<CollectiblesManager>();
			}

			return _instance;
		}
	}

	#endregion Public Properties

	#region Unity's Life-Cycle

	private void Awake()
	{
		_instance = this;
		consumableButton = Resources.Load<GameObject>("Prefabs/GUI/HUD/ConsumableButton");
		// The GUI camera is looked up only once, so it must already exist when this manager wakes.
		guiCamera = GameObject.FindGameObjectWithTag(Tags.GUICamera);
	}

	private void Start()
	{
		IsUsing2xScore = false;
	}

	#endregion Unity's Life-Cycle

	#region Methods

	public void ShowConsumableButton()
	{
		if (GameManager.Instance.isOnTutorial)
		{
			return;
		}

		ConsumableButtonController button;

		float spacer = 0;

		// A button is made only for a consumable whose stored count is above zero.
		int multiplierTotal =
			Assets.Storage.GameStorageManager.Instance.GetTotalItemCount(
				GameStore.GameStoreManager.StoreItemType.PointsMultiplierConsumable);

		int headStartTotal =
			Assets.Storage.GameStorageManager.Instance.GetTotalItemCount(
				GameStore.GameStoreManager.StoreItemType.HeadStartConsumable);

		if (multiplierTotal > 0)
		{
			button2xScore = SelveFenUtils.InstantiatePrefab(
				consumableButton,
				guiCamera.camera.ViewportToWorldPoint(new Vector3(0.16f, 0.31f, 10)),
				guiCamera.transform);

			button = button2xScore.GetComponentInChildren<ConsumableButtonController>();
			button.StartConsumableButton(GameStore.GameStoreManager.StoreItemType.PointsMultiplierConsumable);
			// Spacer is the multiplier button's background width plus 0.3. With a width of 1.2,
			// the head-start button sits 1.5 units to its right. If the multiplier button is
			// absent, spacer stays 0 and head start takes the same spot.
			spacer = button.Background.bounds.size.x + 0.3f;
		}

		if (headStartTotal > 0)
		{
			buttonHeadStart = SelveFenUtils.InstantiatePrefab(
				consumableButton,
				guiCamera.camera.ViewportToWorldPoint(new Vector3(0.16f, 0.31f, 10)),
				guiCamera.transform);

			// Only x is shifted, and z is set to 10.
			buttonHeadStart.transform.position = new Vector3(
				buttonHeadStart.transform.position.x + spacer,
				buttonHeadStart.transform.position.y,
				10);

			buttonHeadStart.GetComponentInChildren<ConsumableButtonController>().
				StartConsumableButton(GameStore.GameStoreManager.StoreItemType.HeadStartConsumable);
		}
	}

	/// <summary>
	/// Each ShowConsumableButton call overwrites these two references, so only the buttons from the
	/// latest call are destroyed here.
	/// </summary>
	public void HideButtons()
	{
		if (button2xScore != null)
		{
			Destroy(button2xScore);
		}
		if (buttonHeadStart != null)
		{
			Destroy(buttonHeadStart);
		}
	}

	#endregion Methods
}
