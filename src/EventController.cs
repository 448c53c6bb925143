/*
 * Holds the mini-game callbacks in a singleton that is created on first access; GameController
 * invokes them on entering the ingame state and on pause.
 */
using UnityEngine;

/// <summary>
/// The mini-game events: started, paused and finished.
/// </summary>
public class EventController : MonoBehaviour {

	private static EventController _instance;
	public static EventController Instance
	{
		get{
			if(_instance == null)
			{
				var go = new GameObject("EventController");
				_instance = go.AddComponent<EventController>();
			}
			return _instance;
		}
	}

	public static bool IsInstantiated() {
		return _instance != null;
	}

	public System.Action OnMiniGameStarted;
	public System.Action<bool> OnMiniGamePaused;
	public System.Action<int, int> OnMiniGameFinished;

	void Awake(){
		if (_instance == null)
		{
			_instance = this;
			// The first instance survives scene loads, and any later copy destroys its own object.
			DontDestroyOnLoad(this);
		}
		else if (this != _instance)
			Destroy (gameObject);
	}
}
