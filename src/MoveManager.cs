/*
 * Moves transforms in a straight line toward a target at a fixed speed and reports arrival through
 * a callback. Move records come from the moveTargetData pool registered in the constructor and are
 * stored in workerDic under increasing ids, one per transform. Each Update call advances the
 * active records, snaps finished ones to their end point, removes them, calls onFinish and returns
 * them to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using Scene;
using SLua;
using UI.Controller;
using UI.Model;
using DG.Tweening;

public abstract class PoolsCellBase {
	public string poolName;
}

public class MoveTargetData : PoolsCellBase {
	public Transform tfPlayer;
	public bool bStartMove;
	public Vector3 endPos = Vector3.zero;
	public float speed;
	public float useTime;

	public MoveManager.MoveComplete onFinish;
	public int iParam;
}

[CustomExLuaClass]
public class MoveManager : Utils.Singleton<MoveManager> {

	Dictionary<int, MoveTargetData> workerDic = new Dictionary<int, MoveTargetData>();
	Dictionary<int, MoveTargetData>.Enumerator enumerator;
	Dictionary<int, MoveTargetData>.Enumerator enumerator2;
	List<int> _listFinishID = new List<int>();
	List<MoveTargetData> _listFinish = new List<MoveTargetData>();
	float deltaTime;
	int id;
	MoveTargetData tmpData;

	PoolsCellBase NewMoveTargetData() {
		return new MoveTargetData();
	}

	public MoveManager() {
		PoolsMgr.getInstance().InitPool("moveTargetData", NewMoveTargetData, null, 15, true);
	}

	int NewID() {
		id++;
		return id;
    }

	/// <summary>
	/// Searches every record for the transform; returns -1 when the transform has none.
	/// </summary>
	int Find(Transform tfGo) {
		enumerator2 = workerDic.GetEnumerator();
		while (enumerator2.MoveNext()) {
			if (enumerator2.Current.Value.tfPlayer == tfGo) {
				return enumerator2.Current.Key;
			}
		}
		return -1;
	}

    public delegate void MoveComplete(GameObject go, int iParam);
	public void StartMove(GameObject go, Vector3 toPos, float speed, MoveComplete onFinish, int iParam) {
		if (go == null) {
			Debug.LogError("MoveManager:StartMove  error !!  go is null");
			return;
        }

		MoveTargetData player = null;
		int index = Find(go.transform);
		// A transform that already has a record keeps it and its id, so calling StartMove again
		// retargets the move and replaces its callback.
		if (index == -1) {
			player = (MoveTargetData)PoolsMgr.getInstance().GetOne("moveTargetData");
			index = NewID();
			workerDic.Add(index, player);
		}
		else {
			player = workerDic[index];
		}

		player.tfPlayer = go.transform;
		player.speed = speed;
		player.endPos = toPos;
		player.bStartMove = true;

		player.onFinish = onFinish;
		player.iParam = iParam;

		// useTime is the travel time, e.g. distance 5 at speed 2 gives 2.5 s. A speed of zero gets
		// 999999 s, so in practice the move ends only through StopMove or a destroyed transform.
		if (Mathf.Approximately(speed ,0f)) {
			player.useTime = 999999f;
		}
		else {
			player.useTime = Vector3.Distance(player.tfPlayer.localPosition, toPos) / speed;
		}
	}

	/// <summary>
	/// Update skips a paused record, so its remaining useTime is kept until the move resumes.
	/// </summary>
	public void PauseMove(int id, bool bPause) {
		if (workerDic.ContainsKey(id)) {
			workerDic[id].bStartMove = !bPause;
		}
	}

	public void PauseMove(GameObject go, bool bPause) {
		int index = Find(go.transform);
		if (index != -1)
			PauseMove(index, bPause);
	}

	/// <summary>
	/// Ends the move without calling onFinish and returns its record to the pool.
	/// </summary>
	public void StopMove(int id) {
		if (workerDic.ContainsKey(id)) {
			workerDic[id].bStartMove = false;
			PoolsMgr.getInstance().RecycleOne(workerDic[id]);
			workerDic.Remove(id);
		}
	}

	public void StopMove(GameObject go) {
		int index = Find(go.transform);
		if (index != -1)
			StopMove(index);
	}

    void Update() {
		deltaTime = Time.deltaTime;
		enumerator = workerDic.GetEnumerator();
		_listFinishID.Clear();
		// Finished keys are collected and removed after the loop, because removing from a
		// Dictionary while enumerating it would invalidate the enumerator. onFinish is called only
		// after that, so it may start or stop moves, even for the same object.
		for (int i = 0; i < workerDic.Count; i++) {
			if (enumerator.MoveNext()) {
				tmpData = enumerator.Current.Value;
				if (tmpData.bStartMove) {
					tmpData.useTime -= deltaTime;
					//如果物体已经GG则清空
					if (tmpData.tfPlayer == null) {
						_listFinishID.Add(enumerator.Current.Key);
						continue;
					}
					else if (tmpData.useTime < 0f) {
						_listFinishID.Add(enumerator.Current.Key);
						// Arrival is decided by time, not distance: when useTime runs out, the
						// object is snapped to endPos.
						tmpData.tfPlayer.localPosition = tmpData.endPos;
						tmpData.bStartMove = false;
					}
					else {
						// The direction is recomputed each frame from the current position, so a
						// step can pass the target a little before the time runs out.
						var dir = (tmpData.endPos - tmpData.tfPlayer.localPosition).normalized;
						tmpData.tfPlayer.localPosition += dir * (tmpData.speed * deltaTime);
					}
				}
			}
		}

		if (_listFinishID.Count > 0) {
			_listFinish.Clear();
			for (int i = 0; i < _listFinishID.Count; i++) {
				_listFinish.Add(workerDic[_listFinishID[i]]);
				workerDic.Remove(_listFinishID[i]);
			}
			for (int i = 0; i < _listFinish.Count; i++) {
				tmpData = _listFinish[i];
				if (tmpData.tfPlayer != null && tmpData.onFinish != null) {
					tmpData.onFinish(tmpData.tfPlayer.gameObject, tmpData.iParam);
				}
				// tfPlayer is cleared before recycling, so a pooled record keeps no reference to
				// the object.
				tmpData.tfPlayer = null;
				PoolsMgr.getInstance().RecycleOne(tmpData);
			}
		}
    }

	/// <summary>
	/// Removes every record without calling onFinish.
	/// </summary>
	public void ClearWorker() {
		workerDic.Clear();
    }

}
