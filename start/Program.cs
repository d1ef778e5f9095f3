// The host's part: boots the engine stand-in on the first scene, pumps frames, reads a script of user actions.
// usage: Start [--data DIR] [--port N] [SCRIPT]   (the script is read from stdin when no file is given)
// script lines: tap PATH | hold PATH N | touch [PATH] | drag [PATH] DX DY | type PATH TEXT | key escape | wait N | show [PATH]   (# starts a comment)
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string dataRoot = Path.Combine(Directory.GetCurrentDirectory(), "run");
		int port = 18080;
		string script = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data") dataRoot = Path.GetFullPath(args[++i]);
			else if (args[i] == "--port") port = int.Parse(args[++i]);
			else script = args[i];
		}

		Host.Boot(dataRoot, port);
		string lastScreen = null;
		TextReader reader = script == null ? Console.In : new StreamReader(script);
		string line;
		while ((line = reader.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			bool done = true;
			string sprites = "";
			switch (words[0])
			{
				case "tap": done = Host.Tap(line.Substring(words[0].Length).Trim()); Host.Frames(1); break;
				case "hold": done = Hold(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)); break;
				case "touch": done = Host.Touch(words.Length > 1 ? line.Substring(words[0].Length).Trim() : null); Host.Frames(1); break;
				case "drag": done = Drag(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)); Host.Frames(1); break;
				case "type": done = Host.Type(words[1], words.Length > 2 ? words[2] : ""); Host.Frames(1); break;
				case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); Host.Frames(1); break;
				case "wait": Host.Frames(int.Parse(words[1])); break;
				case "show": lastScreen = null; sprites = words.Length > 1 ? Host.Sprites(line.Substring(words[0].Length).Trim()) : ""; break;
				default: done = false; break;
			}
			if (!done)
				Console.WriteLine("! nothing to " + line);
			string screen = Host.Screen();
			Console.Write(screen == lastScreen ? "(screen unchanged)\n" : screen + sprites);
			lastScreen = screen;
			if (EngineHost.QuitRequested)
			{
				Console.WriteLine("the game quit");
				break;
			}
		}
		EngineHost.Quit();
		ServerStandIn.Stop();
		return 0;
	}

	// hold PATH N: the path (which may hold spaces) is what comes before the number of frames.
	static bool Hold(string[] words)
	{
		int frames;
		if (words.Length < 3 || !int.TryParse(words[words.Length - 1], out frames))
			return false;
		return Host.Hold(string.Join(" ", words, 1, words.Length - 2), frames);
	}

	// drag [PATH] DX DY: the path (which may hold spaces) is what comes before the last two numbers.
	static bool Drag(string[] words)
	{
		if (words.Length < 3)
			return false;
		string path = words.Length > 3 ? string.Join(" ", words, 1, words.Length - 3) : null;
		return Host.Drag(path, float.Parse(words[words.Length - 2]), float.Parse(words[words.Length - 1]));
	}
}
