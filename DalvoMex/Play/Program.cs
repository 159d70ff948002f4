// The start: boots the host, loads the privacy screen and runs the frame loop in real time while taking
// commands from the keyboard (or from --script FILE, one command a line).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace Play
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string script = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--script" && i + 1 < args.Length)
					script = args[++i];
				else
				{
					Console.Error.WriteLine("usage: play [--script FILE]\ncommands: " + Host.Help);
					return 2;
				}
			}

			if (script != null && !File.Exists(script))
			{
				Console.Error.WriteLine("no script " + script);
				return 2;
			}

			Host.Boot();
			Host.Start();

			if (script != null)
			{
				foreach (string line in File.ReadAllLines(script))
				{
					if (Host.Done)
						break;
					if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
						continue;
					Console.WriteLine("> " + line.Trim());
					Print(Host.Run(line));
				}
				return 0;
			}

			// Keyboard: a reader thread queues the lines; the loop runs frames in real time and carries
			// out each command between two frames. The end of input ends the game.
			ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
			bool inputClosed = false;
			Thread reader = new Thread(() =>
			{
				string l;
				while ((l = Console.In.ReadLine()) != null)
					lines.Enqueue(l);
				inputClosed = true;
			});
			reader.IsBackground = true;
			reader.Start();

			while (!Host.Done)
			{
				while (!Host.Done && lines.TryDequeue(out string line))
				{
					Print(Host.Run(line));
				}
				if (inputClosed && lines.IsEmpty)
					break;
				Host.Frame();
			}
			return 0;
		}

		static void Print(string output)
		{
			if (!string.IsNullOrEmpty(output))
				Console.WriteLine(output);
		}
	}
}
