using System;
using UnityEngine;

/// <summary>
/// Positions run 1..width*height row by row; a cube is the cell's column (x) and row (y) from 0.
/// </summary>
public class AStarMap {
	int _width;

	public void InitMapConfig(int width, int height) {
		_width = width;
	}

	public Vector2 getCube(int pos) {
		return new Vector2((pos - 1) % _width, (pos - 1) / _width);
	}

	// No cell is blocked, so the shortest path over the four neighbours is the column difference
	// plus the row difference.
	public int getSteps(int from, int to) {
		Vector2 a = getCube(from);
		Vector2 b = getCube(to);
		return (int)(Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y));
	}
}
