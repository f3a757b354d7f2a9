/*
 * Exposes a 2D circle's Rigidbody2D and CircleCollider2D to Lua, switches its physics material
 * from move to stop once contacts begin, and forces the body to sleep after it settles.
 * SetPhysicsMaterial(0) arms the cycle, and collision callbacks count contacts and turn on settle
 * checking. While isDoFix is set, FixedUpdate puts the body to sleep once it stays slow and nearly
 * still, then turns checking off after it has stayed asleep.
 */
using System;
using UnityEngine;
using SLua;

[CustomLuaClass]
public class CircleHitMono : MonoBehaviour {
	public bool isDoFix = false;
	public PhysicsMaterial2D stop;
	public PhysicsMaterial2D move;
    private Rigidbody2D body;
    private CircleCollider2D collider;
    public Vector2 velocity {
        get { return body.velocity; }
        set { body.velocity =value; }
    }
    public float radius {
        get { return collider.radius; }
        set { collider.radius = value; }
    }
    public float mass {
        get { return body.mass; }
        set { body.mass = value; }
    }
    public float drag {
        get { return body.drag; }
        set { body.drag = value; }
    }
    public float angularDrag {
        get { return body.angularDrag; }
        set { body.angularDrag = value; }
    }
    public float gravityScale {
        get { return body.gravityScale; }
        set { body.gravityScale = value; }
    }

    public bool bDrop = false;

	public int poolIndex;
	private int hitCount = 0;

	private bool isStop = false;
	public void SetPosition(Vector2 pos) {
		body.MovePosition(pos);
	}

	public void SetRotation(float angle) {
		body.SetRotation(angle);
	}

	public void SetName(string name) {
		collider.name = name;
	}

	public void SetTrigger(bool isTrigger) {
		collider.isTrigger = isTrigger;
	}

	public void SetSleep() {
		body.Sleep();
	}

	public float GetSpeed() {
		return body.velocity.magnitude;
	}

	public void AddForce(Vector2 force) {
        body.AddForce(force);
    }

	/// <summary>
	/// Only type 0 has an effect: it resets the contact count, the settle timer and the check flag,
	/// so the next contacts run the stop cycle again.
	/// </summary>
	public void SetPhysicsMaterial(int type) {
		if (type == 0) {
            body.inertia = 1f;
			hitCount = 0;
			collider.sharedMaterial = move;
			body.sharedMaterial = move;
            body.useFullKinematicContacts = true;
            body.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
			isStop = false;
			passTime = 0f;
			bStartCheck = false;
		}
	}

	void Start(){
	}
	/// <summary>
	/// Both components must be on this GameObject, because every accessor uses them directly.
	/// </summary>
	void Awake() {
        if (body == null) {
            body = this.gameObject.GetComponent<Rigidbody2D>();
            body.freezeRotation = false;
        }
        if (collider == null) {
            collider = this.gameObject.GetComponent<CircleCollider2D>();
        }
    }

	public delegate void OnHitDelegate(CircleHitMono from, GameObject tarGo);
	public OnHitDelegate onHit;

	void OnCollisionStay2D(Collision2D collision) {
		// hitCount is read before it is incremented, so the first contact after
		// SetPhysicsMaterial(0) only counts (0 to 1), and the material switches to stop on the
		// next contact callback.
		if (hitCount >= 1 && !isStop) {
			body.sharedMaterial = stop;
			collider.sharedMaterial = stop;
            isStop = true;
			passTime = 0f;
		}
		if (!bStartCheck) {
			bStartCheck = true;
		}
		hitCount++;

		// onHit fires only when the other collider has the same name as this one, as set by
		// SetName.
		if (this.collider.name.Equals(collision.collider.name)) {
			//这里显示对应的碰撞感应方
			if (onHit != null) {
				onHit(this, collision.collider.gameObject);
			}
		}
	}
	void OnCollisionEnter2D(Collision2D collision) {
		if (hitCount >= 1 && !isStop) {
			body.sharedMaterial = stop;
			collider.sharedMaterial = stop;
			isStop = true;
		}
		if (!bStartCheck) {
			bStartCheck = true;
		}
		hitCount++;

		if (this.collider.name.Equals(collision.collider.name)) {
			if (onHit != null) {
                onHit(this, collision.collider.gameObject);
			}
		}
	}

	public float limitSpeed = 0.3f;
	public float limitX = 0.2f;
	public float limitY = 0.2f;
	public float startSleepTime = 0.4f;
	public float staySleepTime = 0.8f;
	public float passTime = 0f;
	float lastx = 0; 
	float lasty = 0;

	bool bStartCheck = false;

	bool isInShake() {
		// True when speed is at most limitSpeed and the center of mass is within limitX and limitY
		// of the stored point. The stored point changes only when this returns false, so slow
		// drift is measured from where the body was last seen moving.
		if (GetSpeed() <= limitSpeed && Mathf.Abs(body.worldCenterOfMass.x - lastx) <= limitX && Mathf.Abs(body.worldCenterOfMass.y - lasty) <= limitY) {
			return true;
		}

		lastx = body.worldCenterOfMass.x;
		lasty = body.worldCenterOfMass.y;
        return false;
	}

	float sleepStayTime = 0f;
	void FixedUpdate() {
		if (isDoFix == false)
			return;
		if (bStartCheck && body.IsAwake()) {
			
			// One moving step resets passTime, so the body sleeps only after staying still for
			// startSleepTime (0.4 s by default) without a break.
			if (isInShake()) {
				passTime += Time.deltaTime;
			}
			else {
				passTime = 0f;
			}

			if (passTime >= startSleepTime) {
				body.velocity = new Vector2(0f, 0f);
				body.angularVelocity = 0f;
				body.Sleep();
			}
		}
		else {
			// After the body has slept for staySleepTime, checking stays off until a new contact
			// turns it on again.
			if (bStartCheck && body.IsSleeping()) {
				sleepStayTime += Time.deltaTime;
				if (sleepStayTime >= staySleepTime) {
					sleepStayTime = 0f;
					passTime = 0f;

					bStartCheck = false;
				}
			}
			
		}
	}
}
