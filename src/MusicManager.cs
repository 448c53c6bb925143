/*
 * Keeps one looping music player across scenes and plays the track listed for a game id. Instance
 * makes a bare object when none exists, and Awake destroys any later copy.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays each game's music, looped; game id -1 is the menu.
/// </summary>
public class MusicManager : MonoBehaviour {

	static MusicManager _instance;
	public static MusicManager Instance
	{
		get{
			if(_instance == null)
			{
				var go = new GameObject("MusicManager");
				_instance = go.AddComponent<MusicManager>();
			}
			return _instance;
		}
	}

	public List<GameMusic> musicForGames = new List<GameMusic>();

	void Awake(){
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(this);
		}
		else if (this != _instance)
			Destroy (gameObject);
	}

	public void PlayMusicForGameId(int gameId) {
		// Find returns the first match, so with duplicate ids the earlier entry plays; an id with
		// no entry only logs, and the music already playing goes on.
		GameMusic music = musicForGames.Find(x => x.gameId == gameId);
		if (music == null) {
			GlitchDebug.Log("No music for game " + gameId, "AUDIO");
			return;
		}
		// The AudioSource is added on first use and reused after, so each call replaces the clip
		// that was playing.
		AudioSource source = GetComponent<AudioSource>();
		if (source == null) {
			source = gameObject.AddComponent<AudioSource>();
		}
		source.clip = music.clip;
		source.loop = true;
		source.Play();
		GlitchDebug.Log("Playing music " + music.clip.name + " for game " + gameId, "AUDIO");
	}
}

[System.Serializable]
public class GameMusic {
	public int gameId;
	public AudioClip clip;
}
