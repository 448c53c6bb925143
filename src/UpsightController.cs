using UnityEngine;

public class UpsightController : MonoBehaviour {

	const string appToken = "put your app token here";
	const string appSecret = "put your app secret here";

	/// <summary>
	/// Only one controller survives; a second instance made by a scene is destroyed in Awake.
	/// </summary>
	static UpsightController _instance;
	public static UpsightController Instance
	{
		get{
			if(_instance == null)
			{
				var go = new GameObject("UpsightManager");
				_instance = go.AddComponent<UpsightController>();
			}
			return _instance;
		}
	}
	
	void Awake(){
		//Check if instance already exists
		if (_instance == null)
		{
			//If not, set instance to this
			_instance = this;
			DontDestroyOnLoad(this);
		}
		//If instance already exists and it's not this:
		else if (this != _instance)
			//Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of this object.
			Destroy (gameObject); 

	}
	/// <summary>
	/// Static so the SDK starts once per app run and the game_launch placement is requested only
	/// once.
	/// </summary>
	static bool initialized = false;
	// Use this for initialization
	void Start () {
		if(!initialized)
		{

			GlitchDebug.Log("Initializing Upsight / Playhaven", "UPSIGHT");
			Upsight.init (appToken, appSecret, null);
			Upsight.setLogLevel(UpsightLogLevel.DEBUG);
			Upsight.requestAppOpen ();
			initialized = true;

			// The game_launch placement runs at startup; its dismissal or failure then starts the
			// music and title card through DoFirstTransition.
			DoPlacement(UpsightPlacement.game_launch);
		}
	}

	/// <summary>
	/// Runs on resume only, not when the app is paused.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if(!pauseStatus){
			//This method will refresh cached content and check if it is time to trigger a session reward.
			Upsight.requestAppOpen();
		}
	}

	/// <summary>
	/// Set by other code before a scene change; the game_menu placement then runs in the next
	/// scene.
	/// </summary>
	public bool onLevelWasLoadedQueuedPlacement = false;
	private string queuedPlacement;

	public bool queueFreewheel = false;

	public bool playingVideo = false;

	/// <summary>
	/// Both flags start true so music and the title card fade-in happen once, after the first
	/// placement finishes, fails or is skipped.
	/// </summary>
	public bool queueMusicStart = true;
	public bool queueFadeInTitleCard = true;

	public bool overrideDisable = false;

	private UpsightPlacement lastPlacement;

	/// <summary>
	/// Every outcome, including the disabled path, must end in DoFirstTransition or the first music
	/// and title card never start.
	/// </summary>
	public void DoPlacement(UpsightPlacement placement)
	{
		lastPlacement = placement;
		// With ads disabled, the first transition still runs at once so startup does not wait for
		// an ad.
		if(overrideDisable)
		{
			DoFirstTransition();
			return;
		}
		GlitchDebug.Log ("Upsight: " + placement.ToString(), "UPSIGHT");
		// Never starts over a FreeWheel video; the placement name is kept and FreeWheel plays it
		// when its video ends.
		if (FreewheelController.Instance.playingVideo == false)
		{
			playingVideo = true;
			
			GlitchDebug.Log ("Upsight: do placement, playing" + placement.ToString(), "UPSIGHT");
			Upsight.sendContentRequest (placement.ToString(), false, true, null);

		}
		else
		{
			GlitchDebug.Log ("Upsight: do  placement, queueing" + placement.ToString(), "UPSIGHT");
			queuedPlacement = placement.ToString();
			FreewheelController.Instance.queueUpsight = true;
		}
	}

	/// <summary>
	/// Sends the placement that was queued while FreeWheel played; queuedPlacement is only set on
	/// that path.
	/// </summary>
	public void Show()
	{
		Upsight.sendContentRequest (queuedPlacement, false, true, null);
	}


	void OnEnable(){

		//This event is triggered when content has been loaded and is ready to display.
		//For video sources it is wise to check for this event prior to requesting a
		//show as the video content will take longer to prepare.
		UpsightManager.contentRequestLoadedEvent += contentRequestLoaded;

		//This event is triggered when there is an error requesting or preparing content.
		//Check that you have configured your placements correctly with the Upsight Marketing Tool
		//and that Upsight is correctly integrated into your project.
		UpsightManager.contentRequestFailedEvent += contentRequestFailed;

		//This event is triggered when Upsight preloads content for a
		//queueable placement. Only content that uses the Upsight HTML SDK
		//will need to handle this callback.
		UpsightManager.contentPreloadSucceededEvent += contentPreloadSucceeded;
		
		//This event is triggered when Upsight fails to preload content for a
		//queueable placement. Only content that uses the Upsight HTML SDK
		//will need to handle this callback.
		UpsightManager.contentPreloadFailedEvent += contentPreloadFailed;

		//This event is triggered when content will display.
		UpsightManager.contentWillDisplayEvent += contentWillDisplay;

		//This event is triggered when content has been dismissed.
		UpsightManager.contentDismissedEvent += contentDismissed;
	}

	void OnDisable()
	{
		// Must remove the same handlers OnEnable added, or a destroyed duplicate would still get
		// SDK events.
		UpsightManager.contentRequestLoadedEvent -= contentRequestLoaded;
		UpsightManager.contentRequestFailedEvent -= contentRequestFailed;
		UpsightManager.contentPreloadSucceededEvent -= contentPreloadSucceeded;
		UpsightManager.contentPreloadFailedEvent -= contentPreloadFailed;
		UpsightManager.contentWillDisplayEvent -= contentWillDisplay;
		UpsightManager.contentDismissedEvent -= contentDismissed;
	}
	
	void contentRequestLoaded(string placementID)
	{
		GlitchDebug.Log ("Upsight: Content Request Loaded, " + placementID, "UPSIGHT");
	}

	void contentRequestFailed(string placementID)
	{
		// Only the game_morecn placement shows the no-internet popup on failure; other placements
		// fail quietly.
		if(lastPlacement == UpsightPlacement.game_morecn)
		{
			GUI_Controller.Instance.NoInternetPopup.gameObject.SetActive(true);
		}
		GlitchDebug.Log ("Upsight: Content Request Failed, " + placementID, "UPSIGHT");
		this.playingVideo = false;
		// A FreeWheel ad that waited for this placement plays now, whether Upsight succeeded or
		// failed.
		if(this.queueFreewheel)
		{
			FreewheelController.Instance.ShowAds();
			this.queueFreewheel = false;
		}
		DoFirstTransition();


	}

	void contentPreloadSucceeded(string placementID)
	{
		GlitchDebug.Log ("Upsight: preload Content Request Loaded, " + placementID, "UPSIGHT");
	}
	
	void contentPreloadFailed(string placementID, string error)
	{
		GlitchDebug.Log ("Upsight: preload Content Request Failed, " + placementID, "UPSIGHT");
		this.playingVideo = false;
		if(this.queueFreewheel)
		{
			FreewheelController.Instance.ShowAds();
			this.queueFreewheel = false;
		}
		DoFirstTransition();


	}

	void contentWillDisplay(string placementID)
	{
		GlitchDebug.Log ("Upsight: Content Will Display, " + placementID, "UPSIGHT");
	}

	void contentDismissed(string placementID)
	{
		GlitchDebug.Log ("Upsight: Content Dismissed, " + placementID, "UPSIGHT");
		this.playingVideo = false;
		if(this.queueFreewheel)
		{
			FreewheelController.Instance.ShowAds();
			this.queueFreewheel = false;
		}

		DoFirstTransition();
	}

	/// <summary>
	/// Runs at most once: queueMusicStart is cleared on the first call.
	/// </summary>
	void DoFirstTransition()
	{
		if(queueMusicStart)
		{
			queueMusicStart = false;
			MusicManager.Instance.PlayMusicForGameId(-1);
			if(queueFadeInTitleCard)
			{
				queueFadeInTitleCard = false;
				// The title card fades in only on the first scene.
				if(Application.loadedLevel == 0)
				{
					TitleCardScript titlecard = FindObjectOfType<TitleCardScript>();
					if(titlecard != null)
					{
						titlecard.FadeIn();
					}
				}
			}
		}
	}

	void OnLevelWasLoaded(int level)
	{
		if(onLevelWasLoadedQueuedPlacement)
		{
			DoPlacement(UpsightPlacement.game_menu);
			onLevelWasLoadedQueuedPlacement = false;
		}
	}
}
