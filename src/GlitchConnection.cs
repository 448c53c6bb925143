/// <summary>
/// A change of the lobby connection; an event with no Type set reports success.
/// </summary>
public class GlitchConnectionEvent {

	public enum GlitchConnectionEventType {
		Established,
		ConnectionToMasterServerFailed,
		UnableToHostGame,
		UnableToJoinGame,
		ConnectionLost
	}

	public GlitchConnectionEventType Type;
}

/// <summary>
/// A message received from a peer.
/// </summary>
public class GlitchData {
	public string Data;
	public string PeerID;
}

public class GlitchPeer {
	public string PeerID;
}
