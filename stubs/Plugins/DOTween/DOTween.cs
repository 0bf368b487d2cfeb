// Stand-in for the DOTween plug-in (DG.Tweening): tweens run over the engine stand-in's simulated time
// (scaled, or unscaled after SetUpdate(true)), set their end value on the target and then call OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
	public enum Ease { Linear, InSine, OutQuad, InBack, OutBack }

	public abstract class Tween {
		internal UnityEngine.Object target;
		internal float duration, elapsed;
		internal Ease ease = Ease.OutQuad;
		internal float overshoot = 1.70158f;
		internal bool unscaled, started, active = true;
		internal Action onComplete;

		internal abstract void Begin();
		internal abstract void Apply(float t);

		// OutQuad is the default ease.
		internal float Eased(float t) {
			float s = overshoot;
			switch (ease) {
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.InBack: return t * t * ((s + 1f) * t - s);
				case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
				default: return 1f - (1f - t) * (1f - t);
			}
		}

		// Advances by dt; true once the tween has finished (completed or its target is gone).
		internal bool Step(float dt) {
			if (!active) return true;
			if (target == null) { active = false; return true; }
			if (!started) { started = true; Begin(); }
			elapsed += dt;
			if (elapsed < duration) { Apply(Eased(elapsed / duration)); return false; }
			Finish();
			return true;
		}

		internal void Finish() {
			if (!active) return;
			if (!started) { started = true; Begin(); }
			active = false;
			Apply(1f);
			if (onComplete == null) return;
			try { onComplete(); } catch (Exception e) { Debug.LogError("DOTween OnComplete callback failed: " + e); }
		}
	}

	public class Tweener : Tween {
		readonly Action begin;
		readonly Action<float> apply;

		// begin captures the start value when the tween starts; apply(eased t) sets the value between start and end.
		internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply) {
			this.target = target;
			this.duration = duration;
			this.begin = begin;
			this.apply = apply;
		}
		internal override void Begin() { begin(); }
		internal override void Apply(float t) { apply(t); }
	}

	public static class DOTween {
		static readonly List<Tween> s_Tweens = new List<Tween>();
		static bool s_Hooked;

		static DOTween() { Hook(); }

		static void Hook() {
			if (s_Hooked) return;
			s_Hooked = true;
			Engine.FrameUpdate += Update;
			Engine.WorldReset += () => s_Tweens.Clear();
		}

		/// <summary>
		/// Init returns nothing in this stub, while DOTween's Init returns a settings object for
		/// chaining.
		/// </summary>
		public static void Init() { Hook(); }

		public static int KillAll(bool complete = false) {
			List<Tween> all = new List<Tween>(s_Tweens);
			s_Tweens.Clear();
			foreach (Tween t in all) {
				if (complete) t.Finish(); else t.active = false;
			}
			return all.Count;
		}

		/// <summary>
		/// The destroy argument is ignored here, unlike DOTween, where true also destroys DOTween's
		/// own object and resets its initialization.
		/// </summary>
		public static void Clear(bool destroy = false) {
			foreach (Tween t in s_Tweens) t.active = false;
			s_Tweens.Clear();
		}

		internal static T Add<T>(T t) where T : Tween { Hook(); s_Tweens.Add(t); return t; }

		internal static int Kill(UnityEngine.Object target, bool complete) {
			List<Tween> hit = s_Tweens.FindAll(t => ReferenceEquals(t.target, target));
			s_Tweens.RemoveAll(t => ReferenceEquals(t.target, target));
			foreach (Tween t in hit) {
				if (complete) t.Finish(); else t.active = false;
			}
			return hit.Count;
		}

		static void Update() {
			if (s_Tweens.Count == 0) return;
			foreach (Tween t in new List<Tween>(s_Tweens)) {
				if (!t.active) { s_Tweens.Remove(t); continue; }
				if (t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime)) s_Tweens.Remove(t);
			}
		}
	}

	public static class TweenSettingsExtensions {
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.ease = ease; t.overshoot = overshoot; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class ShortcutExtensions {
		static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
		static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t)); }

		static Tweener VectorTween(UnityEngine.Object target, float duration, Func<Vector3> get, Func<Vector3, float, Vector3> at, Action<Vector3> set) {
			Vector3 start = Vector3.zero;
			return DOTween.Add(new Tweener(target, duration, () => start = get(), t => set(at(start, t))));
		}

		/// <summary>
		/// The snapping argument is ignored in this stub, unlike DOTween, which rounds the values
		/// to whole numbers when it is true. The same holds for DOLocalMoveX and DOAnchorPos.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
			return VectorTween(target, duration, () => target.position, (s, t) => Lerp(s, endValue, t), v => target.position = v);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
			float start = 0f;
			return DOTween.Add(new Tweener(target, duration, () => start = target.localPosition.x, t => {
				Vector3 p = target.localPosition;
				target.localPosition = new Vector3(Lerp(start, endValue, t), p.y, p.z);
			}));
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
			return VectorTween(target, duration, () => target.localScale, (s, t) => Lerp(s, endValue, t), v => target.localScale = v);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) {
			return VectorTween(target, duration, () => target.eulerAngles, (s, t) => t >= 1f ? endValue : Lerp(s, endValue, t), v => target.eulerAngles = v);
		}

		// Punch and shake swing around the start value and come back to it at the end.
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) {
			// The elasticity argument is ignored here. DOTween uses it to set how far the vector
			// goes past the start when it swings back.
			return VectorTween(target, duration, () => target.localScale, (s, t) => Swing(s, punch, t, vibrato), v => target.localScale = v).SetEase(Ease.Linear);
		}

		public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f) {
			// The randomness argument is ignored, and the shake is a regular sine swing of equal
			// size on every axis. DOTween instead shakes in random directions.
			return VectorTween(target, duration, () => target.localScale, (s, t) => Swing(s, new Vector3(strength, strength, strength), t, vibrato), v => target.localScale = v).SetEase(Ease.Linear);
		}

		static Vector3 Swing(Vector3 start, Vector3 amount, float t, int vibrato) {
			if (t >= 1f) return start;
			float k = (float)Math.Sin(t * Math.PI * Math.Max(1, vibrato)) * (1f - t);
			return new Vector3(start.x + amount.x * k, start.y + amount.y * k, start.z + amount.z * k);
		}

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) {
			Vector2 start = Vector2.zero;
			return DOTween.Add(new Tweener(target, duration, () => start = target.anchoredPosition,
				t => target.anchoredPosition = new Vector2(Lerp(start.x, endValue.x, t), Lerp(start.y, endValue.y, t))));
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration) {
			Color start = endValue;
			return DOTween.Add(new Tweener(target, duration, () => start = target.color,
				t => target.color = new Color(Lerp(start.r, endValue.r, t), Lerp(start.g, endValue.g, t), Lerp(start.b, endValue.b, t), Lerp(start.a, endValue.a, t))));
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) {
			float start = 0f;
			return DOTween.Add(new Tweener(target, duration, () => start = target.alpha, t => target.alpha = Lerp(start, endValue, t)));
		}

		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
	}
}
