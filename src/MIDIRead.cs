using System.Collections.Generic;
using NAudio.Midi;

// Reads the notes of a Standard MIDI File, each with its time from the start in microseconds.
namespace MIDIRead
{
	public enum NoteType
	{
		NoteC, NoteCsharp, NoteD, NoteDsharp, NoteE, NoteF, NoteFsharp, NoteG, NoteGsharp, NoteA, NoteAsharp, NoteB
	}

	public class Note
	{
		public NoteType type;
	}

	public class MIDINote
	{
		// Microseconds from the start of the song
		public long time;
		public Note note;
	}

	public class MIDITrack
	{
		public MIDINote[] notes;
	}

	public class MIDIObject
	{
		public MIDITrack[] tracks;

		private List<TempoEvent> tempos = new List<TempoEvent>();
		private long ticksPerQuarter;

		public MIDIObject(string path)
		{
			MidiFile file = new MidiFile(path, false);
			ticksPerQuarter = file.DeltaTicksPerQuarterNote;
			for (int t = 0; t < file.Tracks; t++)
			{
				foreach (MidiEvent e in file.Events[t])
				{
					if (e is TempoEvent)
					{
						tempos.Add((TempoEvent)e);
					}
				}
			}
			tempos.Sort((a, b) => a.AbsoluteTime.CompareTo(b.AbsoluteTime));

			tracks = new MIDITrack[file.Tracks];
			for (int t = 0; t < file.Tracks; t++)
			{
				List<MIDINote> notes = new List<MIDINote>();
				foreach (MidiEvent e in file.Events[t])
				{
					// A note-on with velocity 0 is a note-off
					if (MidiEvent.IsNoteOn(e))
					{
						MIDINote n = new MIDINote();
						n.time = ToMicroseconds(e.AbsoluteTime);
						n.note = new Note();
						n.note.type = (NoteType)(((NoteEvent)e).NoteNumber % 12);
						notes.Add(n);
					}
				}
				tracks[t] = new MIDITrack();
				tracks[t].notes = notes.ToArray();
			}
		}

		// Converts ticks to microseconds through the tempo map, 500000 a quarter before the first tempo
		private long ToMicroseconds(long ticks)
		{
			long time = 0;
			long last = 0;
			long tempo = 500000;
			foreach (TempoEvent e in tempos)
			{
				if (e.AbsoluteTime >= ticks)
				{
					break;
				}
				time += (e.AbsoluteTime - last) * tempo / ticksPerQuarter;
				last = e.AbsoluteTime;
				tempo = e.MicrosecondsPerQuarterNote;
			}
			return time + (ticks - last) * tempo / ticksPerQuarter;
		}
	}
}
