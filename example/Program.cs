// The host's part: Unity's frame loop, input and collisions, and the calls of the game's Lua scripts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using sdk;
using UI.Model;
using UnityEngine;

class Program {
	/// <summary>
	/// Runs count frames of 0.02 s each; 50 frames make one second of game time.
	/// </summary>
	static void Frames(int count) {
		for (int i = 0; i < count; i++)
			Engine.RunFrame(0.02f);
	}

	/// <summary>
	/// Reads a private instance field by reflection; a wrong name makes GetField return null, so
	/// GetValue throws NullReferenceException, and a wrong T throws InvalidCastException.
	/// </summary>
	static T Field<T>(object target, string name) {
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	static void Main(string[] args) {
		// The replay file's path is the one required argument; its folder is served below.
		string replay = Path.GetFullPath(args[0]);
		// One folder per process id, so parallel runs keep apart caches; it is deleted at the end.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "pvp-example-" + Environment.ProcessId);

		// Camera drag scrolling: press, drag 200 px down, release.
		GameObject cameras = new GameObject("Cameras");
		cameras.transform.parent = new GameObject("Scene").transform;
		// The camera sits at Scene/Cameras/SceneCamera, the path DragScollTests expects the drag
		// code to find.
		GameObject camera = new GameObject("SceneCamera");
		camera.transform.parent = cameras.transform;
		DragScollMono drag = new GameObject("DragScoll").AddComponent<DragScollMono>();
		drag.ResetCameraDefaultPos();
		Input.mousePosition = new Vector3(0f, 400f, 0f);
		Input.buttonDown = true;
		Frames(1);
		for (int i = 1; i <= 4; i++) {
			// The pointer goes to 350, 300, 250, 200, one step a frame; buttonDown was already
			// cleared after the first frame.
			Input.mousePosition.y = 400f - 50f * i;
			Frames(1);
		}
		Console.WriteLine("camera after a 200 px drag: {0}", camera.transform.localPosition);
		Input.buttonUp = true;
		// 60 frames give 1.2 s after the release.
		Frames(60);
		Console.WriteLine("camera after the release glides and bounces back: {0}", camera.transform.localPosition);

		// Ball settling and hits.
		GameObject ballGo = new GameObject("ball");
		Rigidbody2D body = ballGo.AddComponent<Rigidbody2D>();
		ballGo.AddComponent<CircleCollider2D>();
		CircleHitMono ball = ballGo.AddComponent<CircleHitMono>();
		ball.stop = new PhysicsMaterial2D();
		ball.move = new PhysicsMaterial2D();
		ball.isDoFix = true;
		ball.SetPhysicsMaterial(0);
		ball.onHit = (from, tarGo) => Console.WriteLine("onHit: {0} hit {1}", from.name, tarGo.name);
		GameObject other = new GameObject("ball");
		other.AddComponent<CircleCollider2D>();
		// A slow speed of 0.1; CircleHitTests expects a slow ball asleep within 22 frames, and 25
		// are run below.
		ball.velocity = new Vector2(0.1f, 0f);
		ballGo.SendMessage("OnCollisionEnter2D", new Collision2D(other.GetComponent<CircleCollider2D>()));
		ballGo.SendMessage("OnCollisionEnter2D", new Collision2D(other.GetComponent<CircleCollider2D>()));
		Frames(25);
		Console.WriteLine("ball: stop material {0}, asleep {1}, speed {2}", body.sharedMaterial == ball.stop, body.IsSleeping(), ball.GetSpeed());

		// Timed moves.
		GameObject mover = new GameObject("mover");
		// 3 units at 0.04 a frame, as MoveTests measures at speed 2, take 75 frames, so 80 frames
		// let it arrive and print iParam 7.
		MoveManager.getInstance().StartMove(mover, new Vector3(3f, 0f, 0f), 2f, (go, iParam) => {
			Console.WriteLine("moved {0} to {1}, iParam {2}", go.name, go.transform.localPosition, iParam);
		}, 7);
		Frames(80);

		// Battle setup and target selection.
		BattlePVPRecord record = new BattlePVPRecord();
		record.CreateBattleRecord();
		// On the 12-wide map 14 is cell (1,1), 18 is (5,1) and 40 is (3,3), both 4 steps from 14;
		// BattleTests expects the same-row enemy, 18.
		record.InitHeroBattleData(1, 14, 10f, 100f, 0.1f, 1.5f, 1f);
		record.InitHeroBattleData(2, 18, 10f, 100f, 0.1f, 1.5f, 1f);
		record.InitHeroBattleData(2, 40, 10f, 100f, 0.1f, 1.5f, 1f);
		HeroBattleData left = Field<List<HeroBattleData>>(record, "_listHeroDataLeft")[0];
		// Index 1 is the hero at 40, since the right list keeps the order of the calls.
		HeroBattleData right = Field<List<HeroBattleData>>(record, "_listHeroDataRight")[1];
		Console.WriteLine("target of the left hero at 14: {0}", record.selectTarget(left));
		Console.WriteLine("target of the right hero at 40: {0}", record.selectTarget(right));

		// Replay download, cache and loading.
		string fileName = Path.GetFileName(replay);
		using (ReplayServer server = new ReplayServer(Path.GetDirectoryName(replay))) {
			SDKManager.PVPDownloadUrl = server.Url;
			// The expected MD5 is the file's own.
			byte[] bytes = record.scriptLoaderFromFTP(fileName, TextUtils.MD5(File.ReadAllBytes(replay)));
			Console.WriteLine("downloaded {0}: {1} bytes, cached {2}", fileName, bytes.Length, File.Exists(Application.persistentDataPath + "/BattlePVPRecord/" + fileName));
			Console.WriteLine("with a wrong MD5: {0}", record.scriptLoaderFromFTP(fileName, "0") == null ? "null" : "bytes");
		}
		record.ReadFromFile(Path.GetFileNameWithoutExtension(fileName));
		foreach (KeyValuePair<int, List<KeyFrameBase>> hero in Field<Dictionary<int, List<KeyFrameBase>>>(record, "_dicAllHero")) {
			Console.WriteLine("hero {0}: {1}", hero.Key, string.Join(", ", hero.Value.Select(f => f.GetType().Name + " at " + f.keyFrameTime)));
		}
		Directory.Delete(Application.persistentDataPath, true);
	}
}
