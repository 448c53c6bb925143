using System;

/// <summary>
/// Execution order of a script; lower runs first. The engine reads it for every phase.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ScriptOrderAttribute : Attribute {
	public int order;

	public ScriptOrderAttribute(int order) {
		this.order = order;
	}
}

public enum NoteColor {
	yellow,
	pink
}

/// <summary>
/// A heading shown above a field in the inspector.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class InspectorNoteAttribute : Attribute {
	public string note;
	public NoteColor color;

	public InspectorNoteAttribute(string note, NoteColor color) {
		this.note = note;
		this.color = color;
	}
}

/// <summary>
/// A field of this type draws a line between groups of settings in the inspector.
/// </summary>
[Serializable]
public class Separator {
}

/// <summary>
/// Shows a field in the inspector without letting it be edited.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ReadOnlyAttribute : Attribute {
}
