/*
 * Drags the scene camera up and down with the pointer, lets it glide with inertia, and tweens it
 * back when it comes to rest past the inner range. Instances share static state: each gets a uuid
 * from a counter, enabled instances form a list, and only the most recently enabled one
 * (_usingUUID) handles input. While the pointer is pressed, Update maps pointer travel to camera y
 * and records recent steps. On release, MovementElastic either starts a return tween or GetSpeed
 * starts inertia, and when inertia stops outside the range it hands over to MovementElastic.
 */
using System.Collections.Generic;
using UnityEngine;
using Scene;
using SLua;
using UI.Controller;
using DG.Tweening;

[CustomLuaClass]
public class DragScollMono : MonoBehaviour {
	int uuid = 1;
	static List<int> _usingList = new List<int>();
	static int _usingUUID = 1; //当前正在使用的

	static int _count = 0;

	/// <summary>
	/// Static, so all instances share one tween, and killing it from any instance stops the current
	/// return move.
	/// </summary>
	static Tweener cameraTween;

	//计算主摄像机移动
	Vector3 curCameraPos = Vector3.zero;
	Vector3 defaultCameraPos = Vector3.zero;
	bool bPressed = false;
	float pressedCameraPosY = 0f;
	float pressedMousePosY = 0f;
	/// <summary>
	/// touchLowest and touchHighest clamp the camera while dragging; movementBottom and movementTop
	/// are the inner range it is eased back into. SetTouchHeightLimit keeps the inner range 1.2
	/// inside each clamp.
	/// </summary>
	float touchLowest = 1.5f;
	float touchHighest = 999f;

	float movementTop = 5.8f;
	float movementBottom = 2.6f;

	//惯性推动
	float[] _arrayStepDis = new float[6];
	float[] _arrayStepTime = new float[6];
	int arrayLength = 6;
	float fSpeedRate = 1f;

	float inertiaSpeed = 0f;
	bool bInertiaMoving;

    bool bIsForbid = false;

	Transform tfCamera;
	Vector3 tmpPos = Vector3.zero;
	float subSpeed = 0.3f;

	void Awake() {
        if (Scene.GameSceneManager.sceneCameraObj == null) {
            Scene.GameSceneManager.sceneCameraObj = GameObject.Find("Scene/Cameras/SceneCamera");
        }
        tfCamera = Scene.GameSceneManager.sceneCameraObj.transform;

        // The counter is incremented before it is assigned, so uuids start at 1 and 0 can mean
        // that no instance is active.
        _count++ ;
		uuid = _count;

        defaultCameraPos.x = -0.55f;
        defaultCameraPos.y = 2.6f;
        defaultCameraPos.z = -16f;
        curCameraPos = defaultCameraPos;
    }

	void OnEnable() {
		// Moves this uuid to the end of the list and makes it the active instance, even if it was
		// already in the list.
		if (_usingList.Contains(uuid)) {
			_usingList.Remove(uuid);
		}
		_usingList.Add(uuid);
		_usingUUID = uuid;

		killCameraTween();
	}

	void OnSelfUnUsed() {
		//记录当前UUID使用者， 改变的话停止
		if (_usingList.Contains(uuid)) {
			_usingList.Remove(uuid);
		}
		// Control passes on only if this instance was the active one: the most recently enabled
		// instance still in the list takes over, or 0 is set when the list is empty.
		if (_usingUUID == uuid) {
			if (_usingList.Count > 0) {
				_usingUUID = _usingList[_usingList.Count - 1]; //每次只去最后一个，其实一个的时候使用就行
			}
			else {
				_usingUUID = 0;
			}
		}
	}

	void OnDisable() {
		OnSelfUnUsed();
		killCameraTween();

		bPressed = false;
		bInertiaMoving = false;
	}

	void OnDestroy() {
		OnSelfUnUsed();
	}

	void Start () {

	}

	void MovementInertia_Begin(float speed) {
		bInertiaMoving = true;
		inertiaSpeed = speed;
	}

	/// <summary>
	/// Moves the camera by inertiaSpeed this frame, then reduces the speed by subSpeed toward zero.
	/// Returns true when inertia stops outside the inner range (past a clamp, or under 2 units/s),
	/// so the caller starts the return tween. Inside the range, speed 1.0 becomes 0.7, 0.4, then
	/// 0.1, and stops on the next frame because 0.1 is under 0.4.
	/// </summary>
	bool MovementInertia_Update() {
		if (!bInertiaMoving)
			return false;

		tmpPos = tfCamera.localPosition;
		tmpPos.y += inertiaSpeed * Time.deltaTime;
		tfCamera.localPosition = tmpPos;

		//上下都已超过安全区
		if (tmpPos.y > movementTop || tmpPos.y < movementBottom) {
			//已经到达触碰位置
			if (tmpPos.y > touchHighest || tmpPos.y < touchLowest) {
				bInertiaMoving = false;
				return true;
			}
			else {
				//速度已经非常小了，直接取消
				if (Mathf.Abs(inertiaSpeed) < 2f) {
					bInertiaMoving = false;
					return true;
				}
            }
		}
		else {
			if (Mathf.Abs(inertiaSpeed) < subSpeed + 0.1f) {
				bInertiaMoving = false;
				return false;
			}
		}

		inertiaSpeed = inertiaSpeed < 0f ? inertiaSpeed + subSpeed : inertiaSpeed - subSpeed;
		return false;
	}

	/// <summary>
	/// Tweens the camera to the nearest edge of the inner range and returns true, or returns false
	/// when it is already inside. With limits 1.5 and 7 (top 5.8), a camera at 6.4 takes 0.3 + 0.2
	/// * 0.6 / 1.2 = 0.4 s.
	/// </summary>
	bool MovementElastic() {
		tmpPos = tfCamera.localPosition;
		if (tmpPos.y > movementTop) {
			float mt = 0.3f + 0.2f * (tmpPos.y - movementTop) / (touchHighest - movementTop);
			cameraTween = tfCamera.DOMoveY(movementTop, mt, false).SetEase(Ease.OutQuart).OnComplete(() => {
				
			});
			return true;
		}
		else if (tmpPos.y < movementBottom) {
			float mt = 0.3f + 0.2f * (movementBottom - tmpPos.y) / (movementBottom - touchLowest);
			cameraTween = tfCamera.DOMoveY(movementBottom, mt, false).SetEase(Ease.OutQuart).OnComplete(() => {

			});
			return true;
		}

        return false;
	}

	float recordPosY = 0f;

	void Update () {

        //禁止surface移动
        if (bIsForbid) {
            return;
        }
        //当前不是唯一操作之UUID
        if (_usingUUID != uuid) {
			return;
		}

        // A press that UtilTools.ClickUI reports as being on UI is ignored; any other press stops
        // the tween and the inertia and clears the step history.
        if (Input.GetMouseButtonDown (0)) {
            if (!UtilTools.ClickUI()) {
                killCameraTween();
                UtilTools.SetFPSByTime(60, 3f);
                if (!bPressed) {
                    UIManager.CallLuaFuncCall("MainGameWin:DragStart", gameObject);
                }

                bPressed = true;
                bInertiaMoving = false;
                pressedMousePosY = Input.mousePosition.y;
                pressedCameraPosY = tfCamera.localPosition.y;
                for (int i = 0; i < arrayLength; i++) {
                    _arrayStepDis[i] = 0f;
                    _arrayStepTime[i] = 0f;
                }
                recordPosY = pressedCameraPosY;
            }
        }
		else if (Input.GetMouseButtonUp (0)) {
			if (bPressed) {
				bPressed = false;

				if (!MovementElastic()) {
					float speed = GetSpeed();
					MovementInertia_Begin(speed);
				}

				for (int i = 0; i < arrayLength; i++) {
					_arrayStepDis[i] = 0f;
					_arrayStepTime[i] = 0f;
				}
            }
        }

		//摄像机移动
        if (bPressed) {
            // Each pixel of pointer travel moves the camera 0.005 units times the sensitivity;
            // moving the pointer up 200 pixels at rate 1 lowers the camera by 1.
            curCameraPos.y = pressedCameraPosY + 0.005f * fSpeedRate * (pressedMousePosY - Input.mousePosition.y);
            if (curCameraPos.y < touchLowest) {
				curCameraPos.y = touchLowest;
			}
			if(curCameraPos.y >= touchHighest) {
				curCameraPos.y = touchHighest;
            }

			// Shifts the history left and stores this frame's step in the last slot, so the arrays
			// always hold the last six frames.
			for (int i = 0; i < arrayLength - 1; i++) {
				_arrayStepDis[i] = _arrayStepDis[i + 1];
				_arrayStepTime[i] = _arrayStepTime[i + 1];
			}
			_arrayStepDis[arrayLength - 1] = curCameraPos.y - recordPosY;
			_arrayStepTime[arrayLength - 1] = Time.deltaTime;

			tfCamera.localPosition = curCameraPos;
			recordPosY = curCameraPos.y;
		}
		else {
			if (MovementInertia_Update()) {
				MovementElastic();
			}
			
        }
    }

    float GetSpeed() {
		float stepDis = 0f;
		float stepTime = 0f;
		// Sums entries 1 to 5, the five newest steps, and divides distance by time: five steps of
		// 0.1 at 0.02 s each give 0.5 / 0.1 = 5 units/s. A total time under 1 ms gives 0.
		for (int i = 0; i < arrayLength - 1; i++) {
			stepDis += _arrayStepDis[i + 1];
			stepTime += _arrayStepTime[i + 1];
		}
		if (stepTime < 0.001f)
			return 0f;

		return stepDis / stepTime;
	}

	void killCameraTween() {
		if (cameraTween != null) {
			cameraTween.Kill(false);
			cameraTween = null;
		}
	}

	public void SeCameraDefaultPos(Vector3 pos) {
		defaultCameraPos = pos;
    }

	public void ResetCameraDefaultPos() {
        killCameraTween();

		tfCamera.localPosition = defaultCameraPos;
		tfCamera.localRotation = Quaternion.identity;

        bInertiaMoving = false;
		bPressed = false;
	}

    public void SetCameraPos(Vector3 pos, Quaternion r) {
		killCameraTween();

		curCameraPos = pos;
		tfCamera.localPosition = pos;
        tfCamera.localRotation = r;
        bInertiaMoving = false;
		bPressed = false;
	}

    public Vector3 GetCurCameraPos() {
        return curCameraPos;
    }

    public void SetTouchMoveForbid(bool isForbid) {
        bIsForbid = isForbid;
    }

    public void SetTouchHeightLimit(float lowestY, float highestY) {
        touchLowest = lowestY;
		touchHighest = highestY;

		movementTop = highestY - 1.2f;
		movementBottom = lowestY + 1.2f;
    }

    public void SetSensitivity(float rate) {
        fSpeedRate = rate;
    }
}
