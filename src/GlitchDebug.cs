using UnityEngine;

/// <summary>
/// The game's log: every line is tagged with its channel.
/// </summary>
public static class GlitchDebug {

	public static void Log(string message, string channel) {
		Debug.Log("[" + channel + "] " + message);
	}
}
