// Stand-in for the Unity engine's player loop, Time and coroutines (UnityEngine); EngineLoop is the host's entry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static int pendingLevel = -1;
		internal static event Action Resetting;
		// Per-frame hook for other stand-ins (network messages), run before Start and Update.
		internal static event Action Frame;
		static Dictionary<Type, int> orders = new Dictionary<Type, int>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static void Step(float deltaTime = 1f / 60f)
		{
			Time.Advance(deltaTime);
			Input.NewFrame();
			if (Frame != null) Frame();
			// Unity's FixedUpdate, OnGUI and physics callbacks are never called in this step.
			List<MonoBehaviour> list = Behaviours();
			foreach (MonoBehaviour mb in list)
				if (mb.enableCalled && !mb.destroyed && !mb.started)
				{
					mb.started = true;
					Call(mb, "Start", null);
				}
			foreach (MonoBehaviour mb in list)
				if (mb.enableCalled && !mb.destroyed && mb.started) Call(mb, "Update", null);
			RunCoroutines(false);
			foreach (MonoBehaviour mb in list)
				if (mb.enableCalled && !mb.destroyed && mb.started) Call(mb, "LateUpdate", null);
			RunCoroutines(true);
			while (pendingDestroy.Count > 0)
			{
				Object[] dead = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in dead) DestroyNow(o);
			}
			if (pendingLevel >= 0) LoadLevel();
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds * 60f - 0.001f);
			for (int i = 0; i < frames; i++) Step();
		}

		public static void Reset()
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			pendingLevel = -1;
			Application.loadedLevel = 0;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Forget();
			Resources.cache.Clear();
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			if (Resetting != null) Resetting();
		}

		// Sends a message by name to every script of every active object (OnLevelWasLoaded, OnApplicationPause...).
		internal static void Broadcast(string message, object arg = null)
		{
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour && !c.destroyed) Call(c, message, arg);
		}

		static void LoadLevel()
		{
			int level = pendingLevel;
			pendingLevel = -1;
			foreach (GameObject g in objects.ToArray())
				if (g.transform.parentTr == null && !g.keepOnLoad && !g.IsTemplate && (g.hideFlags & HideFlags.DontSave) != HideFlags.DontSave) DestroyNow(g);
			Application.loadedLevel = level;
			Broadcast("OnLevelWasLoaded", level);
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in objects)
				if (g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			list.Sort((a, b) => Order(a.GetType()) != Order(b.GetType()) ? Order(a.GetType()).CompareTo(Order(b.GetType())) : a.id.CompareTo(b.id));
			return list;
		}

		// The optional ScriptOrderAttribute of a class (defined by the game): lower runs first.
		static int Order(Type t)
		{
			int order;
			if (orders.TryGetValue(t, out order)) return order;
			foreach (object a in t.GetCustomAttributes(true))
			{
				if (a.GetType().Name != "ScriptOrderAttribute") continue;
				foreach (FieldInfo f in a.GetType().GetFields())
					if (f.FieldType == typeof(int)) { order = (int)f.GetValue(a); break; }
				if (order == 0)
					foreach (PropertyInfo p in a.GetType().GetProperties())
						if (p.PropertyType == typeof(int)) { order = (int)p.GetValue(a); break; }
			}
			orders[t] = order;
			return order;
		}

		// Runs Awake and OnEnable or OnDisable as the behaviour's object and enabled flag now ask.
		internal static void UpdateState(MonoBehaviour mb)
		{
			bool active = mb.go.activeInHierarchy && !mb.destroyed;
			if (active && !mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake", null);
			}
			if (mb.destroyed || mb.go.destroyed) return;
			bool on = active && mb.enabled;
			if (on && !mb.enableCalled)
			{
				mb.enableCalled = true;
				Call(mb, "OnEnable", null);
			}
			else if (!on && mb.enableCalled)
			{
				mb.enableCalled = false;
				Call(mb, "OnDisable", null);
			}
			if (!mb.go.activeInHierarchy) StopCoroutines(mb);
		}

		internal static void Refresh(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && !g.destroyed) UpdateState((MonoBehaviour)c);
			foreach (Transform child in g.transform.children.ToArray()) Refresh(child.go);
		}

		internal static void DestroyNow(Object o)
		{
			// Destroying a Transform component does nothing here, with no message, where Unity
			// logs an error and keeps the component.
			if (o == null || o.dying) return;
			o.dying = true;
			GameObject g = o as GameObject;
			Component comp = o as Component;
			if (g != null)
			{
				List<GameObject> all = new List<GameObject>();
				Hierarchy(g, all);
				foreach (GameObject h in all) h.dying = true;
				foreach (GameObject h in all)
					foreach (Component c in h.components.ToArray()) Disable(c);
				foreach (GameObject h in all)
					foreach (Component c in h.components.ToArray())
						if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Call(c, "OnDestroy", null);
				foreach (GameObject h in all)
				{
					foreach (Component c in h.components) Kill(c);
					h.destroyed = true;
					objects.Remove(h);
				}
				if (g.transform.parentTr != null) g.transform.parentTr.children.Remove(g.transform);
			}
			else if (comp != null && !(comp is Transform))
			{
				Disable(comp);
				if (comp is MonoBehaviour && ((MonoBehaviour)comp).awoken) Call(comp, "OnDestroy", null);
				comp.go.components.Remove(comp);
				Kill(comp);
			}
			else if (comp == null) o.destroyed = true;
		}

		static void Hierarchy(GameObject g, List<GameObject> all)
		{
			all.Add(g);
			foreach (Transform child in g.transform.children) Hierarchy(child.go, all);
		}

		static void Disable(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || !mb.enableCalled) return;
			mb.enableCalled = false;
			Call(mb, "OnDisable", null);
		}

		static void Kill(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
		}

		// Calls a message by name, public or not, with the argument if the method takes one; false if there is none.
		internal static bool Call(object target, string name, object arg)
		{
			MethodInfo m = Method(target.GetType(), name);
			if (m == null) return false;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1)
					args = new object[] { arg != null || !ps[0].ParameterType.IsValueType ? arg : Activator.CreateInstance(ps[0].ParameterType) };
				IEnumerator routine = m.Invoke(target, args) as IEnumerator;
				if (routine != null && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static object Invoke(object target, string name)
		{
			MethodInfo m = Method(target.GetType(), name);
			if (m == null) throw new MissingMethodException(target.GetType().Name, name);
			return m.Invoke(target, null);
		}

		static MethodInfo Method(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length == 0)) found = m;
			methods[key] = found;
			return found;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.routine = routine;
			co.method = method;
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == (object)owner) c.done = true;
		}

		// Runs a coroutine to its next yield and notes what it waits for.
		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				bool more;
				try { more = co.routine.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; }
				if (co.done) return;
				if (!more)
				{
					co.done = true;
					Coroutine parent = co.parent;
					if (parent != null && parent.wait == co && !parent.done)
					{
						parent.wait = null;
						Advance(parent);
					}
					return;
				}
				object y = co.routine.Current;
				if (y is IEnumerator) y = StartCoroutine(co.owner, (IEnumerator)y, null);
				Coroutine child = y as Coroutine;
				if (child != null && child.done) continue;
				if (child != null) child.parent = co;
				co.wait = y;
				co.frame = Time.frameCount;
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null) co.resumeAt = Time.time + w.seconds;
				return;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.owner.destroyed) continue;
				object w = co.wait;
				bool ready;
				if (endOfFrame || w is WaitForEndOfFrame) ready = endOfFrame && w is WaitForEndOfFrame;
				else if (w is WaitForSeconds) ready = Time.time >= co.resumeAt;
				else if (w is WWW) ready = ((WWW)w).Wait();
				else if (w is Coroutine) ready = ((Coroutine)w).done;
				else ready = co.frame < Time.frameCount;
				if (!ready) continue;
				co.wait = null;
				Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal object wait;
		internal int frame;
		internal double resumeAt;
		internal Coroutine parent;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public static class Time
	{
		static double now, unscaledNow;
		static float scale = 1f;

		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get { return (float)now; } }
		public static float unscaledTime { get { return (float)unscaledNow; } }
		/// <summary>
		/// Unity reads this from the real clock; here it is the sum of the unscaled step lengths,
		/// so it stands still between Step calls.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)unscaledNow; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return scale; } set { scale = value; } }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			// No maximumDeltaTime cap is applied, unlike Unity, so one long step moves time and
			// WaitForSeconds by the full amount.
			deltaTime = dt * scale;
			now += deltaTime;
			unscaledNow += dt;
		}

		internal static void Reset()
		{
			now = unscaledNow = 0;
			deltaTime = unscaledDeltaTime = 0f;
			frameCount = 0;
			scale = 1f;
		}
	}
}
