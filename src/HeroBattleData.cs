/*
 * One battle hero's camp, map position and cell, combat numbers and dead flag.
 */
using UnityEngine;

namespace UI.Model {
	public class HeroBattleData {
		public int camp;
		public int pos;
		public Vector2 cube;
		public float attack;
		public float life;
		public float crit;
		public float critParam;
		public float atkCD;
		public bool bDead;
	}
}
