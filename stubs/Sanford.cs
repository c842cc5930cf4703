/*
 * Stand-in for Sanford.Multimedia.Midi, which NuGet does not serve: a MIDI input device read from a
 * device file. The devices are the paths in the environment variable MIDI_INPUT, separated by ':'
 * (a keyboard's raw MIDI device such as /dev/snd/midiC1D0, or a FIFO).
 */
using System;
using System.IO;
using System.Threading;

namespace Sanford.Multimedia.Midi
{
	public enum ChannelCommand
	{
		NoteOn = 0x90
	}

	public class ChannelMessage
	{
		public ChannelCommand Command;
		public int Data1;
		public int Data2;
	}

	public class ChannelMessageEventArgs : EventArgs
	{
		public ChannelMessage Message;
	}

	public class InputDevice
	{
		public event EventHandler<ChannelMessageEventArgs> ChannelMessageReceived;

		string path;
		volatile bool closed;

		static string[] Paths { get { return (Environment.GetEnvironmentVariable("MIDI_INPUT") ?? string.Empty).Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries); } }

		public static int DeviceCount { get { return Paths.Length; } }

		public InputDevice(int deviceID)
		{
			path = Paths[deviceID];
		}

		/// Reads the device on a background thread, which opens it there: a FIFO's open waits for a writer.
		public void StartRecording()
		{
			Thread reader = new Thread(Read);
			reader.IsBackground = true;
			reader.Start();
		}

		public void Close()
		{
			closed = true;
		}

		// Raises a channel message (0x80 to 0xEF) for each complete one, running status included
		void Read()
		{
			int status = 0, count = 0;
			int[] data = new int[2];
			while (!closed)
			{
				using (FileStream device = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
				{
					int b;
					while (!closed && (b = device.ReadByte()) >= 0)
					{
						if (b >= 0xF8)
						{
							continue;
						}
						if (b >= 0x80)
						{
							status = b < 0xF0 ? b : 0;
							count = 0;
							continue;
						}
						if (status == 0)
						{
							continue;
						}
						data[count++] = b;
						int command = status & 0xF0;
						int length = command == 0xC0 || command == 0xD0 ? 1 : 2;
						if (count == length)
						{
							count = 0;
							data[1] = length == 1 ? 0 : data[1];
							ChannelMessage message = new ChannelMessage { Command = (ChannelCommand)command, Data1 = data[0], Data2 = data[1] };
							if (ChannelMessageReceived != null)
							{
								ChannelMessageReceived(this, new ChannelMessageEventArgs { Message = message });
							}
						}
					}
				}
			}
		}
	}
}
