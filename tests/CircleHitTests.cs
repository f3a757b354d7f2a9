/*
 * Each test builds a ball with a body, a circle collider and a CircleHitMono whose stop and move
 * materials are fresh objects. It drives the ball by sending OnCollisionEnter2D messages and
 * running frames, since the stub physics moves nothing. The tests check when a ball falls asleep,
 * which material a contact sets, and that onHit fires only for a same-named collider.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CircleHitTests {
	GameObject go = new GameObject("ball");
	Rigidbody2D body;
	CircleHitMono ball;

	public CircleHitTests() {
		body = go.AddComponent<Rigidbody2D>();
		go.AddComponent<CircleCollider2D>();
		ball = go.AddComponent<CircleHitMono>();
		ball.stop = new PhysicsMaterial2D();
		ball.move = new PhysicsMaterial2D();
		ball.isDoFix = true;
		ball.SetPhysicsMaterial(0);
	}

	void Contact(GameObject other) {
		go.SendMessage("OnCollisionEnter2D", new Collision2D(other.GetComponent<CircleCollider2D>()));
	}

	static GameObject Other(string name) {
		GameObject other = new GameObject(name);
		other.AddComponent<CircleCollider2D>();
		return other;
	}

	[Fact]
	public void SlowBallSleepsAfterSettling() {
		Contact(Other("wall"));
		// The speed is the magnitude of (0.2, 0.1), about 0.224; this slow ball must still be
		// awake after 15 frames and asleep by frame 22.
		ball.velocity = new Vector2(0.2f, 0.1f);
		TestHost.Frames(15);
		Assert.True(body.IsAwake());

		TestHost.Frames(7);
		Assert.True(body.IsSleeping());
		Assert.Equal(0f, ball.GetSpeed());
	}

	[Fact]
	public void ContactRules() {
		// a fast ball does not sleep
		Contact(Other("wall"));
		ball.velocity = new Vector2(1f, 0f);
		TestHost.Frames(50);
		Assert.True(body.IsAwake());

		// the second contact sets the stop material, SetPhysicsMaterial(0) the move one again
		Assert.Same(ball.move, body.sharedMaterial);
		Contact(Other("wall"));
		Assert.Same(ball.stop, body.sharedMaterial);
		ball.SetPhysicsMaterial(0);
		Assert.Same(ball.move, body.sharedMaterial);

		// onHit fires for a collider of the same name only
		List<GameObject> hits = new List<GameObject>();
		ball.onHit = (from, tarGo) => hits.Add(tarGo);
		ball.SetName("red");
		GameObject red = Other("red");
		Contact(Other("blue"));
		Contact(red);
		Assert.Equal(new[] { red }, hits);
	}
}
