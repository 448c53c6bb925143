/*
 * Plays named clips from the inspector list, each on its own AudioSource that is created on first
 * use and reused after. Play starts a source or fires a one-shot. FadeInClip and FadeOutClip only
 * mark a source and store a duration. Update then moves the source's volume by deltaTime over that
 * duration each frame, and stops it when a fade-out reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The mini-game's sounds, by clip name, each on its own AudioSource; fades run in Update.
/// </summary>
public class MiniGameAudioControl : MonoBehaviour {

	public List<AudioClip> clips = new List<AudioClip>();

	private Dictionary<string, AudioSourceExt> sources = new Dictionary<string, AudioSourceExt>();
	private Dictionary<string, float> fadeTimes = new Dictionary<string, float>();

	AudioSourceExt GetSource (string clipName) {
		AudioSourceExt ext;
		if (!sources.TryGetValue(clipName, out ext)) {
			AudioClip clip = clips.Find(x => x.name == clipName);
			if (clip == null) {
				// An unknown name returns null and adds no source, so Play and the fades do
				// nothing for it.
				return null;
			}
			ext = new AudioSourceExt(gameObject.AddComponent<AudioSource>());
			ext.source.clip = clip;
			sources.Add(clipName, ext);
		}
		return ext;
	}

	public void Play (string clipName, bool loop, float pitch, bool oneShot = false, float volume = 1f) {
		AudioSourceExt ext = GetSource(clipName);
		if (ext == null) {
			return;
		}
		ext.source.pitch = pitch;
		if (oneShot) {
			// A one-shot leaves the source's loop, volume and state as they were.
			ext.source.PlayOneShot(ext.source.clip, volume);
			return;
		}
		ext.source.loop = loop;
		// A source that is already playing keeps its volume and position; only its pitch and loop
		// change.
		if (!ext.source.isPlaying) {
			ext.source.volume = volume;
			ext.source.Play();
			ext.state = AudioState.Playing;
		}
	}

	public void FadeInClip (string clipName, float time) {
		Fade(clipName, time, AudioState.FadingIn);
	}

	public void FadeOutClip (string clipName, float time) {
		Fade(clipName, time, AudioState.FadingOut);
	}

	void Fade (string clipName, float time, AudioState state) {
		AudioSourceExt ext;
		// A Stopped source, or a name with no source yet, ignores the request.
		if (sources.TryGetValue(clipName, out ext) && ext.state != AudioState.Stopped) {
			ext.state = state;
			fadeTimes[clipName] = time;
		}
	}

	void Update () {
		foreach (KeyValuePair<string, AudioSourceExt> entry in sources) {
			AudioSourceExt ext = entry.Value;
			// For example, a 2-second fade at 60 frames per second moves the volume by about
			// 0.0083 each frame; a zero or missing time gives a step of 1, so the fade finishes in
			// one frame.
			float step = fadeTimes.ContainsKey(entry.Key) && fadeTimes[entry.Key] > 0f ? Time.deltaTime / fadeTimes[entry.Key] : 1f;
			if (ext.state == AudioState.FadingIn) {
				ext.source.volume = Mathf.Min(1f, ext.source.volume + step);
				if (ext.source.volume >= 1f) {
					ext.state = AudioState.Playing;
				}
			}
			else if (ext.state == AudioState.FadingOut) {
				ext.source.volume = Mathf.Max(0f, ext.source.volume - step);
				if (ext.source.volume <= 0f) {
					ext.source.Stop();
					ext.state = AudioState.Stopped;
				}
			}
		}
	}
}
