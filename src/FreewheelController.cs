/*
 * Singleton that drives video ads through the FreeWheel plugin and coordinates with
 * UpsightController so the two do not play over each other. Start initialises the plugin once and
 * requests a loading-placement ad, flagged to play as soon as it is ready. RequestAds sets the
 * server section, ShowAds plays a loaded slot or requests one, and plugin events arrive as strings
 * in onFreeWheelMessage. While an ad shows, every enabled camera and canvas is turned off and
 * sound is muted, and all of this is restored when the ad ends or fails. Each controller sets the
 * other's queue flag while it is busy, and the busy side starts the queued ad when it finishes.
 */
using UnityEngine;
using System.Collections.Generic;

[ScriptOrder(100)]
public class FreewheelController : MonoBehaviour {
	const string serverURL = "bea4.v.fwmrm.net";
	const string profileID = "put your profile id here";
	const int prod_networkID = 0;
	const string assetID = "";
	const string siteSection = "cn.com_mobile_android_webarebears_freefurall";
	const string siteSectionLoading = "cn.com_mobile_android_webarebears_freefurall_loading";

	const string test_serverURL = "http://demo.v.fwmrm.net";
	const string test_profileID = "fw_tutorial_android";
	const int test_networkID = 42015;
	const string test_assetID = "fw_simple_tutorial_asset";
	const string test_siteSection = "fw_tutorial_android";

	static FreewheelController _instance;
	/// <summary>
	/// Creates a FreewheelManager GameObject on first use if none exists; Awake then keeps it alive
	/// across scene loads.
	/// </summary>
	public static FreewheelController Instance
	{
		get{
			if(_instance == null)
			{
				var go = new GameObject("FreewheelManager");
				_instance = go.AddComponent<FreewheelController>();
			}
			return _instance;
		}
	}

	void Awake(){
		//Check if instance already exists
		if (_instance == null)
		{
			_instance = this;
			//Sets this to not be destroyed when reloading scenes
			DontDestroyOnLoad(this);
		}
		else if (this != _instance)
			//If it already exists and it's not this then destroy this. Enforces the singleton pattern
			Destroy (gameObject);
	}
	/// <summary>
	/// Static, so plugin setup and the first loading request happen once per process.
	/// </summary>
	static bool initialized = false;
	// Use this for initialization
	void Start () {
		if(!initialized)
		{
			GlitchDebug.Log("Initializing Freewheel", "FREEWHEEL");
			// The plugin is given this object's name and the callback method name, so renaming
			// either stops messages from reaching onFreeWheelMessage.
			FreeWheel.Init(gameObject.name, "onFreeWheelMessage"); 
			RequestAds(FreewheelPlacement.loading, true);
			initialized = true;
		}
	}
	
	/// <summary>
	/// Set elsewhere to play an ad after the next scene load; OnLevelWasLoaded clears it and calls
	/// ShowAds.
	/// </summary>
	public static bool queuedShow = false;
	/// <summary>
	/// Set only when this controller muted the game for an ad, so the end handler knows to call
	/// MuteSound again.
	/// </summary>
	bool queueUnMute = false;
	/// <summary>
	/// True from SLOT_LOADED until the slot is shown or the ad ends or fails; while it is true,
	/// RequestAds sends no new request.
	/// </summary>
	private bool videoReady = false;
	private bool playWhenReady;

	public bool overrideDisable;
	public bool queueUpsight;
	public bool playingVideo;
	private bool startedVideo;
	
	public void RequestAds(FreewheelPlacement type, bool playWhenReady)
	{
		if(overrideDisable)
			return;


		// The flags are updated even when a slot is already loaded, so a later SLOT_LOADED or
		// ShowAds acts on the newest request.
		this.playWhenReady = playWhenReady;

		playingVideo = playWhenReady;

		GlitchDebug.Log("FREEWHEEL: request ads", "FREEWHEEL");

		if(!videoReady)
		{
			// prod
			switch(type)
			{
			// The loading and in-play placements differ only in site section.
			case FreewheelPlacement.loading:
				FreeWheel.SetServerInfo(serverURL, prod_networkID, profileID, siteSectionLoading, assetID);
				break;
			case FreewheelPlacement.play:
				FreeWheel.SetServerInfo(serverURL, prod_networkID, profileID, siteSection, assetID);
				break;
			}
			FreeWheel.RequestAds();
		}
	}

	public void RequestTestAds()
	{
		FreeWheel.SetServerInfo(test_serverURL, test_networkID, test_profileID, test_siteSection, test_assetID);
		this.playWhenReady = true;
		FreeWheel.RequestAds();
	}
	
	public void ShowAds()
	{
		if(overrideDisable)
			return;
		if(videoReady)
		{
			// While an Upsight ad plays, the show is handed to UpsightController, whose dismiss
			// and failure handlers call ShowAds again.
			if(UpsightController.Instance.playingVideo)
			{
				GlitchDebug.Log("FREEWHEEL: SHOW ADS, queueing", "FREEWHEEL");
				UpsightController.Instance.queueFreewheel = true;
			}
			// A slot the SDK cannot play yet is kept, and sound is left as it is, for a later call.
			else if (FreeWheel.IsReadyToPlayAds())
			{
				GlitchDebug.Log("FREEWHEEL: SHOW ADS, playing", "FREEWHEEL");
				// Mutes only if sound is on, and remembers doing so; a player who had already
				// muted stays muted afterwards.
				if(!GameController.Instance.IsMute())
				{
					GameController.Instance.MuteSound();
					queueUnMute = true;
				}
				playWhenReady = false;
				// With videoReady cleared, the next ShowAds requests a fresh slot instead of
				// reusing this one.
				videoReady = false;
				FreeWheel.ShowAds();
			}
		}
		else
		{
			// No slot is loaded yet, so this requests the play placement with playWhenReady set;
			// SLOT_LOADED will then call ShowAds.
			RequestAds(FreewheelPlacement.play, true);
		}
	}

	/// <summary>
	/// Cameras and canvases turned off for the current ad; null when none are held.
	/// </summary>
	private List<Camera> disabledCameraList;
	private List<Canvas> disabledCanvasList;

	public void onFreeWheelMessage(string msg)
	{
		if (msg.Equals("SLOT_LOADED"))
		{
			GlitchDebug.Log ("FREEWHEEL: Slot Loaded", "FREEWHEEL");
			videoReady = true;
			// A slot requested with playWhenReady plays at once; otherwise it waits for a ShowAds
			// call.
			if(playWhenReady)
				ShowAds();
			
		}
		else if (msg.Equals("SHOW_STARTED"))
		{
			GlitchDebug.Log ("FREEWHEEL: Show Started", "FREEWHEEL");


			// A second SHOW_STARTED during one ad is ignored; running the loop again would find
			// everything already off and replace the lists with empty ones, losing what must be
			// restored.
			if(startedVideo)
			{
				GlitchDebug.Log ("FREEWHEEL: Skipping, still playing.", "warning");
				return;
			}


			startedVideo = true;
			disabledCameraList = new List<Camera>();
			disabledCanvasList = new List<Canvas>();
			// Only enabled cameras are recorded, so ones that were already off stay off after the
			// ad.
			Camera[] cameras = FindObjectsOfType<Camera>();
			foreach(Camera camera in cameras)
			{
				if(camera.enabled)
				{
					disabledCameraList.Add(camera);
					camera.enabled = false;
				}
			}
			Canvas[] canvases = FindObjectsOfType<Canvas>();
			foreach(Canvas canvas in canvases)
			{
				if(canvas.enabled)
				{
					disabledCanvasList.Add(canvas);
					canvas.enabled = false;
				}
			}
			playingVideo = true;
		}
		else if (msg.Equals("SHOW_ENDED") || msg.Equals("REQUEST_FAILED") || msg.Equals("ERROR"))
		{
			// Portrait orientation is forced on every end or failure message.
			Screen.orientation = ScreenOrientation.Portrait;
			GlitchDebug.Log ("FREEWHEEL: ended or failed : " + msg, "FREEWHEEL");
			if(disabledCameraList != null)
			{
				foreach(Camera camera in disabledCameraList)
				{
					camera.enabled = true;
				}
			}
			if(disabledCanvasList != null)
			{
				foreach(Canvas canvas in disabledCanvasList)
				{
					canvas.enabled = true;
				}
			}
			// Each list is restored once; a later failed request must not turn them on again.
			disabledCameraList = null;
			disabledCanvasList = null;
			playingVideo = false;
			startedVideo = false;
			videoReady = false;
			if(queueUnMute)
			{
				GameController.Instance.MuteSound();
				queueUnMute = false;
			}

			// An Upsight placement queued while this ad ran is shown now.
			if(queueUpsight)
			{
				GlitchDebug.Log("FREEWHEEL: Playing queued upsight ad", "FREEWHEEL");
				UpsightController.Instance.Show();
				queueUpsight = false;
			}


		}
	}

	/// <summary>
	/// Runs after each scene load while this persistent object exists.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if(queuedShow)
		{
			queuedShow = false;
			ShowAds();
		}
	}
}
