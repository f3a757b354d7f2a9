/*
 * Static helpers for the Unix time in milliseconds, for whether the pointer is over UI, and for
 * setting the target frame rate.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.Controller {
	public class UtilTools {
		/// <summary>
		/// Milliseconds since 1970, UTC.
		/// </summary>
		public static long GetClientTime() {
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		public static bool ClickUI() {
			// Without a current EventSystem this gives false.
			return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
		}

		public static void SetFPSByTime(int fps, float time) {
			Application.targetFrameRate = fps;
		}
	}
}
