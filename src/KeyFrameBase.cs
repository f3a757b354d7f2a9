/*
 * Replay key frames: each carries a type number and its time, and each subclass adds the data of
 * one event kind: facing, a move between two points with a cast time, a skill cast on a target, a
 * skill effect at a spot or flying between two points, damage with a crit flag, and a death with
 * or without an effect position.
 */
using UnityEngine;

public class KeyFrameBase {
	public int nType;
	public float keyFrameTime;
}

public class RecordTowardData : KeyFrameBase {
	public bool turnRight;
}

public class RecordMoveData : KeyFrameBase {
	public Vector3 startPos;
	public Vector3 endPos;
	public float castTime;
}

public class RecordSkillData : KeyFrameBase {
	public int iFireSkillID;
	public int targetID;
}

public class RecordSkillEffectData : KeyFrameBase {
	public int iFireSkillID;
	public int targetID;
	public Vector3 pos;
}

public class RecordSkillEffectFlyData : KeyFrameBase {
	public int iFireSkillID;
	public int targetID;
	public Vector3 startPos;
	public Vector3 endPos;
	public int flyType;
	public Vector3 param;
	public float castTime;
}

public class RecordHurtData : KeyFrameBase {
	public int iHurt;
	public bool bCrit;
}

public class RecordDeadData : KeyFrameBase {
}

public class RecordDeadEffectData : KeyFrameBase {
	public Vector3 pos;
}
