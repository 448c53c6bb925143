/*
 * Subclass of MiniGameGUIControl that adds only an empty public constructor.
 */
using UnityEngine;
using SmartLocalization;

public class JudoGUI : MiniGameGUIControl {

	public JudoGUI () {}
}
