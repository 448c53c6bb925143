/*
 * Keeps one sound player across scenes and plays a listed clip once by name; Instance makes a bare
 * object when none exists, and Awake destroys later copies.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the menu's sound effects once, by clip name.
/// </summary>
public class SystemAudioController : MonoBehaviour {

	static SystemAudioController _instance;
	public static SystemAudioController Instance
	{
		get{
			if(_instance == null)
			{
				var go = new GameObject("SystemAudioController");
				_instance = go.AddComponent<SystemAudioController>();
			}
			return _instance;
		}
	}

	public List<AudioClip> clips = new List<AudioClip>();

	void Awake(){
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(this);
		}
		else if (this != _instance)
			Destroy (gameObject);
	}

	public void PlayOneShot(string clipName) {
		// Matches the clip asset's name, first match winning; an unknown name logs and plays
		// nothing.
		AudioClip clip = clips.Find(x => x.name == clipName);
		if (clip == null) {
			GlitchDebug.Log("No sound " + clipName, "AUDIO");
			return;
		}
		AudioSource source = GetComponent<AudioSource>();
		if (source == null) {
			source = gameObject.AddComponent<AudioSource>();
		}
		// PlayOneShot lets sounds overlap on the one source without changing its clip.
		source.PlayOneShot(clip);
	}
}
