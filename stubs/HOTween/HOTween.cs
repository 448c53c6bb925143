// Stand-in for the HOTween tweening library (Holoville.HOTween): tweens fields and properties, stepped by the engine loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween {
	public enum EaseType { Linear, EaseInOutQuart, EaseInExpo }
	public enum LoopType { YoyoInverse }
	public enum UpdateType { Update, TimeScaleIndependentUpdate }

	public static class HOTween {
		static HOTweenRunner runner;

		public static Tweener To (object target, float duration, TweenParms parms) {
			if (runner == null) {
				GameObject go = new GameObject("HOTween");
				go.hideFlags = HideFlags.HideAndDontSave;
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<HOTweenRunner>();
			}
			Tweener tween = new Tweener(target, duration, parms, runner);
			runner.tweens.Add(tween);
			return tween;
		}
	}

	internal class HOTweenRunner : MonoBehaviour {
		internal List<Tweener> tweens = new List<Tweener>();

		void Update () {
			foreach (Tweener tween in tweens.ToArray()) {
				if (tween.Step()) {
					tweens.Remove(tween);
				}
			}
		}
	}

	public class TweenParms {
		internal List<TweenProp> props = new List<TweenProp>();
		internal float delay;
		internal EaseType ease = EaseType.Linear;
		internal int loops = 1;
		internal LoopType loopType;
		internal UpdateType updateType;
		internal Action onStepComplete;
		internal Action onComplete;

		public TweenParms Prop (string propName, object endVal) {
			return Prop(propName, endVal, false);
		}

		public TweenParms Prop (string propName, object endVal, bool isRelative) {
			TweenProp prop = new TweenProp();
			prop.name = propName;
			prop.endValue = endVal;
			prop.relative = isRelative;
			props.Add(prop);
			return this;
		}

		public TweenParms Delay (float delay) {
			this.delay = delay;
			return this;
		}

		public TweenParms Ease (EaseType easeType) {
			ease = easeType;
			return this;
		}

		/// <summary>
		/// HOTween treats a loop count of -1 as endless; this stub ends such a tween at its end
		/// value on its first step after the delay.
		/// </summary>
		public TweenParms Loops (int loops, LoopType loopType) {
			this.loops = loops;
			this.loopType = loopType;
			return this;
		}

		public TweenParms UpdateType (UpdateType updateType) {
			this.updateType = updateType;
			return this;
		}

		public TweenParms OnStepComplete (Action function) {
			onStepComplete = function;
			return this;
		}

		public TweenParms OnComplete (Action function) {
			onComplete = function;
			return this;
		}
	}

	internal class TweenProp {
		internal string name;
		internal object endValue;
		internal bool relative;
		internal Type type;
		internal Func<object> get;
		internal Action<object> set;
		internal float[] from;
		internal float[] to;
	}
}
