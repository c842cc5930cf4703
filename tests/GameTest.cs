using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MIDIRead;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game through the host's scenes, without pacing, in a folder of its own holding the songs.
/// </summary>
public class GameTest : IDisposable
{
	static string root = FindRoot();
	static MIDIObject chart = new MIDIObject(Path.Combine(root, "Tracks", "chart.mid"));
	string home = Directory.GetCurrentDirectory();
	protected string dir = Directory.CreateTempSubdirectory().FullName;

	public GameTest()
	{
		Directory.CreateDirectory(Path.Combine(dir, "Tracks"));
		foreach (string file in Directory.GetFiles(Path.Combine(root, "Tracks")))
		{
			File.Copy(file, Path.Combine(dir, "Tracks", Path.GetFileName(file)));
		}
		Directory.SetCurrentDirectory(dir);
		Static.songName = null;
		Host.Register();
	}

	public void Dispose()
	{
		Directory.SetCurrentDirectory(home);
		Directory.Delete(dir, true);
	}

	static string FindRoot()
	{
		string d = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(d, "Tracks")))
		{
			d = Path.GetDirectoryName(d);
		}
		return d;
	}

	/// Starts a scene, with config.ini when given, and runs the input lines; returns what was printed.
	protected string Start(string config, string scene, params string[] lines)
	{
		if (config != null)
		{
			File.WriteAllText("config.ini", config);
		}
		Host.Start(scene);
		return More(lines);
	}

	/// Goes on with the run.
	protected string More(params string[] lines)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Host.Run(lines, false);
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	/// Song time of note i of the placeholder chart, as the game reads it.
	protected static long Note(int i, int track = 1)
	{
		return chart.tracks[track].notes[i].time;
	}

	/// The time of the frame whose input Main judges at songTime, for a song started in frame 1
	/// (by config.ini, or by a Menu click in frame 0).
	protected static string At(long songTime)
	{
		return ((Math.Round(songTime / 16666.0) + 0.5) / 60).ToString("0.0000", CultureInfo.InvariantCulture);
	}

	protected static string Press(string key, int note, long offset)
	{
		return At(Note(note) + offset) + " key " + key;
	}

	/// A show in the frame that judges a press made at note + offset.
	protected static string ShowHit(int note, long offset)
	{
		return At(Note(note) + offset + 16666) + " show";
	}

	protected static string Energy(int power)
	{
		return "text energyBar: Energy: " + new string('I', power / 2 + 1) + new string(':', 49 - power / 2);
	}

	protected static int Count(string output, string name)
	{
		Match m = Regex.Match(output, Regex.Escape(name) + @" x(\d+)");
		return m.Success ? int.Parse(m.Groups[1].Value) : 0;
	}

	protected static GameObject Named(string name)
	{
		return Engine.objects.FirstOrDefault(o => o.name == name);
	}

	protected static T Find<T>()
	{
		return Engine.Parts<T>().First();
	}
}
