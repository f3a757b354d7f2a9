// Replacement for DOTween (DG.Tweening), which no registry serves: Transform.DOMoveY moves
// position.y frame by frame along its ease. Each tween runs as a behaviour on a GameObject of its
// own, so the engine's frame loop advances it.
using System;
using UnityEngine;

namespace DG.Tweening {
	public enum Ease {
		Linear,
		OutQuart
	}

	public class Tweener : MonoBehaviour {
		internal Transform target;
		internal float from;
		internal float to;
		internal float duration;
		internal bool snapping;
		float elapsed;
		Ease ease = Ease.Linear;
		Action onComplete;

		public Tweener SetEase(Ease ease) {
			this.ease = ease;
			return this;
		}

		public Tweener OnComplete(Action action) {
			onComplete = action;
			return this;
		}

		public void Kill(bool complete) {
			if (complete)
				Finish();
			Destroy(gameObject);
		}

		void Finish() {
			Move(1f);
			if (onComplete != null)
				onComplete();
		}

		void Move(float t) {
			if (ease == Ease.OutQuart)
				t = 1f - (float)Math.Pow(1f - t, 4);
			Vector3 pos = target.position;
			pos.y = from + (to - from) * t;
			if (snapping)
				pos.y = (float)Math.Round(pos.y);
			target.position = pos;
		}

		void Update() {
			elapsed += Time.deltaTime;
			if (elapsed < duration) {
				Move(elapsed / duration);
			}
			else {
				Kill(true);
			}
		}
	}

	public static class ShortcutExtensions {
		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping) {
			Tweener tween = new GameObject("[DOTween]").AddComponent<Tweener>();
			tween.target = target;
			tween.from = target.position.y;
			tween.to = endValue;
			tween.duration = duration;
			tween.snapping = snapping;
			return tween;
		}
	}
}
