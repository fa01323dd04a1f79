// Stand-in for DOTween (DG.Tweening): the tweens that the scripts start, moved by the engine
// stand-in's frame (EngineHost.Frame). Not DOTween; a small replacement so the scripts run under
// dotnet. A tween takes its start value on its first step; one whose target is destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate void DOSetter<T>(T pNewValue);
	public enum Ease { Linear, OutBounce }
	public enum UpdateType { Normal, Late, Fixed }

	public sealed class Tweener
	{
		internal object target;
		internal float duration, elapsed;
		internal Ease ease = Ease.Linear;
		internal Func<Action<float>> begin;
		internal Action<float> apply;
		internal TweenCallback onComplete;

		public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
		public Tweener SetUpdate(UpdateType updateType) { return this; }
		public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }

		// Moves the tween on; true once it has ended.
		internal bool Advance(float deltaTime)
		{
			if (apply == null) apply = begin();
			elapsed += deltaTime;
			float t = duration <= 0 ? 1f : Mathf.Clamp01(elapsed / duration);
			apply(Eased(t));
			return t >= 1f;
		}

		float Eased(float t)
		{
			if (ease != Ease.OutBounce) return t;
			if (t < 1 / 2.75f) return 7.5625f * t * t;
			if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
			if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
			return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
		}
	}

	public static class DOTween
	{
		static readonly List<Tweener> tweens = new List<Tweener>();

		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			return Add(null, duration, () => t => setter(startValue + (endValue - startValue) * t));
		}

		internal static Tweener Add(object target, float duration, Func<Action<float>> begin)
		{
			Tweener mTween = new Tweener { target = target, duration = duration, begin = begin };
			tweens.Add(mTween);
			return mTween;
		}

		internal static void Step(float deltaTime)
		{
			foreach (Tweener mTween in tweens.ToArray())
			{
				if (!tweens.Contains(mTween)) continue;
				UnityEngine.Object mTarget = mTween.target as UnityEngine.Object;
				if (!ReferenceEquals(mTarget, null) && !mTarget)
				{
					tweens.Remove(mTween);
				}
				else if (mTween.Advance(deltaTime))
				{
					End(mTween);
				}
			}
		}

		static void End(Tweener mTween)
		{
			tweens.Remove(mTween);
			if (mTween.onComplete != null) mTween.onComplete();
		}

		// Ends the target's tweens, first moving them to their end values when complete is true.
		internal static int Kill(object target, bool complete)
		{
			int mTotal = 0;
			foreach (Tweener mTween in tweens.ToArray())
			{
				if (mTween.target != target) continue;
				mTotal++;
				if (complete)
				{
					mTween.Advance(float.MaxValue);
					End(mTween);
				}
				else
				{
					tweens.Remove(mTween);
				}
			}
			return mTotal;
		}

		internal static void Clear() { tweens.Clear(); }
	}

	public static class ShortcutExtensions
	{
		public static int DOKill(this Transform target, bool complete = false) { return DOTween.Kill(target, complete); }
		public static int DOComplete(this Transform target, bool withCallbacks = false) { return DOTween.Kill(target, true); }
		public static int DOKill(this Image target, bool complete = false) { return DOTween.Kill(target, complete); }

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			return DOTween.Add(target, duration, () =>
			{
				float mFrom = target.localPosition.x;
				return t => target.localPosition = new Vector3(mFrom + (endValue - mFrom) * t, target.localPosition.y, target.localPosition.z);
			});
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return DOTween.Add(target, duration, () =>
			{
				float mFrom = target.localPosition.y;
				return t => target.localPosition = new Vector3(target.localPosition.x, mFrom + (endValue - mFrom) * t, target.localPosition.z);
			});
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Add(target, duration, () =>
			{
				Vector3 mFrom = target.localScale;
				return t => target.localScale = Vector3.Lerp(mFrom, endValue, t);
			});
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		// Each angle turns the short way round.
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Add(target, duration, () =>
			{
				Vector3 mFrom = target.localEulerAngles;
				Vector3 mTurn = new Vector3(Turn(mFrom.x, endValue.x), Turn(mFrom.y, endValue.y), Turn(mFrom.z, endValue.z));
				return t => target.localEulerAngles = mFrom + mTurn * t;
			});
		}

		static float Turn(float mFrom, float mTo)
		{
			float mDelta = (mTo - mFrom) % 360f;
			if (mDelta > 180f) mDelta -= 360f;
			if (mDelta < -180f) mDelta += 360f;
			return mDelta;
		}

		public static Tweener DOColor(this Material target, Color endValue, float duration)
		{
			return DOTween.Add(target, duration, () =>
			{
				Color mFrom = target.color;
				return t => target.color = Color.Lerp(mFrom, endValue, t);
			});
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			return DOTween.Add(target, duration, () =>
			{
				float mFrom = target.fillAmount;
				return t => target.fillAmount = mFrom + (endValue - mFrom) * t;
			});
		}
	}
}
