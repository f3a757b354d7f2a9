/*
 * Keeps named pools of reusable cells in one lazily created shared instance. InitPool registers a
 * pool under its name, replacing any earlier one, and with createNow fills its idle list with
 * poolSize cells. GetOne pops the last idle cell, or creates one when none is idle. RecycleOne
 * finds the pool by the name stamped on the cell at creation and moves the cell from the active
 * list to the idle one.
 */
using System.Collections.Generic;

public class PoolsMgr {
	static PoolsMgr _instance;
	Dictionary<string, PoolsOnePool> _dicPools = new Dictionary<string, PoolsOnePool>();

	public delegate PoolsCellBase CreateCellDelegate();
	public delegate void DeleteCellDelegate(PoolsCellBase cell);

	public static PoolsMgr getInstance() {
		if (_instance == null) {
			_instance = new PoolsMgr();
		}
		return _instance;
	}

	public void InitPool(string name, CreateCellDelegate create, DeleteCellDelegate delete, int poolSize, bool createNow) {
		PoolsOnePool pool = new PoolsOnePool();
		pool.poolName = name;
		pool.createCellFunc = create;
		pool.deleteCellFunc = delete;
		pool.poolSize = poolSize;
		pool.list_active = new List<PoolsCellBase>();
		pool.list_unactive = new List<PoolsCellBase>();
		_dicPools[name] = pool;

		if (createNow) {
			for (int i = 0; i < poolSize; i++) {
				pool.list_unactive.Add(NewCell(pool));
			}
			pool.createComplete = true;
		}
	}

	PoolsCellBase NewCell(PoolsOnePool pool) {
		PoolsCellBase cell = pool.createCellFunc();
		cell.poolName = pool.poolName;
		pool.count++;
		return cell;
	}

	public PoolsCellBase GetOne(string name) {
		// An unknown pool name throws KeyNotFoundException.
		PoolsOnePool pool = _dicPools[name];
		PoolsCellBase cell;
		if (pool.list_unactive.Count > 0) {
			cell = pool.list_unactive[pool.list_unactive.Count - 1];
			pool.list_unactive.RemoveAt(pool.list_unactive.Count - 1);
		}
		else {
			cell = NewCell(pool);
		}
		pool.list_active.Add(cell);
		return cell;
	}

	public void RecycleOne(PoolsCellBase cell) {
		PoolsOnePool pool = _dicPools[cell.poolName];
		pool.list_active.Remove(cell);
		pool.list_unactive.Add(cell);
	}
}
