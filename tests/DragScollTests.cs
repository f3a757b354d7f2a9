/*
 * The Scene/Cameras/SceneCamera chain is built once and kept in a static field across tests, with
 * GameSceneManager.sceneCameraObj cleared then so the drag code must find the camera. Each test
 * gets its own DragScollMono reset to the default camera position, and Dispose destroys it and
 * clears EventSystem.current. The tests check the camera's y after drags, the tween back past the
 * top bound, the glide inside the bounds, which instance reacts, and forbid and over-UI presses.
 */
using System;
using Scene;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class DragScollTests : IDisposable {
	static GameObject camera;
	DragScollMono drag;

	public DragScollTests() {
		if (camera == null) {
			GameObject cameras = new GameObject("Cameras");
			cameras.transform.parent = new GameObject("Scene").transform;
			camera = new GameObject("SceneCamera");
			camera.transform.parent = cameras.transform;
			GameSceneManager.sceneCameraObj = null;
		}
		drag = new GameObject("drag").AddComponent<DragScollMono>();
		drag.ResetCameraDefaultPos();
	}

	public void Dispose() {
		UnityEngine.Object.Destroy(drag.gameObject);
		EventSystem.current = null;
	}

	static float CameraY {
		get { return camera.transform.localPosition.y; }
	}

	// Presses at y 1000 and moves the pointer down by pixels, in even steps a frame.
	static void Drag(float pixels, int frames, bool release) {
		Input.mousePosition = new Vector3(0f, 1000f, 0f);
		Input.buttonDown = true;
		TestHost.Frames(1);
		for (int i = 1; i <= frames; i++) {
			// Step i puts the pointer at 1000 - pixels * i / frames: 200 px over 4 frames gives
			// 950, 900, 850, 800.
			Input.mousePosition.y = 1000f - pixels * i / frames;
			TestHost.Frames(1);
		}
		Input.buttonUp = release;
		TestHost.Frames(1);
	}

	[Fact]
	public void DraggingDownMovesTheCameraUp() {
		Drag(200f, 4, false);

		Assert.Equal(GameObject.Find("Scene/Cameras/SceneCamera"), GameSceneManager.sceneCameraObj);
		// The default y is 2.6, which the forbid case keeps, and 200 px adds 1.0, or 0.005 per
		// pixel; 100 px in a later test gives 3.1.
		Assert.Equal(3.6f, CameraY, 4);
	}

	[Fact]
	public void ReleaseRules() {
		// past the top bound the camera tweens back to the bound
		Drag(800f, 4, true);
		Assert.InRange(CameraY, 5.81f, 6.6f);
		TestHost.Frames(15);
		Assert.Equal(5.8f, CameraY, 4);

		// inside the bounds it glides on and stops
		drag.ResetCameraDefaultPos();
		Drag(200f, 10, true);
		TestHost.Frames(40);
		float stopped = CameraY;
		TestHost.Frames(10);
		Assert.InRange(stopped, 4f, 5f);
		Assert.Equal(stopped, CameraY);
	}

	[Fact]
	public void OnlyTheMostRecentlyEnabledInstanceReacts() {
		DragScollMono second = new GameObject("second").AddComponent<DragScollMono>();
		Drag(200f, 4, true);
		Assert.Equal(3.6f, second.GetCurCameraPos().y, 4);
		Assert.Equal(2.6f, drag.GetCurCameraPos().y, 4);

		second.gameObject.SetActive(false);
		drag.ResetCameraDefaultPos();
		Drag(100f, 4, true);
		Assert.Equal(3.1f, drag.GetCurCameraPos().y, 4);
		UnityEngine.Object.Destroy(second.gameObject);
	}

	[Fact]
	public void ForbidAndPressesOverUIMoveNothing() {
		drag.SetTouchMoveForbid(true);
		Drag(200f, 4, true);
		Assert.Equal(2.6f, CameraY, 4);

		drag.SetTouchMoveForbid(false);
		EventSystem.current = new GameObject("EventSystem").AddComponent<EventSystem>();
		EventSystem.current.pointerOverUI = true;
		Drag(200f, 4, true);
		Assert.Equal(2.6f, CameraY, 4);
	}
}
