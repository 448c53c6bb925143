// Stand-in for the Unity engine's Input, Touch, KeyCode and Screen (UnityEngine); Set* are the host's setters.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), frameHeld = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static Vector3 mouse;
		static bool mouseHeld, frameMouse;
		static Vector2[] touchPositions = new Vector2[0], lastPositions = new Vector2[0];
		static Touch[] frameTouches = new Touch[0];

		public static void SetKey(KeyCode key, bool isHeld)
		{
			if (isHeld) held.Add(key);
			else held.Remove(key);
		}
		public static void SetMouse(Vector3 position, bool buttonHeld)
		{
			mouse = position;
			mouseHeld = buttonHeld;
		}
		public static void SetTouches(params Vector2[] positions) { touchPositions = (Vector2[])positions.Clone(); }

		internal static void NewFrame()
		{
			down = new HashSet<KeyCode>(held);
			down.ExceptWith(frameHeld);
			frameHeld = new HashSet<KeyCode>(held);
			frameMouse = mouseHeld;
			frameTouches = new Touch[touchPositions.Length];
			// A finger lifted since the last frame just drops out here, with no Ended phase as
			// Unity reports.
			for (int i = 0; i < touchPositions.Length; i++)
			{
				Touch t = new Touch();
				t.fingerId = i;
				t.position = touchPositions[i];
				t.phase = i >= lastPositions.Length ? TouchPhase.Began : t.position == lastPositions[i] ? TouchPhase.Stationary : TouchPhase.Moved;
				frameTouches[i] = t;
			}
			lastPositions = touchPositions;
		}

		internal static void Reset()
		{
			held.Clear();
			frameHeld.Clear();
			down.Clear();
			mouse = Vector3.zero;
			mouseHeld = frameMouse = false;
			touchPositions = lastPositions = new Vector2[0];
			frameTouches = new Touch[0];
		}

		public static bool GetKey(KeyCode key) { return frameHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// <summary>
		/// Only button 0 is known here; Unity also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && frameMouse; }
		public static Vector3 mousePosition { get { return mouse; } }
		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323
	}

	public static class Screen
	{
		/// <summary>
		/// The host can set this here; in Unity the screen size is read-only.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }
}
