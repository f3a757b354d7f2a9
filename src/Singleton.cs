using UnityEngine;

namespace Utils {
	/// <summary>
	/// The first getInstance() puts the one T on a GameObject named after T, so the frame loop
	/// drives it.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : Singleton<T> {
		static T _instance;

		public static T getInstance() {
			if (_instance == null) {
				_instance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return _instance;
		}
	}
}
