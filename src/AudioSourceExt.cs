/*
 * Pairs a Unity AudioSource with an AudioState; the constructor sets only the source, so state
 * starts at its default.
 */
using UnityEngine;

public class AudioSourceExt {

	public AudioSource source;
	public AudioState state;

	public AudioSourceExt(AudioSource source)
	{
		this.source = source;
	}
}
