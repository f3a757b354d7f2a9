/*
 * Each test moves a "mover" object through the shared MoveManager and records each onFinish call
 * as name plus iParam. It then runs frames and checks the position: arrival timing, pause and
 * resume, stopping, speed 0, destroyed targets, moves started from inside onFinish, and a PoolsMgr
 * cell coming back after recycling.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MoveTests {
	GameObject go = new GameObject("mover");
	List<string> finished = new List<string>();

	void Start(float speed) {
		MoveManager.getInstance().StartMove(go, new Vector3(3f, 0f, 0f), speed, (target, iParam) => finished.Add(target.name + iParam), 7);
	}

	[Fact]
	public void MovedObjectArrivesAfterItsTimeAndCallsOnFinish() {
		Start(2f);
		TestHost.Frames(70);
		Assert.Empty(finished);
		// 2.8 after 70 frames is 0.04 a frame, so the 3 units are reached on frame 75, inside the
		// next 6.
		Assert.Equal(2.8f, go.transform.localPosition.x, 3);

		TestHost.Frames(6);
		Assert.Equal(new[] { "mover7" }, finished);
		Assert.Equal(new Vector3(3f, 0f, 0f), go.transform.localPosition);
	}

	[Fact]
	public void MoveRules() {
		// a paused move stays and resumes
		Start(2f);
		MoveManager.getInstance().PauseMove(go, true);
		TestHost.Frames(10);
		Assert.Equal(Vector3.zero, go.transform.localPosition);
		MoveManager.getInstance().PauseMove(go, false);
		TestHost.Frames(10);
		// Only the 10 unpaused frames count: 10 × 0.04 = 0.4.
		Assert.Equal(0.4f, go.transform.localPosition.x, 3);

		// StopMove ends it without onFinish
		MoveManager.getInstance().StopMove(go);
		TestHost.Frames(100);
		Assert.Equal(0.4f, go.transform.localPosition.x, 3);

		// speed 0 never arrives
		Start(0f);
		TestHost.Frames(100);
		Assert.Equal(0.4f, go.transform.localPosition.x, 3);

		// a destroyed object's move is dropped
		Start(2f);
		Object.Destroy(go);
		TestHost.Frames(100);
		Assert.Empty(finished);
	}

	[Fact]
	public void OnFinishMayStopAndStartMoves() {
		GameObject other = new GameObject("other");
		MoveManager.getInstance().StartMove(go, new Vector3(1f, 0f, 0f), 2f, (target, iParam) => {
			MoveManager.getInstance().StopMove(target);
			MoveManager.getInstance().StartMove(target, new Vector3(2f, 0f, 0f), 2f, null, 0);
			MoveManager.getInstance().StartMove(other, new Vector3(1f, 0f, 0f), 2f, null, 0);
		}, 0);
		TestHost.Frames(60);
		Assert.Equal(new Vector3(2f, 0f, 0f), go.transform.localPosition);
		Assert.Equal(new Vector3(1f, 0f, 0f), other.transform.localPosition);
	}

	class Cell : PoolsCellBase {
	}

	[Fact]
	public void RecycledCellComesBackFromThePool() {
		PoolsMgr.getInstance().InitPool("cells", () => new Cell(), null, 0, false);
		PoolsCellBase cell = PoolsMgr.getInstance().GetOne("cells");
		PoolsMgr.getInstance().RecycleOne(cell);

		Assert.Same(cell, PoolsMgr.getInstance().GetOne("cells"));
		// The recycled cell was the only idle one, so this second GetOne finds the idle list empty
		// and creates a new cell.
		Assert.NotSame(cell, PoolsMgr.getInstance().GetOne("cells"));
	}
}
