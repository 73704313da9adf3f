using System;
using System.IO;
using UnityEngine;

// The start: loads the scene on a data folder, then plays the commands read from standard input in real time.
public static class Program
{
	public static int Main(string[] args)
	{
		string data = Environment.GetEnvironmentVariable("CLOCKSTUDIO_DATA");
		bool dev = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--dev")
			{
				dev = true;
			}
			else if (args[i] == "--data" && i + 1 < args.Length)
			{
				data = args[++i];
			}
			else
			{
				Console.Error.WriteLine("usage: ClockStudioHost [--data DIR] [--dev] < commands.txt");
				return 2;
			}
		}
		Screen.width = 1080;
		Screen.height = 1920;
		StudioScene.Load(Path.GetFullPath(string.IsNullOrEmpty(data) ? "ClockStudioData" : data), dev);
		HostCommands host = new HostCommands(Console.Out, true);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			host.Run(line);
		}
		return 0;
	}
}
