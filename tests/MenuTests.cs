/*
 * Checks the Menu scene and the track list: the song and stop buttons, starting straight from
 * config.ini, reading .mpt files into the list, and picking a list entry with the number keys.
 * Each test runs in the test's own folder holding the copied tracks.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// The Menu and the track list.
public class MenuTests : GameTest
{
	[Fact]
	public void ASongButtonClicksAndStartsThatSongInMain()
	{
		// The point 300 240 is the song button that selects hg.
		string clicked = Start(null, "Menu", "0.5 click 300 240", "0.5 show");
		Assert.Contains("audio Main Camera: click", clicked);
		string main = More("1 show");
		Assert.Equal("hg", Static.songName);
		Assert.Contains("scene Main", main);
		Assert.Contains("audio musicholder: screw.wav volume 0", main);
	}

	[Fact]
	public void StopClicksAndQuits()
	{
		string output = Start(null, "Menu", "0.5 click 420 515", "0.5 show", "1 show");
		Assert.True(Engine.quit);
		Assert.Contains("audio Main Camera: click", output);
		// Quitting ends the run, so no frame header is printed for 1.00.
		Assert.DoesNotContain("--- 1.00", output);
	}

	[Fact]
	public void ConfigStartTrackGoesStraightToMainElseTheMenuShows()
	{
		string menu = Start(null, "Menu", "0.1 show");
		Assert.Contains("No config file found.", menu);
		Assert.Contains("scene Menu", menu);
		// Without config.ini the Menu shows seven buttons.
		Assert.Equal(7, menu.Split('\n').Count(l => l.StartsWith("gui Button")));

		string main = Start("starttrack=tri", "Menu", "0.1 show");
		Assert.Contains("scene Main", main);
		Assert.Equal("tri", Static.songName);
	}

	[Fact]
	public void TrackFilesBecomeTheListAfterReload()
	{
		Directory.CreateDirectory("list/Tracks");
		Directory.SetCurrentDirectory("list");
		// Comment lines, a line without =, and an unknown key don't stop a.mpt from loading. The
		// c.txt file is not read, so the list ends up with Reload and the two .mpt tracks.
		File.WriteAllText("Tracks/a.mpt", "// a comment\nid=a\nname=First\nartist=Someone\nmidifile=a.mid\ntrack=2\nmusic=a.wav\nscrew=b.wav\nuseagf=true\na line without\ncolour=blue\n");
		File.WriteAllText("Tracks/b.mpt", "id=b\nname=Second\nuseagf=TRUE\n");
		File.WriteAllText("Tracks/c.txt", "id=c\n");
		TrackLoader loader = new GameObject("TrackLoader").AddComponent<TrackLoader>();
		loader.tracklist = new GameObject("tracklist").AddComponent<GUIText>();

		loader.LoadTrackList();

		Assert.Equal(3, loader.tracks.Count);
		Assert.Equal("Reload", loader.tracks[0].name);
		Trackinfo a = loader.tracks.Single(t => t.id == "a"), b = loader.tracks.Single(t => t.id == "b");
		Assert.Equal(new object[] { "a.mid", 2, "a.wav", "b.wav", true }, new object[] { a.midifile, a.tracknumber, a.musicfile, a.screwfile, a.useAGF });
		// A missing screw key gives an empty string, and useagf=TRUE still leaves the flag false.
		Assert.Equal(string.Empty, b.screwfile);
		Assert.False(b.useAGF);
		Assert.StartsWith("(0): Reload\n", loader.tracklist.text);
		Assert.Contains("(" + loader.tracks.IndexOf(a) + "): Someone - First\n", loader.tracklist.text);
		// An entry reads "Artist - Name", or just the name when no artist is given.
		Assert.Contains("(" + loader.tracks.IndexOf(b) + "): Second\n", loader.tracklist.text);
	}

	[Fact]
	public void NumberKeysOnTheShownListReloadOrStartThatSong()
	{
		Start(null, "Main", "0.1 show");
		TrackLoader loader = Find<TrackLoader>();
		loader.tracks.Clear();
		loader.ShowTrackList();
		// Alpha0 picks Reload, which refills the list: Reload plus the six copied tracks makes 7.
		More("0.2 key Alpha0");
		Assert.Equal(7, loader.tracks.Count);
		More("0.25 key Alpha9");
		// Alpha9 has no entry to pick, so the list stays on screen.
		Assert.True(loader.tracklist.enabled);

		string output = More("0.3 key Alpha2", "0.4 show");
		// Alpha2 starts tracks[2] and hides the list.
		Assert.Equal(loader.tracks[2].name, Find<Main>().songName);
		Assert.Contains("audio musicholder: music.wav volume 1", output);
		Assert.False(loader.tracklist.enabled);
	}
}
