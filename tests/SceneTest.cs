using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The tests share the engine's and the scripts' static state: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads MainScene as the example builds it, in a data folder of its own.
public abstract class SceneTest : IDisposable
{
	protected readonly ScenePlayer player = new ScenePlayer();
	protected readonly StringWriter output = new StringWriter();
	readonly string data = Path.Combine(Path.GetTempPath(), "scene-test-" + Guid.NewGuid().ToString("N"));

	protected SceneTest()
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		EngineHost.Reset();
		EngineHost.dataPath = data;
		MainScene.output = output;
		PlayerP2PNet.gameStatus = 0;
		AdService.videoReady = true;
	}

	public virtual void Dispose()
	{
		// No script may have thrown on the way.
		Assert.Empty(EngineHost.errors);
		EngineHost.Reset();
		Directory.Delete(data, true);
	}

	protected static PlayerController Game { get { return PlayerController.instance; } }

	protected void Load(int seed = 1, string server = "", int players = 2)
	{
		UnityEngine.Random.InitState(seed);
		MainScene.Load(server, players);
		player.Frame();
	}

	// With the network on, each frame leaves a moment for the datagrams.
	protected bool network;

	protected void Frame()
	{
		player.Frame();
		if (network) Thread.Sleep(1);
	}

	protected void Until(Func<bool> done, float seconds = 20)
	{
		for (int i = 0; !done(); i++)
		{
			Assert.True(i * ScenePlayer.Step < seconds, "timed out");
			Frame();
		}
	}

	protected static bool Shown(string page)
	{
		Predicate<GameObject> mShown = p => p && p.name == page && p.activeSelf;
		return Array.Exists(MainController.instance.gamePages, mShown) || Array.Exists(MainController.instance.gamePreparePages, mShown);
	}

	// Holds until the bridge is about the given length, then lets go.
	protected void Drop(float length)
	{
		Until(() => Game.stickStatus == 0);
		player.Run("hold " + ((length - 0.5f) / 16f).ToString(CultureInfo.InvariantCulture));
	}

	protected GameMapInfo Next { get { return Game.gameDrawMapInfoList[Game.gameDrawAreaList[0].birdgeList.Count]; } }

	// Drops a bridge onto the next platform and waits until the stick is ready for another.
	protected void Hit()
	{
		int mScore = ScoreManager.instance.Score;
		Until(() => Game.stickStatus == 0);
		Drop(Next.length);
		Until(() => ScoreManager.instance.Score > mScore);
	}

	protected void Miss()
	{
		Until(() => Game.stickStatus == 0);
		Drop(Next.length + 3);
		Until(() => MainController.instance.gameIsRunning == -1);
	}
}

// A second player on loopback that speaks the message protocol.
public sealed class Peer : IDisposable
{
	readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
	readonly List<string> received = new List<string>();

	public Peer()
	{
		Thread mThread = new Thread(() =>
		{
			try
			{
				while (true)
				{
					IPEndPoint mFrom = null;
					string mText = Encoding.UTF8.GetString(udp.Receive(ref mFrom));
					lock (received) received.Add(mText);
				}
			}
			catch (Exception)
			{
			}
		});
		mThread.IsBackground = true;
		mThread.Start();
	}

	public int Port { get { return ((IPEndPoint)udp.Client.LocalEndPoint).Port; } }

	public void Send(string text, int port)
	{
		byte[] mData = Encoding.UTF8.GetBytes(text);
		udp.Send(mData, mData.Length, new IPEndPoint(IPAddress.Loopback, port));
	}

	// Takes the earliest message not yet taken that starts with the prefix, waiting for it as the
	// game runs.
	public string Expect(string prefix, Action frame)
	{
		for (int i = 0; i < 2000; i++)
		{
			lock (received)
			{
				int mAt = received.FindIndex(m => m.StartsWith(prefix));
				if (mAt >= 0)
				{
					string mText = received[mAt];
					received.RemoveAt(mAt);
					return mText;
				}
			}
			frame();
			Thread.Sleep(1);
		}
		throw new TimeoutException("no " + prefix);
	}

	public void Dispose() { udp.Close(); }
}
