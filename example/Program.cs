// The start: plays MainScene from typed commands, read from standard input or from the file named.
//   dotnet run --project example -- [--data DIR] [--server HOST:PORT] [--players N] [--world N] [--seed N] [FILE]
// --data is the folder of the player's saved data (one for each player on a machine); --server is
// the match server's address (default 127.0.0.1:9050); --players the players of a public match
// (default 2, the 1v1 mode); --world the world the player picks (0 the endless run, above 0 the
// level runs, saved); --seed makes the runs' maps repeat.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string mServer = "127.0.0.1:9050", mFile = null;
		int mPlayers = 2;
		string mWorld = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data") EngineHost.dataPath = Path.GetFullPath(args[++i]);
			else if (args[i] == "--server") mServer = args[++i];
			else if (args[i] == "--players") mPlayers = int.Parse(args[++i]);
			else if (args[i] == "--world") mWorld = args[++i];
			else if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[++i]));
			else mFile = args[i];
		}
		TextReader mInput = mFile == null ? Console.In : new StreamReader(mFile);
		BlockingCollection<string> mLines = new BlockingCollection<string>();
		Thread mReader = new Thread(() =>
		{
			string mLine;
			while ((mLine = mInput.ReadLine()) != null) mLines.Add(mLine);
			mLines.CompleteAdding();
		});
		mReader.IsBackground = true;
		mReader.Start();

		if (mWorld != null)
		{
			PlayerPrefs.SetInt("World", int.Parse(mWorld));
			PlayerPrefs.Save();
		}
		MainScene.Load(mServer, mPlayers);
		ScenePlayer mPlayer = new ScenePlayer { pace = true };
		mPlayer.Frame();
		// Frames go on while no command is waiting, so that the other players are answered.
		while (!mPlayer.quit && !mLines.IsCompleted)
		{
			string mCommand;
			if (!mLines.TryTake(out mCommand))
			{
				mPlayer.Frame();
				continue;
			}
			if (mFile != null || Console.IsInputRedirected) Console.WriteLine("> " + mCommand);
			try
			{
				mPlayer.Run(mCommand);
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + (e.InnerException ?? e).Message);
			}
		}
		return 0;
	}
}
