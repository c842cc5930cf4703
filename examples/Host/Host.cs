/*
 * The host example: the engine's host part and no more. It builds the Menu and Main scenes as the
 * editor would hold them (blank placeholder art, named for its fields), runs frames of 1/60 s and
 * hands the player's input lines to the engine stand-in.
 * Usage: Host [Menu|Main] [INPUTFILE]; without a file the lines come from standard input:
 *   SECONDS click X Y | key NAME | touch X Y | release | type TEXT | show
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Host.Register();
		Host.Start(args.Length > 0 ? args[0] : "Menu");
		// Standard input is read to its end before any frame runs, so piped lines are played only
		// once the writer closes. Splitting on '\n' can leave a trailing '\r', which the Trim in
		// Run removes.
		Host.Run(args.Length > 1 ? File.ReadAllLines(args[1]) : Console.In.ReadToEnd().Split('\n'), true);
	}
}

/// <summary>
/// Shared static state: clickSound is made by Register and used by both scene builders, and show is
/// set by a "show" line and used up by the next Frame. Register must therefore run before Start.
/// </summary>
public static class Host
{
	static AudioClip clickSound;
	static bool show;

	/// Registers the scene builders and the Resources.
	public static void Register()
	{
		// Engine.LoadScene calls these builders after it has destroyed the previous scene. It also
		// calls them for Application.LoadLevel, so a scene is rebuilt from scratch each time it is
		// loaded.
		Engine.scenes["Menu"] = MenuScene;
		Engine.scenes["Main"] = MainScene;
		clickSound = new AudioClip();
		clickSound.name = "click";
		clickSound.length = 0.2f;
		// Each of the twelve note names gives two resources, Object_ and Cloud_. Both are taken
		// out of the scene by Engine.Prefab, so they get no messages until something instantiates
		// them.
		foreach (string note in new string[] { "A", "B", "C", "D", "E", "F", "G", "ASharp", "CSharp", "DSharp", "FSharp", "GSharp" })
		{
			Engine.resources["Object_" + note] = Prefab("Object_" + note, 1, 1, new Vector3());
			Engine.resources["Cloud_" + note] = Prefab("Cloud_" + note, 1, 1, new Vector3());
		}
		foreach (string name in new string[] { "hq_none", "hq_bad", "hq_good", "hq_great", "hq_perfect", "SkyBG_night" })
		{
			Engine.resources[name] = Art(name);
		}
	}

	public static void Start(string scene)
	{
		// Resetting frameCount makes the times in the input lines count from this scene's first
		// frame. The scene's Start messages run only in that first Frame, not here.
		Engine.frameCount = 0;
		Engine.quit = false;
		Engine.LoadScene(scene);
	}

	/// Runs frames through the input lines, at the wall clock's pace when asked; ends after the last line or when the game quits.
	public static void Run(IEnumerable<string> lines, bool pace)
	{
		Stopwatch clock = Stopwatch.StartNew();
		// The frame count at entry is the zero point for pacing. Frames run before this call are
		// not waited for.
		int first = Engine.frameCount;
		foreach (string line in lines)
		{
			// At most three pieces, so the text after "type" keeps its spaces. A blank line or a
			// line of one word is skipped.
			string[] words = line.Trim().Split(new char[] { ' ' }, 3);
			if (words.Length < 2)
			{
				continue;
			}
			double at = double.Parse(words[0], CultureInfo.InvariantCulture);
			// Frames run until game time reaches the line's time, so its input lands in the next
			// frame. Example: for "0.5 click 10 20", frames 0 to 29 run, and at frame 30 (0.5 s)
			// the loop stops. The 1e-6 keeps float rounding of 30 * (1/60f) from adding a frame.
			// Lines with the same or an earlier time all feed one frame.
			while (Engine.frameCount * (double)Time.deltaTime < at - 1e-6 && !Engine.quit)
			{
				if (pace)
				{
					// Waits until the wall clock catches up with game time. Example: 30 frames in,
					// the target is 500 ms; with 480 ms elapsed it sleeps 20 ms. A lagging clock
					// gives 0, never a negative wait.
					Thread.Sleep(Math.Max(0, (int)((Engine.frameCount - first) * Time.deltaTime * 1000 - clock.ElapsedMilliseconds)));
				}
				Frame();
			}
			if (Engine.quit)
			{
				return;
			}
			string[] xy = words.Length > 2 ? words[2].Split(' ') : null;
			switch (words[1])
			{
				case "click":
					// GUI pixels, top left origin, as GUI.Button tests them against its Rect.
					Engine.click = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
					break;
				case "key":
					// The name must be a member of KeyCode; any other makes Enum.Parse throw.
					Engine.keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), words[2]));
					break;
				case "touch":
					Touch touch = new Touch();
					// Given from the top left, as GUI pixels; a touch counts from the bottom left
					touch.position = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), Screen.height - float.Parse(xy[1], CultureInfo.InvariantCulture));
					Engine.touches.Add(touch);
					break;
				case "release":
					// Every held touch is marked Ended. The next frame sees it so, and Frame then
					// removes it.
					SetTouches(TouchPhase.Ended);
					break;
				case "type":
					Engine.typed = words.Length > 2 ? words[2] : string.Empty;
					break;
				case "show":
					show = true;
					break;
			}
		}
		if (!Engine.quit)
		{
			// One more frame, so the input of the last line is seen even when no later line drives
			// the loop.
			Frame();
		}
	}

	/// <summary>
	/// Each frame's input lasts exactly one frame, because keys, click and typed text are cleared
	/// after the engine frame. Show runs before that clearing, so it prints what this frame drew.
	/// </summary>
	static void Frame()
	{
		Engine.Frame();
		if (show)
		{
			Show();
		}
		show = false;
		Engine.keys.Clear();
		// A touch is held, Stationary, until its release ends it
		Engine.touches.RemoveAll(t => t.phase == TouchPhase.Ended);
		SetTouches(TouchPhase.Stationary);
		Engine.click = null;
		Engine.typed = null;
	}

	static void SetTouches(TouchPhase phase)
	{
		// Touch is a struct, so each element is changed on a copy and written back into the list.
		for (int i = 0; i < Engine.touches.Count; i++)
		{
			Touch touch = Engine.touches[i];
			touch.phase = phase;
			Engine.touches[i] = touch;
		}
	}

	/// Prints what is on the screen in this frame.
	public static void Show()
	{
		// Engine.Frame has already counted the frame, so the minus 1 gives the time of the frame
		// just run.
		Console.WriteLine("--- {0:0.00} s, scene {1}", (Engine.frameCount - 1) * Time.deltaTime, Engine.sceneName);
		foreach (string drawn in Engine.drawn)
		{
			Console.WriteLine("gui " + drawn);
		}
		foreach (GUIText text in Engine.Parts<GUIText>().Where(t => t.enabled))
		{
			Console.WriteLine("text {0}: {1}", text.name, text.text.Replace("\n", " | "));
		}
		// Counts objects by name. Example: three instances of one prefab print as "Object_C(Clone)
		// x3".
		Console.WriteLine("objects: " + string.Join(", ", Engine.objects.GroupBy(o => o.name).Select(g => g.Key + " x" + g.Count())));
		foreach (tk2dAnimatedSprite sprite in Engine.Parts<tk2dAnimatedSprite>())
		{
			Console.WriteLine("sprite {0}: {1}", sprite.name, sprite.clip);
		}
		// Only renderers that have been given a _MainTex entry are printed; a null texture there
		// prints as "none".
		foreach (Renderer renderer in Engine.Parts<Renderer>().Where(r => r.material.textures.ContainsKey("_MainTex")))
		{
			Texture texture = renderer.material.textures["_MainTex"];
			Console.WriteLine("renderer {0}: {1}", renderer.name, texture == null ? "none" : texture.name);
		}
		foreach (AudioSource audio in Engine.Parts<AudioSource>().Where(a => a.isPlaying))
		{
			Console.WriteLine("audio {0}: {1} volume {2}", audio.name, audio.clip.name, audio.volume);
		}
	}

	static void MenuScene()
	{
		NewBehaviourScript menu = MainCamera().AddComponent<NewBehaviourScript>();
		menu.happy = Art("happy");
		menu.tune = Art("tune");
		menu.hour = Art("hour");
		menu.stop = Art("stop");
		menu.oneButton = Art("oneButton");
		menu.secondHaven = Art("secondHaven");
		menu.trinity = Art("trinity");
		menu.clickSound = clickSound;
	}

	static void MainScene()
	{
		GameObject camera = MainCamera();
		Main main = camera.AddComponent<Main>();
		LayerController layers = camera.AddComponent<LayerController>();
		// Hills are wider, slower and farther back (z 20) than trees (z 15).
		layers.Layers = new List<tk2dSprite> { Layer("Hill_A", 20, intervals.NONE, 2, 8), Layer("Hill_B", 20, intervals.NONE, 2, 6), Layer("Tree_A", 15, intervals.SHORT, 8, 3), Layer("Tree_B", 15, intervals.SHORT, 8, 2) };

		TrackLoader loader = new GameObject("TrackLoader").AddComponent<TrackLoader>();
		loader.tracklist = Text("tracklist");
		loader.main = main;
		// TrackLoader and Main hold each other, so both references are set before the first
		// frame's Start.
		main.loader = loader;

		main.player = new GameObject("player");
		main.player.transform.position = new Vector3(-8, 0, 4.5f);
		main.player.AddComponent<Renderer>();
		main.player.AddComponent<tk2dAnimatedSprite>();
		// Disabled, so the engine sends it neither Start nor Update until it is enabled.
		main.player.AddComponent<GhostScript>().enabled = false;
		main.background = Sprite("background", new Vector3(0, 0, 30), "SkyBG_day");
		main.hqeffect = Sprite("hqeffect", new Vector3(-8, 2, 4), "hq_none");
		main.musicholder = new GameObject("musicholder");
		main.debugtext = Text("debugtext");
		main.combocounter = Text("combocounter");
		main.energyBar = Text("energyBar");
		main.replay = Art("replay");
		main.stop = Art("stop");
		main.scorebox = Art("scorebox");
		main.topRight = Art("topRight");
		main.statScreen = Art("statScreen");
		main.scoreTexture = Art("scoreTexture");
		main.comboTexture = Art("comboTexture");

		// Five colours, each an "on" and an "off" sprite
		HpBarManager bar = new GameObject("HpBar").AddComponent<HpBarManager>();
		bar.sprites = new List<tk2dSprite>();
		foreach (string colour in new string[] { "green", "yellow", "orange", "red", "purple" })
		{
			bar.sprites.Add(Prefab("Bar_" + colour + "_on", 0.25f, 0.25f, new Vector3(0, 4.5f, 1)).AddComponent<tk2dSprite>());
			bar.sprites.Add(Prefab("Bar_" + colour + "_off", 0.25f, 0.25f, new Vector3(0, 4.5f, 1)).AddComponent<tk2dSprite>());
		}

		// The piano, where the camera sees it once Play has moved it up
		Play play = new GameObject("Play").AddComponent<Play>();
		play.main = main;
		play.piano = new GameObject("piano");
		string[] white = { "NoteC", "NoteD", "NoteE", "NoteF", "NoteG", "NoteA", "NoteB" };
		for (int i = 0; i < white.Length; i++)
		{
			// White keys sit at x −4.5 to 1.5, one unit apart. The black keys below are at z −1,
			// nearer the camera, so a ray from the camera along +z hits a black key first where
			// they overlap.
			Key(white[i], "White", new Vector3(-4.5f + i, -1.5f, 0), new Vector3(0.9f, 2, 1));
		}
		string[] black = { "Note8", "Note9", "Note10", "Note11", "Note12" };
		float[] blackX = { -4, -3, -1, 0, 1 };
		for (int i = 0; i < black.Length; i++)
		{
			Key(black[i], "Black", new Vector3(blackX[i], -1, -1), new Vector3(0.6f, 1, 1));
		}

		// The level select, only when Main is opened with no song chosen in the Menu
		if (string.IsNullOrEmpty(Static.songName))
		{
			Gui gui = new GameObject("Gui").AddComponent<Gui>();
			gui.loader = loader;
			gui.levelSelect = Art("levelSelect");
			gui.hourglas = Art("hourglas");
			gui.tune = Art("tune");
			gui.happy = Art("happy");
		}
	}

	static GameObject MainCamera()
	{
		// At z −10, in front of the scene. Being built first in each scene, it is the camera
		// Camera.main returns.
		GameObject camera = new GameObject("Main Camera");
		camera.transform.position = new Vector3(0, 0, -10);
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>().clip = clickSound;
		return camera;
	}

	static Texture2D Art(string name)
	{
		Texture2D texture = new Texture2D();
		texture.name = name;
		return texture;
	}

	static GUIText Text(string name)
	{
		return new GameObject(name).AddComponent<GUIText>();
	}

	static GameObject Sprite(string name, Vector3 position, string texture)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<Renderer>().material.SetTexture("_MainTex", Art(texture));
		return go;
	}

	static GameObject Prefab(string name, float width, float height, Vector3 position)
	{
		// The object is removed from the scene list at once, so it is never sent messages or
		// printed.
		GameObject go = Engine.Prefab(new GameObject(name));
		go.transform.position = position;
		go.AddComponent<Renderer>().size = new Vector3(width, height, 0);
		return go;
	}

	static tk2dSprite Layer(string name, float z, intervals interval, int speed, float width)
	{
		GameObject go = Prefab(name, width, 2, new Vector3(0, -1, z));
		LayerParameters parameters = go.AddComponent<LayerParameters>();
		parameters.RespawnInterval = interval;
		parameters.speed = speed;
		return go.AddComponent<tk2dSprite>();
	}

	static void Key(string name, string tag, Vector3 position, Vector3 size)
	{
		GameObject key = new GameObject(name);
		// The keys are told apart by tag, "White" or "Black".
		key.tag = tag;
		key.transform.position = position;
		key.AddComponent<BoxCollider>().size = size;
	}
}
