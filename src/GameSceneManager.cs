/*
 * A static slot for the scene camera object, shared by all code.
 */
using UnityEngine;

namespace Scene {
	public class GameSceneManager {
		public static GameObject sceneCameraObj;
	}
}
