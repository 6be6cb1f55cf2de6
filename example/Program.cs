using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host's part: builds the scene, runs the frame loop and reads commands from standard input.
/// Usage: dotnet run --project example [DATA_FOLDER]  (default: game-data in the current folder)
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string dataFolder = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "game-data");
		Scene.Build(dataFolder);
		Console.WriteLine("The game is running. Commands: wait SECONDS, tap, drag DY, back, press Type.Method [args], touch OBJECT, trigger OBJECT OTHER, offline, online, show, quit");

		// The first half second of frames (the boot, the downloads) runs at the first command other
		// than offline or online, so those given first act before the first frame.
		bool started = false;
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			if (!started && line != "offline" && line != "online")
			{
				EngineHost.Run(0.5f);
				started = true;
			}
			Console.WriteLine("> " + line);
			if (line == "quit")
			{
				break;
			}
			try
			{
				Console.WriteLine(Commands.Execute(line));
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message);
			}
		}
		return 0;
	}
}
