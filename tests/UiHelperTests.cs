/*
 * Tests small UI helpers. ButtonRespondToEscape clicks once per Escape press, skips
 * non-interactable buttons, and an active override button takes Escape from the others.
 * CurvedProgressBar fills its image to a sixth of its own amount, and ToggleButton switches
 * colour. TouchFollowers keeps one follower per touch and parks released ones, and GameObjectTools
 * finds components under inactive children. Escape and touches are fed through the test Input,
 * with EngineLoop.Step advancing frames.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiHelperTests : EngineTest {

	/// <summary>
	/// xUnit makes a new instance for each test, so these counters start at zero every time.
	/// </summary>
	int clicks, disabledClicks, popupClicks;

	static Button EscapeButton(string name, bool active, bool overrideOthers) {
		GameObject go = new GameObject(name);
		go.SetActive(active);
		Button button = go.AddComponent<Button>();
		// overrideOthers is set while the object may still be inactive, and every button ends up
		// active.
		go.AddComponent<ButtonRespondToEscape>().overrideOthers = overrideOthers;
		go.SetActive(true);
		return button;
	}

	/// <summary>
	/// Holds Escape for the given number of frames, then releases it for one frame.
	/// </summary>
	static void PressEscape(int framesHeld) {
		Input.SetKey(KeyCode.Escape, true);
		for (int i = 0; i < framesHeld; i++) {
			EngineLoop.Step();
		}
		Input.SetKey(KeyCode.Escape, false);
		EngineLoop.Step();
	}

	[Fact]
	public void OneEscapePressClicksAnInteractableButtonOnce() {
		Button back = EscapeButton("Back", true, false);
		back.onClick.AddListener(() => clicks++);
		Button greyed = EscapeButton("Greyed", true, false);
		greyed.interactable = false;
		greyed.onClick.AddListener(() => disabledClicks++);
		EngineLoop.Step();

		// Five held frames still give a single click.
		PressEscape(5);
		Assert.Equal(1, clicks);
		PressEscape(1);
		Assert.Equal(2, clicks);
		// The non-interactable button never receives a click.
		Assert.Equal(0, disabledClicks);
	}

	[Fact]
	public void AnOverrideButtonSwitchesTheOthersEscapeOnAndOff() {
		Button back = EscapeButton("Back", true, false);
		back.onClick.AddListener(() => clicks++);
		Button popup = EscapeButton("PopupClose", false, true);
		popup.onClick.AddListener(() => popupClicks++);
		popup.gameObject.SetActive(false);
		EngineLoop.Step();

		PressEscape(1);
		Assert.Equal(1, clicks);
		popup.gameObject.SetActive(true);
		// While the override button is active, Escape clicks only it.
		PressEscape(1);
		Assert.Equal(1, clicks);
		Assert.Equal(1, popupClicks);
		popup.gameObject.SetActive(false);
		// Once the override button is hidden again, the back button responds.
		PressEscape(1);
		Assert.Equal(2, clicks);
	}

	[Fact]
	public void CurvedBarFillsASixthAndToggleButtonSwitchesColour() {
		CurvedProgressBar bar = ((GameObject)Object.Instantiate(Resources.Load("CurvedBar"))).GetComponent<CurvedProgressBar>();
		Image fill = bar.GetComponentInChildren<Image>();
		bar.fillAmount = 1f;
		EngineLoop.Step();
		// A fill of 1 gives the image a sixth, and 0.5 gives a twelfth, compared to five decimals.
		Assert.Equal(1f / 6f, fill.fillAmount, 5);
		bar.fillAmount = 0.5f;
		EngineLoop.Step();
		Assert.Equal(1f / 12f, fill.fillAmount, 5);

		Image image = Make<Image>("Sound", Vector3.zero);
		ToggleButton toggle = image.gameObject.AddComponent<ToggleButton>();
		toggle.MyButton = image.gameObject.AddComponent<Button>();
		toggle.MyButton.onClick.AddListener(toggle.BeenClicked);
		toggle.MyButton.onClick.Invoke();
		// The first click turns the image red and the second turns it white again.
		Assert.Equal(Color.red, image.color);
		toggle.MyButton.onClick.Invoke();
		Assert.Equal(Color.white, image.color);
	}

	[Fact]
	public void TouchFollowersMakeOneFollowerPerTouchAndParkIt() {
		Camera cam = Make<Camera>("UICamera", new Vector3(0, 0, -10));
		TouchFollowers followers = Make<TouchFollowers>("Followers", Vector3.zero);
		followers.listenCamera = cam;
		followers.MouseFollowerPrefab = (GameObject)Resources.Load("TouchFollower");
		Vector2 a = new Vector2(100, 200), b = new Vector2(900, 1500);
		// Two touches and two frames before any positions are read.
		Input.SetTouches(a, b);
		EngineLoop.Step();
		EngineLoop.Step();

		Assert.Equal(2, followers.transform.childCount);
		Transform second = followers.transform.GetChild(1);
		// The second follower follows touch index 1.
		Assert.Equal(1, second.GetComponent<TouchFollow>().touchID);
		// The follower sits on the touch's world point with z flattened to 0.
		Assert.Equal(cam.ScreenToWorldPoint(b).withZ(0), second.position);

		Input.SetTouches(a);
		EngineLoop.Step();
		// When its touch lifts, the follower is parked at the world point of screen (-1, -1) with
		// its trail off, while the first follower stays on its touch.
		Assert.Equal(cam.ScreenToWorldPoint(new Vector2(-1, -1)), second.position);
		Assert.False(second.GetComponentInChildren<TrailRenderer>().enabled);
		Assert.Equal(cam.ScreenToWorldPoint(a).withZ(0), followers.transform.GetChild(0).position);
		Input.SetTouches(a, b);
		EngineLoop.Step();
		// A returning second touch reuses the parked follower instead of adding a third.
		Assert.Equal(2, followers.transform.childCount);
	}

	[Fact]
	public void GameObjectToolsFindsAComponentOnAnInactiveChild() {
		GameObject root = new GameObject("Panel");
		GameObject hidden = new GameObject("Hidden");
		hidden.transform.parent = root.transform;
		Text label = Make<Text>("Label", Vector3.zero, hidden.transform);
		hidden.SetActive(false);

		// Unity's own GetComponentInChildren skips the inactive child; GameObjectTools' version
		// finds it.
		Assert.Null(root.GetComponentInChildren<Text>());
		Assert.Same(label, GameObjectTools.GetComponentInChildren<Text>(root));
	}
}
