/*
 * Drives whole songs through the host's Menu and Main scenes and checks the printed frames and
 * live objects: scrolling notes, clouds and scenery, hit judging from keys, a MIDI pipe and
 * touches, misses, game over, the config cheats, the HUD, the end-of-song stats and the
 * leaderboard upload. Most tests start the hg track through config.ini and time their inputs from
 * the chart's note times with At, Press and ShowHit. When a test carries on with More, it
 * continues the same run, so game state builds up step by step. A second Start within one test
 * begins a new scene with a new config.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using UnityEngine;
using Xunit;

/// The Main scene: a song played through the host as a player plays it.
public class MainTests : GameTest
{
	/// <summary>
	/// Written as config.ini, this makes Menu go straight into Main with the hg track, so the song
	/// starts in frame 1.
	/// </summary>
	const string Hg = "starttrack=hg\n";
	// The energy text as StartGame writes it
	const string Full = "text energyBar: Energy: IIIIIIIIIIIIIIIIIIIIIIIIII::::::::::::::::::::::::";

	/// <summary>
	/// Makes a named pipe through libc, so this runs only where libc exists.
	/// </summary>
	[DllImport("libc")]
	static extern int mkfifo(string path, int mode);

	[Fact]
	public void TheChosenSongStartsAndAgfSongsShowTheNightSky()
	{
		string output = Start("starttrack=tri", "Menu", "0.1 show");
		Assert.Contains(Full, output);
		Assert.Contains("text combocounter: 0", output);
		Assert.Contains("sprite player: Running", output);
		Assert.Contains("audio musicholder: music.wav volume 1", output);
		Assert.Contains("renderer background: SkyBG_night", output);
		// A red of 0.25 is the camera colour that goes with the night sky background.
		Assert.Equal(0.25f, Camera.main.backgroundColor.r);
	}

	[Fact]
	public void NotesAndCloudsScrollInAndAreRemovedPastTheLeft()
	{
		// At 0.3 s each of the twelve note names has exactly one object and one cloud on screen.
		string start = Start(Hg, "Menu", "0.3 show");
		foreach (string note in new string[] { "C", "D", "E", "F", "G", "A", "B", "CSharp", "DSharp", "FSharp", "GSharp", "ASharp" })
		{
			Assert.Equal(1, Count(start, "Object_" + note + "(Clone)"));
			Assert.Equal(1, Count(start, "Cloud_" + note + "(Clone)"));
		}
		Transform d = Named("Object_D(Clone)").transform;
		float x = d.position.x;
		string later = More("3.2 show");
		// From 0.3 s to 3.2 s is 2.9 s, or 174 frames, and the note moves 10/60 of a unit per
		// frame, so it should sit 29 units further left.
		Assert.Equal(x - 174 * 10 / 60f, d.position.x, 3);
		Assert.Equal(0, Count(later, "Object_C(Clone)"));
		Assert.Equal(0, Count(later, "Cloud_C(Clone)"));
		Assert.Equal(1, Count(later, "Object_D(Clone)"));

		string agf = Start("starttrack=tri", "Menu", "0.3 show");
		// On an AGF song only the C, D and E objects and the A, G and F clouds appear, four of
		// each.
		Assert.Equal(new int[] { 4, 4, 4, 4, 4, 4, 0, 0 }, new string[] { "Object_C", "Object_D", "Object_E", "Cloud_A", "Cloud_G", "Cloud_F", "Object_A", "Object_F" }.Select(n => Count(agf, n + "(Clone)")));
	}

	[Fact]
	public void KeysOnTimeHitPerfectGreatAndGood()
	{
		string perfect = Start(Hg, "Menu", Press("Q", 0, 0), ShowHit(0, 0));
		Assert.Contains("renderer hqeffect: hq_perfect", perfect);
		Assert.Contains("text combocounter: 1", perfect);
		// A perfect on note 0 scores 2519 and raises energy from 50 to 54.
		Assert.Contains("gui Label (32,79,121,42) 2519", perfect);
		Assert.Contains(Energy(54), perfect);
		Assert.Contains("sprite player: C", perfect);

		string great = More(Press("W", 1, 50000), ShowHit(1, 50000));
		Assert.Contains("renderer hqeffect: hq_great", great);
		Assert.Contains("gui Label (32,79,121,42) 4682", great);
		Assert.Contains("text combocounter: 2", great);

		string good = More(Press("E", 2, 100000), ShowHit(2, 100000));
		Assert.Contains("renderer hqeffect: hq_good", good);
		Assert.Contains("gui Label (32,79,121,42) 6124", good);
		// The good on note 2 leaves the combo at 2, while energy has reached 56 after the great
		// and the good.
		Assert.Contains("text combocounter: 2", good);
		Assert.Contains(Energy(56), good);
		GameObject bee = Named("Object_E(Clone)");
		More(At(Note(2) + 300000) + " show");
		// By 0.3 s after note 2 the object that was hit has risen above y 0.
		Assert.True(bee.transform.position.y > 0);

		string[] keys = { "R", "T", "Y", "U", "Alpha2", "Alpha3", "Alpha5", "Alpha6", "Alpha7" };
		// Notes 3 to 11 are pressed on time with the remaining keys, one frame each, and the combo
		// reaches 11 with no bad judgement.
		string rest = More(keys.Select((k, i) => Press(k, i + 3, 0)).Concat(new string[] { ShowHit(11, 0) }).ToArray());
		Assert.Contains("text combocounter: 11", rest);
		Assert.DoesNotContain("hq_bad", rest);
	}

	[Fact]
	public void AMissCostsEnergyAndShowsTheGhostAndFiveEndTheGame()
	{
		// Nothing is pressed, so note 0 is judged a miss 0.2 s after its time.
		string miss = Start(Hg, "Menu", At(Note(0) + 200000) + " show");
		// A miss costs 10 energy, taking it from 50 to 40.
		Assert.Contains(Energy(40), miss);
		Assert.Contains("renderer hqeffect: hq_bad", miss);
		Assert.Contains("text combocounter: 0", miss);
		Assert.Contains("sprite player(Clone): wrong", miss);
		Assert.Contains("audio musicholder: screw.wav volume 100", miss);
		// On a miss the screw sound plays at volume 100 and the music is muted.
		Assert.Contains("audio musicholder: music.wav volume 0", miss);
		GameObject ghost = Named("player(Clone)");
		float x = ghost.transform.position.x;
		More(At(Note(0) + 300000) + " show");
		Assert.True(ghost.transform.position.x < x);
		More(At(Note(0) + 1400000) + " show");
		// By 1.4 s after the note the ghost has left the scene.
		Assert.True(ghost == null);

		// Five misses at 10 each take the energy from 50 to 0 by note 4, which ends the game.
		string over = More(At(Note(4) + 150000) + " show");
		Assert.Contains("text debugtext: GAME OVER", over);
		Assert.Contains(Energy(0), over);
		Assert.DoesNotContain("audio musicholder", over);
		Transform hill = Named("Hill_A(Clone)").transform;
		float hillX = hill.position.x;
		More(At(Note(4) + 500000) + " show");
		// Once the game is over, the scenery no longer scrolls.
		Assert.Equal(hillX, hill.position.x);
	}

	[Fact]
	public void AMidiKeyboardNoteOnPlaysItsNote()
	{
		string fifo = Path.Combine(dir, "midi");
		// The pipe gets mode 0666, and MIDI_INPUT makes the game read its keyboard from that pipe.
		mkfifo(fifo, Convert.ToInt32("666", 8));
		Environment.SetEnvironmentVariable("MIDI_INPUT", fifo);
		try
		{
			// The run stops one frame before note 0, so that the pipe can be written before the
			// judging frame.
			string started = Start(Hg, "Menu", At(Note(0) - 16666) + " show");
			Assert.Contains("MIDI keyboard activated.", started);
			using (FileStream keyboard = new FileStream(fifo, FileMode.Open, FileAccess.Write))
			{
				// This is a MIDI note-on for channel 1, note 72, velocity 100, and the game takes
				// it as a press of note 0.
				keyboard.Write(new byte[] { 0x90, 72, 100 });
			}
			// Waits 300 ms of real time before running the frame that judges note 0.
			Thread.Sleep(300);
			string hit = More(ShowHit(0, 0));
			Assert.Contains("renderer hqeffect: hq_perfect", hit);
			Assert.Contains("text combocounter: 1", hit);
		}
		finally
		{
			// The variable is cleared here so that later tests don't open the pipe.
			Environment.SetEnvironmentVariable("MIDI_INPUT", null);
		}
	}

	[Fact]
	public void TouchingAPianoKeyPushesItAndPlaysItsNote()
	{
		// Godmode keeps misses from ending the song while the keys are tested. The camera sits at
		// y 2, and the keys appear as NoteC, Note8 and so on, with no object named piano.
		Start(Hg + "godmode=true", "Menu", "0.1 show");
		Assert.Equal(2, Camera.main.transform.position.y);
		Assert.True(Named("piano") == null);
		Transform c = Named("NoteC").transform, sharp = Named("Note8").transform;

		string white = More(At(Note(0)) + " touch 130 510", ShowHit(0, 0));
		Assert.Contains("renderer hqeffect: hq_perfect", white);
		// A pushed white key moves from z 0 to z 20.
		Assert.Equal(20, c.position.z);

		string black = More(At(Note(7)) + " touch 160 480", ShowHit(7, 0));
		Assert.Contains("renderer hqeffect: hq_perfect", black);
		Assert.Contains("text combocounter: 2", black);
		// A black key rests at z -1 and moves to 19 when pushed, and the white key stays pushed
		// beside it.
		Assert.Equal(19, sharp.position.z);
		Assert.Equal(20, c.position.z);

		More(At(Note(7) + 100000) + " release");
		Assert.Equal(0, c.position.z);
		Assert.Equal(-1, sharp.position.z);
	}

	[Fact]
	public void ConfigCheatsDoWhatTheirNamesSay()
	{
		// Each cheat below is switched on with a different spelling of true.
		string god = Start(Hg + "godmode=yes", "Menu", At(Note(0) + 150000) + " show");
		Assert.Contains("renderer hqeffect: hq_bad", god);
		Assert.Contains(Full, god);
		// With godmode a miss still shows bad, but the energy stays full and no ghost appears.
		Assert.DoesNotContain("player(Clone)", god);

		string invisible = Start(Hg + "invisiblemode=t", "Menu", "0.1 show");
		Assert.DoesNotContain("Object_", invisible);
		Assert.DoesNotContain("Cloud_", invisible);

		string clouds = Start(Hg + "cloudsonly=y", "Menu", "0.1 show");
		Assert.DoesNotContain("Object_", clouds);
		Assert.Equal(1, Count(clouds, "Cloud_C(Clone)"));

		string jump = Start(Hg + "everybodyjump=true", "Menu", Press("W", 1, 0), At(Note(1)) + " show");
		Assert.Contains("sprite player: C", jump);

		// A latency of 200000 µs shifts the judging, so a press 0.2 s late counts as perfect.
		string late = Start(Hg + "latency=200000", "Menu", Press("Q", 0, 200000), ShowHit(0, 200000));
		Assert.Contains("Setting latency set to 200000", late);
		Assert.Contains("renderer hqeffect: hq_perfect", late);

		// With perfectplay there is no input at all, yet each note is judged perfect. The end
		// screen then shows 12 of 12 perfect, which is the chart's note count.
		string perfect = Start(Hg + "perfectplay=1", "Menu", ShowHit(0, 20000));
		Assert.Contains("renderer hqeffect: hq_perfect", perfect);
		string end = More("11.2 show");
		Assert.Contains("gui Label (283,164,121,42) 12 (100%)", end);
		Assert.Contains("gui Button (202,345,121,30) Return", end);
		// The point 250 355 lies inside the Return button, which spans x 202 to 323 and y 345 to
		// 375.
		Assert.Contains("scene Menu", More("11.3 click 250 355", "11.31 show"));
	}

	[Fact]
	public void TheHudShowsScoreComboEnergyAndItsButtonsReplayOrStop()
	{
		// With no config, Menu shows its buttons, and the click at 300 240 starts a song in frame
		// 1, which is the timing At assumes.
		string hud = Start(null, "Menu", "0 click 300 240", Press("Q", 0, 0), ShowHit(0, 0));
		foreach (string texture in new string[] { "scorebox", "topRight", "scoreTexture", "comboTexture", "replay", "stop" })
		{
			Assert.Contains(") " + texture + "\n", hud);
		}
		Assert.Contains("gui Label (32,79,121,42) 2519", hud);
		// The label at (73,164) is the combo.
		Assert.Contains("gui Label (73,164,121,42) 1", hud);
		Assert.Contains(Energy(54), hud);

		string replay = More("2 click 760 30", "2 show", "2.1 show");
		Assert.Contains("audio Main Camera: click", replay);
		// Only the output after the 2.1 frame header is searched, so the score seen there is the
		// one after the replay.
		Assert.Contains("gui Label (32,79,121,42) 0\n", replay.Substring(replay.IndexOf("--- 2.1")));

		string stop = More("2.5 click 760 90", "2.5 show", "2.6 show");
		Assert.Contains("audio Main Camera: click", stop);
		// The stop button at 760 90 takes the game back to Menu.
		Assert.Contains("scene Menu", stop.Substring(stop.IndexOf("--- 2.6")));
	}

	[Fact]
	public void TheSongsEndShowsTheStatsAndTakesAName()
	{
		// The presses give perfect, great and good on notes 0 to 2, then perfects on notes 3 to 7,
		// while notes 8 to 11 are missed.
		List<string> lines = new List<string> { Press("Q", 0, 0), Press("W", 1, 50000), Press("E", 2, 100000) };
		string[] keys = { "R", "T", "Y", "U", "Alpha2" };
		lines.AddRange(keys.Select((k, i) => Press(k, i + 3, 0)));
		lines.Add("11.2 show");
		string stats = Start(Hg, "Menu", lines.ToArray());
		// Of 12 notes that makes 6 perfect, 1 great, 1 good and 4 missed, shown as 50%, 8%, 8% and
		// 33%.
		Assert.Contains("gui Label (283,164,121,42) 6 (50%)", stats);
		Assert.Contains("gui Label (444,164,121,42) 1 (8%)", stats);
		Assert.Contains("gui Label (283,291,121,42) 1 (8%)", stats);
		Assert.Contains("gui Label (444,291,121,42) 4 (33%)", stats);
		// The good doesn't add to the combo, so the longest run is 2 + 5 = 7, which is 58% of 12.
		Assert.Contains("Max combo: 7 (58%)", stats);
		Assert.Contains("Score: " + Find<Main>().score + "\n", stats);
		Assert.Contains("gui Label (32,79,121,42) " + Find<Main>().score + "\n", stats);
		Assert.Contains("gui Button (202,345,121,30) Submit and return", stats);

		string named = More("11.3 type " + new string('n', 30), "11.4 show");
		// Only 25 of the 30 typed characters are kept in the name field.
		Assert.Contains("gui TextField (283,103,242,30) " + new string('n', 25) + "\n", named);

		string restart = More("11.5 click 380 355", "11.6 show");
		// The click at 380 355 loads Main again, and that frame shows no Restart text.
		Assert.Contains("scene Main", restart);
		Assert.DoesNotContain("Restart", restart);
	}

	[Fact]
	public async Task SubmitUploadsTheScoreToTheLeaderboard()
	{
		// A loopback listener on a free port is set as HttpClient's default proxy. A request
		// through a proxy carries the absolute URL in its request line, which is why the URL is
		// taken from Split(' ')[1].
		TcpListener leaderboard = new TcpListener(IPAddress.Loopback, 0);
		leaderboard.Start();
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)leaderboard.LocalEndpoint).Port);
		Task<string> received = Task.Run(() =>
		{
			using (TcpClient client = leaderboard.AcceptTcpClient())
			{
				StreamReader reader = new StreamReader(client.GetStream());
				string request = reader.ReadLine();
				// The headers are read up to the blank line that ends them before the empty 200
				// reply is sent.
				while (reader.ReadLine() != string.Empty)
				{
				}
				client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\n\r\n"));
				return request;
			}
		});

		// One perfect on note 0 gives 2519 points and a combo of 1, and by 6.5 s six notes have
		// been missed. The name contains & and a space, which checks that the query string is
		// encoded.
		Start(Hg, "Menu", Press("Q", 0, 0), "6.5 type Ann & Bo", "6.6 click 250 355", "6.7 show");

		// If no request comes within 10 s, the test fails instead of hanging.
		string request = await received.WaitAsync(TimeSpan.FromSeconds(10));
		leaderboard.Stop();
		Uri url = new Uri(request.Split(' ')[1]);
		Assert.Equal("http://scores.example/AddScore.aspx", url.GetLeftPart(UriPartial.Path));
		var query = HttpUtility.ParseQueryString(url.Query);
		Assert.Equal(new string[] { "Ann & Bo", "2519", "1", "6", "Hourglass" }, new string[] { query["playername"], query["points"], query["maxcombo"], query["missed"], query["levelname"] });
		// The hash is the uppercase hex MD5 of the five fields joined by commas, followed by the
		// key string.
		Assert.Equal(Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes("Ann & Bo,2519,1,6,Hourglass,YOUR_HASH_KEY"))), query["hash"]);
	}

	[Fact]
	public void LayersFillScrollAtTheirSpeedAndRespawnAtTheirEnd()
	{
		Start(Hg + "godmode=true", "Menu", "0.1 show");
		// Collects the live objects whose names start with the prefix, sorted from left to right.
		Func<string, List<Transform>> layer = name => Engine.objects.Where(o => o.name.StartsWith(name)).Select(o => o.transform).OrderBy(t => t.position.x).ToList();
		List<Transform> hills = layer("Hill_"), trees = layer("Tree_");
		for (int i = 1; i < hills.Count; i++)
		{
			float gap = (hills[i].position.x - hills[i - 1].position.x) * 60;
			// Neighbouring hills are 239/60 or 179/60 units apart.
			Assert.True(Math.Abs(gap - 239) < 0.1 || Math.Abs(gap - 179) < 0.1, "NONE gap " + gap);
		}
		for (int i = 1; i < trees.Count; i++)
		{
			Assert.InRange((trees[i].position.x - trees[i - 1].position.x) * 60, 140 - 0.1, 330 + 0.1);
		}
		float hillX = hills[0].position.x, treeX = trees[0].position.x;

		More("1.1 show");
		// From 0.1 s to 1.1 s is 60 frames, and in that time the hills move 2 units and the trees
		// move 8.
		Assert.Equal(hillX - 2, hills[0].position.x, 3);
		Assert.Equal(treeX - 8, trees[0].position.x, 3);

		More("8 show");
		List<Transform> now = layer("Tree_");
		Assert.Equal(trees.Count, now.Count);
		// By 8 s the leftmost tree has been removed. The count of trees stays the same because
		// each new tree is placed to the right of every surviving one.
		Assert.True(trees[0] == null);
		List<Transform> added = now.Except(trees).ToList();
		Assert.NotEmpty(added);
		Assert.True(added.Min(t => t.position.x) > now.Intersect(trees).Max(t => t.position.x));
	}

	[Fact]
	public void TheEnergyBarFollowsTheEnergy()
	{
		string start = Start(Hg, "Menu", "0.1 show");
		// Energy 50 fills 25 of the bar's 50 segments, so each segment stands for 2 energy.
		Assert.Equal(new int[] { 10, 10, 5, 5, 10, 10 }, new string[] { "green_on", "yellow_on", "orange_on", "orange_off", "red_off", "purple_off" }.Select(n => Count(start, "Bar_" + n + "(Clone)")));
		string miss = More(At(Note(0) + 150000) + " show");
		// At energy 40 only 20 segments are filled, so all 10 orange segments are now off.
		Assert.Equal(new int[] { 10, 10, 0, 10 }, new string[] { "green_on", "yellow_on", "orange_on", "orange_off" }.Select(n => Count(miss, "Bar_" + n + "(Clone)")));
	}

	[Fact]
	public void OpenedDirectlyTheLevelSelectStartsASong()
	{
		// Main opened with no song chosen shows the three level buttons.
		string open = Start(null, "Main", "0.1 show");
		Assert.Contains("at Main.LoadTrack", open);
		foreach (string button in new string[] { "hourglas", "tune", "happy" })
		{
			Assert.Contains(") " + button + "\n", open);
		}

		// The click at 400 290 picks a level, and from the next frame the song plays and the
		// buttons are gone.
		string playing = More("0.5 click 400 290", "0.6 show");
		Assert.Contains("audio musicholder: screw.wav volume 0", playing.Substring(playing.IndexOf("--- 0.6")));
		Assert.DoesNotContain("hourglas", playing.Substring(playing.IndexOf("--- 0.6")));
	}
}
