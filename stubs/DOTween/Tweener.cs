// Stand-in for DOTween (DG.Tweening): tweens that move a transform's values over the frames, run by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public class Tweener
	{
		readonly Component target;
		readonly Action<Vector3> setter;
		Vector3 from, to;
		readonly float duration;
		float elapsed;

		internal Tweener(Component target, Vector3 from, Vector3 to, float duration, Action<Vector3> setter)
		{
			this.target = target; this.from = from; this.to = to; this.duration = duration; this.setter = setter;
			DOTweenRunner.Add(this);
		}

		/// Tweens from the given value to the value the target had.
		public Tweener From(Vector3 fromValue)
		{
			from = fromValue;
			setter(from);
			return this;
		}

		/// Advances the tween; false once it is complete or its target is gone.
		internal bool Step(float deltaTime)
		{
			if (target == null) return false;
			elapsed += deltaTime;
			float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
			setter(Vector3.Lerp(from, to, t));
			return t < 1f;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return new Tweener(target, target.localScale, Vector3.one * endValue, duration, v => target.localScale = v);
		}
	}

	/// The hidden object whose Update moves every running tween.
	class DOTweenRunner : MonoBehaviour
	{
		static DOTweenRunner instance;
		readonly List<Tweener> tweens = new List<Tweener>();

		internal static void Add(Tweener tween)
		{
			if (instance == null)
			{
				var go = new GameObject("[DOTween]");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<DOTweenRunner>();
			}
			instance.tweens.Add(tween);
		}

		void Update()
		{
			tweens.RemoveAll(t => !t.Step(Time.deltaTime));
		}
	}
}
