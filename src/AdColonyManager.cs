using System;
using UnityEngine;

/// <summary>
/// AdColonyManager class. Contains information about AdColony in a single unit.
/// Makes the bridge between the game and AdColony SDK libraries.
/// </summary>
public class AdColonyManager : MonoBehaviour
{
	#region Constructors and Finalizers

	/// <summary>
	/// Initializes a new instance of the <see cref="AdColonyManager"/> class.
	/// </summary>
	public AdColonyManager()
	{}

	#endregion Constructors and Finalizers

	#region Static Fields and Constants

	/// <summary>
	/// Set in Awake, so there is at most one live reference. The lazy getter relies on AddComponent
	/// running Awake synchronously, before the getter returns.
	/// </summary>
	private static AdColonyManager _instance = null;

	/// <summary>
	/// Gets the instance of AdColonyManager
	/// </summary>
	/// <value>The instance of AdColonyManager.</value>
	public static AdColonyManager Instance
	{
		get
		{
			if(_instance == null)
			{
				// No existing instance is searched for in the scene here. The object is created on
				// first access and survives scene loads.
				GameObject go = SelveFenUtils.NewGameObject(
					"AdColonyManager", Tags.Untagged,
					SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Cyan);
				go.AddComponent<AdColonyManager>();
			}
			
			return _instance;
		}
	}

	#endregion Static Fields and Constants

	#region Fields

	public readonly string appVersion = "1.0";

	public readonly string appleStoreName = "apple";
	public readonly string googleStoreName = "google";

	public readonly string iOSAppID = "YOUR_IOS_ADCOLONY_APP_ID";
	public readonly string iOSInterstitialZoneID = "YOUR_IOS_ADCOLONY_ZONE_ID";

	public readonly string androidAppID = "YOUR_ANDROID_ADCOLONY_APP_ID";
	public readonly string androidInterstitialZoneID = "YOUR_ANDROID_ADCOLONY_ZONE_ID";

	/// <summary>
	/// Counts runs toward the next interstitial. The setter wraps it back to 1 once it passes the
	/// minimum.
	/// </summary>
	private int _runCountsControl;
	private bool _configured;

	private Action _onVideoFinishedCallback;

	#endregion Fields

	#region Public Properties

	public bool HasInterstitialAdAvailable { get; private set; }

	public bool HasShownInterstitialAdThisSession { get; private set; }

	public int MinRunCountToShowInterstitial { get; private set; }

	public int RunCountsControl
	{
		get
		{
			return _runCountsControl;
		}
		set
		{
			_runCountsControl = value;
			// With MinRunCountToShowInterstitial at 3, setting 4 stores 1, so the value cycles 1,
			// 2, 3, 1. Before Configure runs the minimum is 0, so any positive value becomes 1.
			if(_runCountsControl > MinRunCountToShowInterstitial)
			{
				_runCountsControl = 1;
			}
		}
	}

	public string AppID { get; private set; }
	public string InterstitialZoneID { get; private set; }
	public string StoreName { get; private set; }

	#endregion Public Properties

	#region Methods

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		_instance = this;

		_configured = false;

		_runCountsControl = 0;

		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Configure AdColony SDK.
	/// </summary>
	public void Configure()
	{
		// Guards against registering the SDK callbacks and calling AdColony.Configure twice.
		if(_configured)
		{
			return;
		}

		AdColony.OnVideoStarted = OnVideoStarted;
		AdColony.OnVideoFinished = OnInterstitialVideoFinished;
		AdColony.OnAdAvailabilityChange = OnAdAvailabilityChanged;

		HasInterstitialAdAvailable = false;
		HasShownInterstitialAdThisSession = false;
		MinRunCountToShowInterstitial = 3;
		
		// The store, app ID and zone are the iOS ones on iOS, else the Android ones.
		bool iOS = Application.platform == RuntimePlatform.IPhonePlayer;
		StoreName = iOS ? appleStoreName : googleStoreName;
				
		AppID = iOS ? iOSAppID : androidAppID;

		InterstitialZoneID = iOS ? iOSInterstitialZoneID : androidInterstitialZoneID;
		
		AdColony.Configure("version:" + appVersion + ",store:" + StoreName, AppID, new string[] { InterstitialZoneID });

		_configured = true;
	}

	/// <summary>
	/// Raises the ad availability changed event.
	/// </summary>
	/// <param name="available">True if it's an ad is available.</param>
	/// <param name="zoneId">Zone ID to be caught.</param>
	private void OnAdAvailabilityChanged(bool available, string zoneId)
	{
		Debug.LogWarning("AdColonyManager::OnAdAvailabilityChanged => available = " + available + ", zoneID = " + zoneId);
		HasInterstitialAdAvailable = available;
	}
	
	/// <summary>
	/// Raises the video started event.
	/// </summary>
	private void OnVideoStarted()
	{
		Debug.LogWarning("AdColonyManager::OnVideoStarted");
		GameManager.Instance.OnShowFullScreenAd();
		HasShownInterstitialAdThisSession = true;
	}

	/// <summary>
	/// Raises the interstitial video finished event.
	/// </summary>
	/// <param name="adShown">True if an ad was shown.</param>
	private void OnInterstitialVideoFinished(bool adShown)
	{
		Debug.LogWarning("AdColonyManager::OnInterstitialVideoFinished => ad was shown? = " + adShown);
		GameManager.Instance.OnFullScreenAdResult();

		if(_onVideoFinishedCallback != null)
		{
			_onVideoFinishedCallback();
		}
	}

	/// <summary>
	/// Plays the Interstitial Video ad.
	/// </summary>
	/// <returns><c>true</c>, if interstitial video was played, <c>false</c> otherwise.</returns>
	/// <param name="callback">Callback.</param>
	public bool PlayInterstitialVideo(Action callback)
	{
		Debug.LogWarning("AdColonyManager::PlayInterstitialVideo");
		
		if(AdColony.IsVideoAvailable(InterstitialZoneID))
		{
			Debug.LogWarning("AdColonyManager::PlayInterstitialVideo => video available.");
			AdColony.ShowVideoAd(InterstitialZoneID);
			// The callback is stored after ShowVideoAd. If the SDK fired the finished event
			// synchronously inside that call, the previous callback would run instead.
			_onVideoFinishedCallback = callback;
			return true;
		}
		else
		{
			Debug.LogWarning("AdColonyManager::PlayInterstitialVideo => video not available at this time.");
			Debug.LogWarning(AdColony.StatusForZone(InterstitialZoneID));
			// Clearing the callback stops a stale one from firing on a later finished event.
			_onVideoFinishedCallback = null;
			return false;
		}
	}

	#endregion Methods
}
