// Stand-in for HOTween's running tween (Holoville.HOTween.Tweener).
using System;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween {
	public class Tweener {
		public bool isComplete;

		object target;
		float duration;
		TweenParms parms;
		HOTweenRunner runner;
		float elapsed;
		bool started;
		bool killed;
		int stepsDone;

		internal Tweener (object target, float duration, TweenParms parms, HOTweenRunner runner) {
			this.target = target;
			this.duration = duration;
			this.parms = parms;
			this.runner = runner;
			foreach (TweenProp prop in parms.props) {
				Bind(prop);
			}
			parms.props.RemoveAll(p => p.get == null);
		}

		public void Kill () {
			killed = true;
			runner.tweens.Remove(this);
		}

		// Finds the named field or property, public or not, on the target's type or a base type.
		void Bind (TweenProp prop) {
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = target.GetType(); t != null; t = t.BaseType) {
				PropertyInfo p = t.GetProperty(prop.name, flags);
				if (p != null) {
					prop.type = p.PropertyType;
					prop.get = () => p.GetValue(target);
					prop.set = v => p.SetValue(target, v);
					return;
				}
				FieldInfo f = t.GetField(prop.name, flags);
				if (f != null) {
					prop.type = f.FieldType;
					prop.get = () => f.GetValue(target);
					prop.set = v => f.SetValue(target, v);
					return;
				}
			}
			Debug.Log("HOTween: " + target.GetType().Name + " has no field or property " + prop.name);
		}

		// Advances by one frame; true when the tween is over and can be dropped.
		internal bool Step () {
			if (killed) {
				return true;
			}
			if (target is UnityEngine.Object && (UnityEngine.Object)target == null) {
				return true;
			}
			elapsed += parms.updateType == UpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
			if (elapsed < parms.delay) {
				return false;
			}
			if (!started) {
				started = true;
				foreach (TweenProp prop in parms.props) {
					Begin(prop);
				}
			}
			float played = elapsed - parms.delay;
			int loop = duration > 0f ? (int)(played / duration) : parms.loops;
			// Loops(-1), endless in HOTween, ends the tween on its first step here.
			if (loop >= parms.loops) {
				Apply(parms.loops - 1, 1f);
				while (stepsDone < parms.loops) {
					StepComplete();
				}
				isComplete = true;
				if (parms.onComplete != null) {
					parms.onComplete();
				}
				return true;
			}
			while (stepsDone < loop) {
				StepComplete();
			}
			Apply(loop, (played - loop * duration) / duration);
			return killed;
		}

		void StepComplete () {
			stepsDone++;
			if (parms.onStepComplete != null) {
				parms.onStepComplete();
			}
		}

		void Begin (TweenProp prop) {
			prop.from = ToFloats(prop.get());
			prop.to = ToFloats(prop.endValue);
			for (int i = 0; i < prop.to.Length; i++) {
				if (prop.relative) {
					prop.to[i] += prop.from[i];
				}
				else if (prop.type == typeof(Quaternion)) {
					// Turns the short way round.
					float turn = (prop.to[i] - prop.from[i]) % 360f;
					prop.to[i] = prop.from[i] + (turn > 180f ? turn - 360f : turn < -180f ? turn + 360f : turn);
				}
			}
		}

		// Loops after the first go backwards for YoyoInverse, with the ease inverted.
		void Apply (int loop, float t) {
			float k = loop % 2 == 1 ? 1f - Ease(parms.ease, t) : Ease(parms.ease, t);
			foreach (TweenProp prop in parms.props) {
				float[] v = new float[prop.to.Length];
				for (int i = 0; i < v.Length; i++) {
					v[i] = prop.from[i] + (prop.to[i] - prop.from[i]) * k;
				}
				prop.set(FromFloats(prop.type, v));
			}
		}

		static float Ease (EaseType ease, float t) {
			switch (ease) {
			case EaseType.EaseInOutQuart:
				return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f);
			case EaseType.EaseInExpo:
				return t == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
			default:
				return t;
			}
		}

		static float[] ToFloats (object value) {
			if (value is Color) {
				Color c = (Color)value;
				return new float[] { c.r, c.g, c.b, c.a };
			}
			if (value is Quaternion) {
				value = ((Quaternion)value).eulerAngles;
			}
			if (value is Vector3) {
				Vector3 v = (Vector3)value;
				return new float[] { v.x, v.y, v.z };
			}
			if (value is Vector2) {
				Vector2 v = (Vector2)value;
				return new float[] { v.x, v.y };
			}
			return new float[] { Convert.ToSingle(value) };
		}

		static object FromFloats (Type type, float[] v) {
			if (type == typeof(Color)) {
				return new Color(v[0], v[1], v[2], v[3]);
			}
			if (type == typeof(Quaternion)) {
				return Quaternion.Euler(new Vector3(v[0], v[1], v[2]));
			}
			if (type == typeof(Vector3)) {
				return new Vector3(v[0], v[1], v[2]);
			}
			if (type == typeof(Vector2)) {
				return new Vector2(v[0], v[1]);
			}
			return v[0];
		}
	}
}
