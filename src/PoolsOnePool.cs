/*
 * Holds one named pool's state for PoolsMgr: its create and delete callbacks, its sizes, and its
 * lists of active and inactive cells.
 */
using System.Collections.Generic;
using UnityEngine;
using Scene;
using UI.Controller;
using SLua;

public class PoolsOnePool {
    public string poolName;
    public PoolsMgr.CreateCellDelegate createCellFunc;
    public PoolsMgr.DeleteCellDelegate deleteCellFunc;
    public int count;
    public int poolSize;
    public bool createComplete = false;

    public List<PoolsCellBase> list_active;
    public List<PoolsCellBase> list_unactive;
}
