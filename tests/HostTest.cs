using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the program as the host joins it (StudioScene + HostCommands) on a data folder of its own,
// and reads what it prints: the host's echo and values, the Android stand-in's calls, Debug.Log.
public abstract class HostTest : IDisposable
{
	/// <summary>
	/// A fresh folder per test, so no test reads another test's saves.
	/// </summary>
	protected readonly string Data = Path.Combine(Path.GetTempPath(), "clockstudio-tests", Guid.NewGuid().ToString("N"));
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	HostCommands host;

	protected HostTest()
	{
		Console.SetOut(output);
	}

	// A new start of the program on the test's data folder, run until the main menu shows.
	protected void Start(bool dev = false)
	{
		// Portrait 1080 by 1920 is set before the load; layout and background numbers in the tests
		// assume it.
		Screen.width = 1080;
		Screen.height = 1920;
		StudioScene.Load(Data, dev);
		host = new HostCommands(output, false);
		Run("frames 10");
	}

	// Runs the commands; returns what they printed.
	protected string Run(params string[] lines)
	{
		// Marks where this call's output begins, so each Run returns only the text of its own
		// commands.
		int from = output.GetStringBuilder().Length;
		foreach (string line in lines)
		{
			host.Run(line);
		}
		return output.ToString().Substring(from);
	}

	protected string Output { get { return output.ToString(); } }

	public void Dispose()
	{
		Console.SetOut(console);
		try
		{
			Directory.Delete(Data, true);
		}
		catch (IOException)
		{
			//a folder never made, or a save still being written: left in the temp folder
		}
	}
}
