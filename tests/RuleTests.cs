/*
 * Checks how chart note times come from the MIDI tempo map and how Main keeps energy between 0 and
 * POWER_MAX.
 */
using System.IO;
using System.Linq;
using MIDIRead;
using NAudio.Midi;
using Xunit;

/// The rules the game rests on: the chart's timing and the energy's limits.
public class RuleTests : GameTest
{
	[Fact]
	public void MidiNotesGetTheirTimeThroughTheTempoMap()
	{
		// At 480 ticks per beat, the note at tick 480 falls at 1 × 400000 = 400000 µs. The note at
		// tick 1440 falls at 2 × 400000 + 1 × 250000 = 1050000 µs. The velocity-0 note-on at tick
		// 960 adds no note.
		MidiEventCollection events = new MidiEventCollection(1, 480);
		events.AddEvent(new TempoEvent(400000, 0), 0);
		events.AddEvent(new TempoEvent(250000, 960), 0);
		events.AddEvent(new NoteOnEvent(480, 1, 61, 100, 0), 1);
		events.AddEvent(new NoteOnEvent(960, 1, 61, 0, 0), 1);
		events.AddEvent(new NoteOnEvent(1440, 1, 71, 90, 0), 1);
		foreach (int track in new int[] { 0, 1 })
		{
			events.AddEvent(new MetaEvent(MetaEventType.EndTrack, 0, 1920), track);
		}
		MidiFile.Export("tempo.mid", events);

		MIDINote[] notes = new MIDIObject("tempo.mid").tracks[1].notes;

		Assert.Equal(new long[] { 400000, 1050000 }, notes.Select(n => n.time));
		// MIDI note 61 is a C sharp and note 71 is a B.
		Assert.Equal(new NoteType[] { NoteType.NoteCsharp, NoteType.NoteB }, notes.Select(n => n.note.type));
	}

	[Fact]
	public void EnergyStaysWithinItsLimits()
	{
		Start("starttrack=hg", "Menu", "0.1 show");
		Main main = Find<Main>();
		main.ChangePower(Main.POWER_MAX + 30);
		Assert.Equal(Main.POWER_MAX, main.currentpower);
		main.GainPower(Main.HitQuality.good);
		Assert.Equal(Main.POWER_MAX, main.currentpower);

		// ChangePower(-5) brings the energy to 0 and writes GAME OVER.
		main.ChangePower(-5);
		Assert.Equal(0, main.currentpower);
		Assert.Equal("GAME OVER", main.debugtext.text);
	}
}
