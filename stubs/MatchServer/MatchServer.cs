// Stand-in for the game's match server: a small UDP program, started before the players. Not the real
// server; it keeps what the players need to meet, and every answer comes from what they send.
// "S": is it up; answers "S" + the sender's "ip,port" as it sees it.
// "M" + n: find a match of n players; once n players of the same n wait, each gets "P" + their
//   "ip,port" joined by '|' (the same order for all, the receiver's own marked ",1"), then "#" + seeds
//   when n is more than two.
// "C": create a room; answers "R" + its id + "|" + the host's "ip,port".
// "J" + id: join a room; the player gets "H" + the host's "ip,port", the host "N" + the player's,
//   or the player gets "E" when there is no such room.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class MatchServer : IDisposable
{
	readonly UdpClient socket;
	readonly Dictionary<int, List<IPEndPoint>> waiting = new Dictionary<int, List<IPEndPoint>>();
	readonly Dictionary<string, IPEndPoint> rooms = new Dictionary<string, IPEndPoint>();
	readonly Random random = new Random();

	public MatchServer(int port)
	{
		socket = new UdpClient(new IPEndPoint(IPAddress.Any, port));
		Thread mThread = new Thread(Run);
		mThread.IsBackground = true;
		mThread.Start();
	}

	public int Port { get { return ((IPEndPoint)socket.Client.LocalEndPoint).Port; } }

	public void Dispose() { socket.Close(); }

	static string Address(IPEndPoint mPoint) { return mPoint.Address + "," + mPoint.Port; }

	void Send(string mText, IPEndPoint mTo)
	{
		byte[] mData = Encoding.UTF8.GetBytes(mText);
		socket.Send(mData, mData.Length, mTo);
	}

	void Run()
	{
		while (true)
		{
			try
			{
				IPEndPoint mFrom = new IPEndPoint(IPAddress.Any, 0);
				string mText = Encoding.UTF8.GetString(socket.Receive(ref mFrom));
				if (mText.Length > 0) Handle(mText[0], mText.Substring(1), mFrom);
			}
			catch (ObjectDisposedException)
			{
				return;
			}
			catch (SocketException)
			{
			}
		}
	}

	void Handle(char mType, string mData, IPEndPoint mFrom)
	{
		int mTotal;
		IPEndPoint mHost;
		if (mType == 'S')
		{
			Send("S" + Address(mFrom), mFrom);
		}
		else if (mType == 'M' && int.TryParse(mData, out mTotal) && mTotal > 1)
		{
			List<IPEndPoint> mQueue;
			if (!waiting.TryGetValue(mTotal, out mQueue)) waiting[mTotal] = mQueue = new List<IPEndPoint>();
			if (!mQueue.Contains(mFrom)) mQueue.Add(mFrom);
			if (mQueue.Count < mTotal) return;
			List<IPEndPoint> mPlayers = mQueue.GetRange(0, mTotal);
			mQueue.RemoveRange(0, mTotal);
			string mSeeds = mTotal > 2 ? "#" + random.Next(0, 987654321) : string.Empty;
			foreach (IPEndPoint mPlayer in mPlayers)
			{
				List<string> mList = new List<string>();
				foreach (IPEndPoint mOther in mPlayers) mList.Add(Address(mOther) + (mOther.Equals(mPlayer) ? ",1" : string.Empty));
				Send("P" + string.Join("|", mList) + mSeeds, mPlayer);
			}
		}
		else if (mType == 'C')
		{
			string mId;
			do mId = random.Next(100000, 1000000).ToString(); while (rooms.ContainsKey(mId));
			rooms[mId] = mFrom;
			Send("R" + mId + "|" + Address(mFrom), mFrom);
		}
		else if (mType == 'J' && rooms.TryGetValue(mData.Trim(), out mHost))
		{
			Send("H" + Address(mHost), mFrom);
			Send("N" + Address(mFrom), mHost);
		}
		else if (mType == 'J')
		{
			Send("E", mFrom);
		}
	}
}

public static class Program
{
	public static void Main(string[] args)
	{
		MatchServer mServer = new MatchServer(args.Length > 0 ? int.Parse(args[0]) : 9050);
		Console.WriteLine("Match server on UDP port " + mServer.Port);
		Thread.Sleep(Timeout.Infinite);
	}
}
