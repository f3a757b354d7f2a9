/*
 * Holds a PVP battle's units on a 12-by-6 grid so targets can be picked, and loads recorded
 * battles back as per-unit lists of keyframes. InitHeroBattleData puts each unit into the left
 * list (camp 1) or the right list, and selectTarget searches the opposing list using the grid's
 * step counts. ReadFromFile parses an INI file from the persistent data folder into _dicAllHero,
 * keyed by unit id, with help from ReadKeyFrame and str2Pos. scriptLoaderFromFTP returns a record
 * file's bytes: it reuses a local copy whose MD5 matches, and otherwise downloads the file and
 * saves it through SaveFile.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Scene;
using SLua;
using UI.Controller;
using UI.Model;
using UnityEngine;
using sdk;
using UI;

[CustomLuaClass]
public class BattlePVPRecord
{
	/// <summary>
	/// Turns a position index into a cell (getCube) and counts grid steps between two positions;
	/// CreateBattleRecord sets its size to 12 by 6.
	/// </summary>
	AStarMap _astarMap = new AStarMap();
	/// <summary>
	/// Keyframe lists per unit id, filled by ReadFromFile from both sides into this one map; Add
	/// throws if an id appears twice.
	/// </summary>
	Dictionary<int, List<KeyFrameBase>> _dicAllHero = new Dictionary<int, List<KeyFrameBase>>();

	public delegate byte[] LoadCompleteDelegate(string fn);
	public LoadCompleteDelegate loadComplete = null;
	List<HeroBattleData> _listHeroDataLeft = new List<HeroBattleData>(); //我方排序好的HeroBattleData集合
	List<HeroBattleData> _listHeroDataRight = new List<HeroBattleData>(); //敌方排序好的HeroBattleData集合
	//-----------------------------------------------------------
	//创录制
	//-----------------------------------------------------------
	public void CreateBattleRecord()
	{
		_dicAllHero.Clear();

		//初始化A星地图
		_astarMap.InitMapConfig(12, 6);
	}

	//目标选取规则
	List<int> tmpTarget = new List<int>();
	/// <summary>
	/// Returns the position of the nearest living enemy by grid steps, or 0 when no enemy is alive.
	/// </summary>
	public int selectTarget(HeroBattleData hero) {
		int range = 99; //规则1 距离
		int target = 0;
		List<HeroBattleData> listTarget = hero.camp == 1 ? _listHeroDataRight : _listHeroDataLeft;

		//找坐标
		HeroBattleData tarHero;
		for (int i = 0; i < listTarget.Count; i++) {
			tarHero = listTarget[i];
			if (tarHero.life <= 0)
				continue;
			// Tie-break: a later enemy at the same step count replaces the current pick only if it
			// shares the hero's cube y. With two enemies 2 steps away, the first in another row
			// and the second in the same row, the second is chosen.
			if (_astarMap.getSteps(hero.pos, tarHero.pos) == range && hero.cube.y == tarHero.cube.y) {
				target = tarHero.pos;
			}
			else if (_astarMap.getSteps(hero.pos, tarHero.pos) < range) {
				range = _astarMap.getSteps(hero.pos, tarHero.pos);
				target = tarHero.pos;
			}
		}

		return target;
	}

	//清空HeroBattleData数据
	public void ClearHeroBattleData()
	{
		// InitHeroBattleData only appends, so call this before registering a new set of units.
		_listHeroDataLeft.Clear();
		_listHeroDataRight.Clear();
	}

	//创建战场HeroBattleData数据
	public void InitHeroBattleData(int camp, int pos, float attack, float life, float crit, float critParam, float atkCD)
	{
		HeroBattleData data = new HeroBattleData();
		data.camp = camp;
		data.pos = pos;
		// The cube is computed once, here from pos; selectTarget later compares its y to break
		// ties.
		data.cube = _astarMap.getCube(pos);
		data.attack = attack;
		data.life = life;
		data.crit = crit;
		data.critParam = critParam;
		data.atkCD = atkCD;
		data.bDead = false;

		// Camp 1 goes to the left list and any other camp value to the right list; selectTarget
		// uses the same split to find the opposing side.
		if (camp == 1)
			_listHeroDataLeft.Add(data);
		else
			_listHeroDataRight.Add(data);
	}

	//------------------------------------------------------------------
	//记录
	//------------------------------------------------------------------
	public void CreateRecord_Update(float deltaTime)
	{
	}

	//------------------------------------------------------------------
	//回放
	//------------------------------------------------------------------
	public void ReadFromFile(string filename)
	{
		// Starts from an empty map, so a second read replaces the earlier data instead of merging
		// with it.
		_dicAllHero.Clear();

		QuanoRia_INIParser ini = new QuanoRia_INIParser();
		// Reads persistentDataPath/BattlePVPRecord/ plus filename and .ini, the folder that
		// SaveFile writes to.
		ini.Open(String.Format("{0}/BattlePVPRecord/{1}.ini", Application.persistentDataPath, filename));
		// Section team holds n and three comma-separated lists (pos, id, keys), where keys is the
		// number of keyframe sections for each unit. If any list has fewer than n entries, the
		// loop below throws IndexOutOfRangeException.
		int n = ini.ReadValue("team", "n", 0);
		string strPos = ini.ReadValue("team", "pos", "");
		string strID = ini.ReadValue("team", "id", "");
		string strKeys = ini.ReadValue("team", "keys", "");

		string[] posArr = strPos.Split(',');
		string[] idArr = strID.Split(',');
		string[] keysArr = strKeys.Split(',');
		int[] tpos = new int[n];
		int[] tid = new int[n];
		int[] tkeys = new int[n];
		for (int i = 0; i < n; i++) {
			// An entry that fails to parse leaves 0 in the array instead of throwing.
			int.TryParse(posArr[i], out tpos[i]);
			int.TryParse(idArr[i], out tid[i]);
			int.TryParse(keysArr[i], out tkeys[i]);
		}

		for (int i = 0; i < n; i++) {
			List<KeyFrameBase> tlist = new List<KeyFrameBase>();
			for (int i2 = 0; i2 < tkeys[i]; i2++) {
				// Sections are named 1_, then the unit id, an underscore and the frame index, e.g.
				// 1_1005_0 for unit 1005's first frame. A null result is dropped, so a list can be
				// shorter than keys.
				KeyFrameBase tdata = ReadKeyFrame(ini, "1_" + tid[i] + "_" + i2);
				if (tdata != null)
					tlist.Add(tdata);
			}
			_dicAllHero.Add(tid[i], tlist);
		}

		//以下是右边英雄
		int n2 = ini.ReadValue("team", "n2", 0);
		string strPos2 = ini.ReadValue("team", "pos2", "");
		string strID2 = ini.ReadValue("team", "id2", "");
		string strKeys2 = ini.ReadValue("team", "keys2", "");

		string[] posArr2 = strPos2.Split(',');
		string[] idArr2 = strID2.Split(',');
		string[] keysArr2 = strKeys2.Split(',');
		int[] tpos2 = new int[n2];
		int[] tid2 = new int[n2];
		int[] tkeys2 = new int[n2];
		for (int i = 0; i < n2; i++) {
			int.TryParse(posArr2[i], out tpos2[i]);
			int.TryParse(idArr2[i], out tid2[i]);
			int.TryParse(keysArr2[i], out tkeys2[i]);
		}

		for (int i = 0; i < n2; i++) {
			List<KeyFrameBase> tlist = new List<KeyFrameBase>();
			for (int i2 = 0; i2 < tkeys2[i]; i2++) {
				KeyFrameBase tdata = ReadKeyFrame(ini, "1_" + tid2[i] + "_" + i2);
				if (tdata != null)
					tlist.Add(tdata);
			}
			_dicAllHero.Add(tid2[i], tlist);
		}
		
	}


	/// <summary>
	/// Parses x,y,z with the invariant culture, so the decimal separator is always a dot. Empty
	/// input gives Vector3.zero, fewer than three parts throws, and a part that fails to parse
	/// becomes 0.
	/// </summary>
	Vector3 str2Pos(string sPos) {
		if (string.IsNullOrEmpty(sPos))
			return Vector3.zero;
		Vector3 tpos = new Vector3();
		string[] posArr = sPos.Split(',');
		float.TryParse(posArr[0], NumberStyles.Float, CultureInfo.InvariantCulture, out tpos.x);
		float.TryParse(posArr[1], NumberStyles.Float, CultureInfo.InvariantCulture, out tpos.y);
		float.TryParse(posArr[2], NumberStyles.Float, CultureInfo.InvariantCulture, out tpos.z);
		return tpos;
	}

	/// <summary>
	/// The t key picks the record class, from 1 (RecordTowardData) to 8 (RecordDeadEffectData), and
	/// every class reads k as its keyframe time. Any other t, including a missing one that defaults
	/// to 0, returns null.
	/// </summary>
	KeyFrameBase ReadKeyFrame(QuanoRia_INIParser ini, string iniTitle) {
		int type = ini.ReadValue(iniTitle, "t", 0);
		switch (type) {
			case 1:
				RecordTowardData tt = new RecordTowardData();
				tt.nType = type;
				tt.keyFrameTime = (float)ini.ReadValue(iniTitle, "k", 0d);
				// f defaults to 1, so a missing key gives turnRight true.
				tt.turnRight = ini.ReadValue(iniTitle, "f", 1) == 1;
				return tt;
			case 2:
				RecordMoveData tm = new RecordMoveData();
				tm.nType = type;
				tm.keyFrameTime = (float)ini.ReadValue(iniTitle, "k", 0d);

				tm.startPos = str2Pos(ini.ReadValue(iniTitle, "s", ""));
				tm.endPos = str2Pos(ini.ReadValue(iniTitle, "e", ""));
				tm.castTime = (float)ini.ReadValue(iniTitle, "c", 0d);
				return tm;
			case 3:
				RecordSkillData ts = new RecordSkillData();
				ts.nType = type;
				ts.keyFrameTime = (float)ini.ReadValue(iniTitle, "k", 0d);

				ts.iFireSkillID = ini.ReadValue(iniTitle, "i", 0);
				ts.targetID = ini.ReadValue(iniTitle, "tar", 0);
				return ts;
			case 4:
				RecordSkillEffectData tse = new RecordSkillEffectData();
				tse.nType = type;
				tse.keyFrameTime = (float)ini.ReadValue(iniTitle, "k", 0d);

				tse.iFireSkillID = ini.ReadValue(iniTitle, "i", 0);
				tse.targetID = ini.ReadValue(iniTitle, "tar", 0);
				tse.pos = str2Pos(ini.ReadValue(iniTitle, "p", ""));
				return tse;
			case 5:
				RecordSkillEffectFlyData tsef = new RecordSkillEffectFlyData();
				tsef.nType = type;
				tsef.keyFrameTime = (float)ini.ReadValue(iniTitle, "k", 0d);

				tsef.iFireSkillID = ini.ReadValue(iniTitle, "i", 0);
				tsef.targetID = ini.ReadValue(iniTitle, "tar", 0);

				tsef.startPos = str2Pos(ini.ReadValue(iniTitle, "s", ""));
				tsef.endPos = str2Pos(ini.ReadValue(iniTitle, "e", ""));
				tsef.flyType = ini.ReadValue(iniTitle, "f", 0);
				tsef.param = str2Pos(ini.ReadValue(iniTitle, "p", ""));
				tsef.castTime = (float)ini.ReadValue(iniTitle, "c", 0d);
				return tsef;
			case 6:
				RecordHurtData th = new RecordHurtData();
				th.nType = type;
				th.keyFrameTime = (float)ini.ReadValue(iniTitle, "k", 0d);

				th.iHurt = ini.ReadValue(iniTitle, "h", 0);
				// Only a stored 1 counts as a critical hit.
				th.bCrit = ini.ReadValue(iniTitle, "cri", 0) == 1;
				return th;
			case 7:
				RecordDeadData td = new RecordDeadData();
				td.nType = type;
				td.keyFrameTime = (float)ini.ReadValue(iniTitle, "k", 0d);
				return td;
			case 8:
				RecordDeadEffectData tde = new RecordDeadEffectData();
				tde.nType = type;
				tde.keyFrameTime = (float)ini.ReadValue(iniTitle, "k", 0d);

				tde.pos = str2Pos(ini.ReadValue(iniTitle, "p", ""));
				return tde;
			default:
				break;
		}
		return null;
	}

	[DoNotToLua]
	public byte[] scriptLoaderFromFTP(string fileName, string filemd5)
	{
		byte[] bytes = null;
		string localPath = Application.persistentDataPath + "/BattlePVPRecord/" + fileName;
		bool isDownLoadAgain = false;
		if (File.Exists(localPath)) {
			bytes = File.ReadAllBytes(localPath);
			// The hash is compared with the caller's string by exact equality, so both sides must
			// format the MD5 the same way.
			string md5File = TextUtils.MD5(bytes);
			if (!filemd5.Equals(md5File))
				isDownLoadAgain = true;
		}
		else {
			isDownLoadAgain = true;
		}

		if (isDownLoadAgain) {
			// The client time in the query makes each request URL different. The empty loop spins
			// until the download completes, blocking the calling thread.
			WWW www = new WWW(SDKManager.PVPDownloadUrl + fileName + "?p=" + UtilTools.GetClientTime());
			while (!www.isDone) {
			}

			bytes = www.bytes;
			string md5File = TextUtils.MD5(bytes);
			// Only bytes that match the expected hash are saved and returned; on a mismatch the
			// method returns null and any old local file stays as it was.
			if (filemd5.Equals(md5File)) {
				SaveFile(bytes, fileName);
			}
			else {
				return null;
			}
		}
		return bytes;
	}

	/// <summary>
	/// save download file
	/// </summary>
	/// <param name="bytes"></param>
	/// <param name="fileName"></param>
	void SaveFile(byte[] bytes, string fileName)
	{
		// Writes to the target name plus temp first and then swaps it in, so a failed write leaves
		// the previous file in place. Every failure returns silently.
		string saveFileName = Application.persistentDataPath + "/BattlePVPRecord/" + fileName;
		string saveTempFileName = string.Format("{0}temp", saveFileName);
		string dir = Path.GetDirectoryName(saveFileName);
		FileStream fs;

		try {
			Directory.CreateDirectory(dir);
			File.SetAttributes(dir, FileAttributes.Normal);
			fs = new FileStream(saveTempFileName, FileMode.Create, FileAccess.Write);
		}
		catch (Exception) {
			return;
		}

		try {
			fs.Write(bytes, 0, bytes.Length);
			fs.Flush();
			fs.Close();
		}
		catch (Exception) {
			// Closing flushes again and may throw, but it releases the handle either way.
			try {
				fs.Close();
			}
			catch (Exception) {
			}
			return;
		}

		try {
			// File.Move throws when the target exists, so the old file is deleted first; clearing
			// its attributes lets a read-only file be deleted.
			if (File.Exists(saveFileName)) {
				File.SetAttributes(saveFileName, FileAttributes.Normal);
				File.Delete(saveFileName);
			}
			File.Move(saveTempFileName, saveFileName);
		}
		catch (Exception) {
		}
	}
}
