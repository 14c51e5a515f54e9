// Stand-in for the DOTween tweening library: tweens run over the stand-in's frames with delay,
// loops, unscaled update, relative and from values, completion and kill callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate void TweenCallback<in T>(T value);

	public enum LoopType { Restart, Yoyo }

	public class Tween
	{
		internal object target;
		internal float duration, delay, elapsed;
		internal int loops = 1, loopsDone;
		internal LoopType loopType;
		internal bool unscaled, relative, from, started, killed;
		internal TweenCallback onComplete, onKill;
		internal Action startup;
		internal Action<float> apply;

		internal void Update(float dt) {
			if (delay > 0) {
				delay -= dt;
				if (delay > 0) return;
				dt = -delay;
			}
			if (!started) { started = true; if (startup != null) startup(); }
			elapsed += dt;
			while (duration > 0 && elapsed >= duration && (loops < 0 || loopsDone + 1 < loops)) {
				elapsed -= duration;
				loopsDone++;
			}
			bool done = loops >= 0 && elapsed >= duration;
			float t = duration <= 0 ? 1 : Math.Min(elapsed / duration, 1);
			if (loopType == LoopType.Yoyo && loopsDone % 2 == 1) t = 1 - t;
			if (apply != null) apply(1 - (1 - t) * (1 - t));
			if (done) {
				DOTween.Remove(this);
				if (onComplete != null) onComplete();
				if (onKill != null) onKill();
			}
		}
	}

	public class Tweener : Tween { }

	public static class TweenSettingsExtensions
	{
		public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
		public static T From<T>(this T t) where T : Tween { t.from = true; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
	}

	public static class DOTween
	{
		static List<Tween> tweens = new List<Tween>();

		internal static T Add<T>(T t) where T : Tween { tweens.Add(t); return t; }
		internal static void Remove(Tween t) { t.killed = true; tweens.Remove(t); }
		internal static void Clear() { tweens.Clear(); }

		/// <summary>
		/// Tweens here advance only when Tick is called, unlike DOTween, which updates its tweens
		/// itself every frame.
		/// </summary>
		internal static void Tick() {
			foreach (Tween t in tweens.ToArray()) {
				if (t.killed) continue;
				var o = t.target as UnityEngine.Object;
				if (!ReferenceEquals(o, null) && o == null) { Remove(t); continue; }
				t.Update(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
			}
		}

		public static int Kill(object targetOrId) {
			int n = 0;
			foreach (Tween t in tweens.ToArray())
				if (Equals(t.target, targetOrId)) {
					Remove(t);
					if (t.onKill != null) t.onKill();
					n++;
				}
			return n;
		}

		public static List<Tween> TweensByTarget(object target) {
			List<Tween> list = tweens.FindAll(t => Equals(t.target, target));
			return list.Count == 0 ? null : list;
		}

		/// A tween of a value from its current state to an end value, honouring relative and from.
		internal static Tweener To<V>(Func<V> get, Action<V> set, V end, float duration, Func<V, V, V> add, Func<V, V, float, V> lerp) {
			var tw = new Tweener { duration = duration };
			V a = default(V), b = default(V);
			tw.startup = delegate {
				V cur = get();
				V other = tw.relative ? add(cur, end) : end;
				if (tw.from) { a = other; b = cur; } else { a = cur; b = other; }
			};
			tw.apply = f => set(lerp(a, b, f));
			return Add(tw);
		}
	}

	public static class DOVirtual
	{
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) {
			return DOTween.Add(new Tween { delay = delay, unscaled = ignoreTimeScale, onComplete = callback });
		}

		public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) {
			var tw = new Tweener { duration = duration };
			tw.apply = f => onVirtualUpdate(from + (to - from) * f);
			return DOTween.Add(tw);
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) {
			return DOTween.To(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y),
				endValue, duration, (a, b) => a + b, (a, b, f) => a + (b - a) * f).SetTarget(target);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
			return DOTween.To(() => target.localScale, v => target.localScale = v,
				endValue, duration, (a, b) => a + b, (a, b, f) => a + (b - a) * f).SetTarget(target);
		}

		/// Moves the camera by random offsets that fade out, then puts it back.
		public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato, float randomness) {
			var tw = new Tweener { duration = duration };
			Vector3 origin = Vector3.zero;
			tw.startup = () => origin = target.transform.localPosition;
			tw.apply = f => {
				float s = f >= 1 ? 0 : strength * (1 - f);
				target.transform.localPosition = origin + new Vector3(UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s), 0);
			};
			return DOTween.Add(tw).SetTarget(target);
		}
	}
}
