/*
 * Checks that BattlePVPRecord parses an ini replay into per-hero key frame lists, and that
 * scriptLoaderFromFTP downloads, checks by MD5 and caches replay files. Each NewDataPath call
 * points the static Application.persistentDataPath at a fresh temporary folder and records it so
 * Dispose deletes it. Load writes a file into the cache folder, has the record read it by name,
 * then pulls the private _dicAllHero field out by reflection. The download tests serve a second
 * folder through ReplayServer, whose Url goes into SDKManager.PVPDownloadUrl.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using sdk;
using UnityEngine;
using Xunit;

public class ReplayTests : IDisposable {
	BattlePVPRecord record = new BattlePVPRecord();
	List<string> folders = new List<string>();
	/// <summary>
	/// The folder the record reads from and caches into; it has to be the data path made last.
	/// </summary>
	string cache;

	public ReplayTests() {
		cache = NewDataPath();
	}

	public void Dispose() {
		foreach (string folder in folders)
			Directory.Delete(folder, true);
	}

	/// <summary>
	/// Each call moves persistentDataPath to a new unique folder with a BattlePVPRecord subfolder,
	/// and returns that subfolder with a trailing slash so file names can be appended.
	/// </summary>
	string NewDataPath() {
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "pvp-tests-" + Guid.NewGuid().ToString("N"));
		folders.Add(Application.persistentDataPath);
		Directory.CreateDirectory(Application.persistentDataPath + "/BattlePVPRecord");
		return Application.persistentDataPath + "/BattlePVPRecord/";
	}

	Dictionary<int, List<KeyFrameBase>> Load(string name, string text) {
		File.WriteAllText(cache + name + ".ini", text);
		// The file is written as name.ini but read by the bare name.
		record.ReadFromFile(name);
		return TestHost.Field<Dictionary<int, List<KeyFrameBase>>>(record, "_dicAllHero");
	}

	[Fact]
	public void ReadFromFileLoadsEveryHerosKeyFrames() {
		// The team section lists two groups, with no suffix and with suffix 2, whose id and keys
		// give each hero and its frame count; sections named 1_id_index hold the frames, and t
		// picks the class: 1 toward, 2 move, 5 fly, 6 hurt, 4 effect, 8 dead effect.
		var heroes = Load("battle", "[team]\nn=2\npos=1,2\nid=11,12\nkeys=2,1\nn2=1\npos2=9\nid2=21\nkeys2=3\n"
			+ "[1_11_0]\nt=1\nk=0.5\nf=0\n[1_11_1]\nt=2\nk=1\ns=1,2,3\ne=4,5,6\nc=0.25\n"
			+ "[1_12_0]\nt=5\nk=2\ni=7\ntar=21\ns=0,1,0\ne=2,1,0\nf=3\np=1,1,1\nc=0.75\n"
			+ "[1_21_0]\nt=6\nk=3\nh=120\ncri=1\n[1_21_1]\nt=4\nk=3.5\ni=8\ntar=11\np=9,8,7\n[1_21_2]\nt=8\nk=4\np=1,0,2\n");

		Assert.Equal(new[] { 11, 12, 21 }, heroes.Keys);
		RecordTowardData toward = Assert.IsType<RecordTowardData>(heroes[11][0]);
		Assert.Equal(1, toward.nType);
		Assert.Equal(0.5f, toward.keyFrameTime);
		Assert.False(toward.turnRight);
		RecordMoveData move = Assert.IsType<RecordMoveData>(heroes[11][1]);
		Assert.Equal(new Vector3(1f, 2f, 3f), move.startPos);
		Assert.Equal(new Vector3(4f, 5f, 6f), move.endPos);
		Assert.Equal(0.25f, move.castTime);
		RecordSkillEffectFlyData fly = Assert.IsType<RecordSkillEffectFlyData>(heroes[12][0]);
		// nType holds the t value and keyFrameTime the k value.
		Assert.Equal(new object[] { 5, 2f, 7, 21, 3, 0.75f }, new object[] { fly.nType, fly.keyFrameTime, fly.iFireSkillID, fly.targetID, fly.flyType, fly.castTime });
		Assert.Equal(new Vector3(2f, 1f, 0f), fly.endPos);
		Assert.Equal(new Vector3(1f, 1f, 1f), fly.param);
		RecordHurtData hurt = Assert.IsType<RecordHurtData>(heroes[21][0]);
		Assert.Equal(120, hurt.iHurt);
		Assert.True(hurt.bCrit);
		RecordSkillEffectData effect = Assert.IsType<RecordSkillEffectData>(heroes[21][1]);
		Assert.Equal(new object[] { 8, 11, 3.5f }, new object[] { effect.iFireSkillID, effect.targetID, effect.keyFrameTime });
		Assert.Equal(new Vector3(9f, 8f, 7f), effect.pos);
		Assert.Equal(new Vector3(1f, 0f, 2f), Assert.IsType<RecordDeadEffectData>(heroes[21][2]).pos);
	}

	[Fact]
	public void KeyFrameRules() {
		// keys=3 declares three frames, but the first has t=9, and the third has k=x and an empty
		// s.
		var heroes = Load("rules", "[team]\nn=1\npos=1\nid=5\nkeys=3\n"
			+ "[1_5_0]\nt=9\nk=1\n[1_5_1]\nt=1\nk=2\n[1_5_2]\nt=2\nk=x\ns=\n");

		// the frame of unknown type is skipped
		Assert.Equal(2, heroes[5].Count);
		// a missing f faces right
		Assert.True(((RecordTowardData)heroes[5][0]).turnRight);
		// an empty position gives zero, and a time that does not parse the default
		RecordMoveData move = (RecordMoveData)heroes[5][1];
		Assert.Equal(Vector3.zero, move.startPos);
		Assert.Equal(0f, move.keyFrameTime);

		// a second file on the same instance replaces the first
		heroes = Load("second", "[team]\nn2=1\npos2=1\nid2=6\nkeys2=1\n[1_6_0]\nt=7\nk=4\n");
		// Only the suffix-2 group is present here, and hero 5 from the earlier file is gone.
		Assert.Equal(new[] { 6 }, heroes.Keys);
		Assert.IsType<RecordDeadData>(heroes[6][0]);

		// a position reads the same under a culture with a decimal comma
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		// Under de-DE the decimal separator is a comma, so 1.5 would not read as 1.5 if parsing
		// followed the current culture.
		heroes = Load("culture", "[team]\nn=1\npos=1\nid=7\nkeys=1\n[1_7_0]\nt=8\nk=1\np=1.5,0,0\n");
		CultureInfo.CurrentCulture = culture;
		Assert.Equal(new Vector3(1.5f, 0f, 0f), ((RecordDeadEffectData)heroes[7][0]).pos);
	}

	[Fact]
	public void DownloadsAndCachesAReplayWithTheRightMD5() {
		string served = NewDataPath();
		File.WriteAllText(served + "r1.ini", "[team]\nn=0\n");
		// The expected hash comes from the exact bytes the server will send.
		string md5 = TextUtils.MD5(File.ReadAllBytes(served + "r1.ini"));
		// The cache folder is made after the served one, so the record caches into a folder of its
		// own.
		cache = NewDataPath();
		using (ReplayServer server = new ReplayServer(served)) {
			SDKManager.PVPDownloadUrl = server.Url;

			Assert.Equal("[team]\nn=0\n", System.Text.Encoding.UTF8.GetString(record.scriptLoaderFromFTP("r1.ini", md5)));
		}
		Assert.Equal("[team]\nn=0\n", File.ReadAllText(cache + "r1.ini"));
		Assert.False(File.Exists(cache + "r1.initemp"));
	}

	[Fact]
	public void DownloadCacheRules() {
		string served = NewDataPath();
		File.WriteAllText(served + "new.ini", "new");
		cache = NewDataPath();
		// At first old.ini exists only in the cache, and new.ini only on the server.
		using (ReplayServer server = new ReplayServer(served)) {
			SDKManager.PVPDownloadUrl = server.Url;

			// a cached file with the right MD5 comes back without the server having it
			File.WriteAllText(cache + "old.ini", "old");
			Assert.Equal("old"u8.ToArray(), record.scriptLoaderFromFTP("old.ini", TextUtils.MD5("old"u8.ToArray())));
			// a wrong MD5 gives null and caches nothing
			Assert.Null(record.scriptLoaderFromFTP("new.ini", TextUtils.MD5("other"u8.ToArray())));
			Assert.False(File.Exists(cache + "new.ini"));
			// a cached file whose MD5 no longer matches is downloaded again and replaced
			File.WriteAllText(cache + "new.ini", "stale");
			Assert.Equal("new"u8.ToArray(), record.scriptLoaderFromFTP("new.ini", TextUtils.MD5("new"u8.ToArray())));
			Assert.Equal("new", File.ReadAllText(cache + "new.ini"));
		}
	}
}
