/*
 * Plays the game online against UDP sockets on loopback. Each test points the scene at a local
 * MatchServer, then a Peer sends protocol messages either to the server's port or to the game's
 * own P2P port. The Peer waits for the game's replies by message prefix, pumping frames between
 * checks so the game's network code keeps running. xUnit builds a new instance for each test, so
 * every test gets its own server, peer and port, and Dispose closes them.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The game in this process against peers on loopback, through the match server's stand-in.
public class MatchTests : SceneTest
{
	static readonly string loopback = IPAddress.Loopback.ToString();
	readonly MatchServer server = new MatchServer(0);
	readonly Peer peer = new Peer();
	/// <summary>
	/// Chosen once per test and handed to the game through the P2PPort preference, so the endpoints
	/// the tests expect are built from it.
	/// </summary>
	readonly int port = FreePort();

	static int FreePort()
	{
		// Binding to port 0 lets the system pick a free port. The socket is closed on return so
		// the game can bind that port, which means the port is only likely to stay free.
		using (UdpClient mProbe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) return ((IPEndPoint)mProbe.Client.LocalEndPoint).Port;
	}

	string At(int mPort) { return loopback + "," + mPort; }

	static LuckyP2PNet Net { get { return LuckyP2PNet.instance; } }
	static PlayerP2PNet P2P { get { return PlayerP2PNet.instance; } }

	void LoadOnline(int players = 2)
	{
		network = true;
		// Set before Load, so the scene starts on the port the tests build their expected
		// endpoints from.
		PlayerPrefs.SetInt("P2PPort", port);
		Load(3, loopback + ":" + server.Port, players);
		// Load returns before the match server is reached, so later steps wait for status 1.
		Until(() => Net.gameMatchServerStatus == 1);
	}

	// A 1v1 match: the game asks first, so it is the first player and opens the handshake.
	void StartPublicMatch()
	{
		LoadOnline();
		player.Run("click PlayerP2PNet.PublicFindGame");
		peer.Send("M2", server.Port);
		// The server pairs the game, which asked first, with the peer: the game's endpoint is
		// listed first, then the peer's.
		Assert.Equal("P" + At(port) + "|" + At(peer.Port) + ",1", peer.Expect("P", Frame));
		peer.Expect("190A", Frame);
		peer.Send("19012345", port);
		Until(() => PlayerP2PNet.gameStatus == 1);
		peer.Expect("100", Frame);
		peer.Send("1002", port);
		// The other player's stick exists only after the 100 exchange, and the next test steps
		// read it.
		Until(() => Net.clientInfos[1].stickObject);
	}

	[Fact]
	public void PublicMatchSharesTheMapAndMirrorsTheOtherPlayer()
	{
		StartPublicMatch();
		Assert.Equal("12345", Game.levelSeeds);
		// The positions read the same on a device that writes decimal commas.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		// Fields are split by underscores and written with dots. Under a culture that writes
		// decimal commas, the stick reaching (1,0,3) shows the parse does not follow the current
		// culture.
		peer.Send("1201_0.5_1.000_0.000_3.000_90.000_0_300.000_0.000_4.000_", port);
		Transform mStick = Net.clientInfos[1].stickObject.transform;
		Transform mBridge = Net.clientInfos[1].areaInfo.birdgeList[0].transform;
		Until(() => mStick.localPosition == new Vector3(1, 0, 3) && mBridge.localScale.z == 4);
		// The culture is restored before the angle asserts, so only the message parse ran under
		// it.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Assert.Equal(90f, mStick.localEulerAngles.y, 2);
		Assert.Equal(300f, mBridge.localEulerAngles.x, 2);
		Hit();
		peer.Expect("1101,", Frame);
		peer.Expect("120", Frame);
		peer.Send("1101,", port);
		Until(() => P2P.gamePlayerScoreText.text == "1");
		// The digit after 110 is a score, as "1102," gives "#Bo (2)" in the three-player test. So
		// 5 is four ahead of the game's 1, and the game reports its loss with 0980.
		peer.Send("1105,", port);
		peer.Expect("0980", Frame);
		Assert.Equal("FAILED", P2P.gameOverText.text);
	}

	[Fact]
	public void APublicMatchIsWonThreePointsAhead()
	{
		StartPublicMatch();
		// Four ahead of the peer's 0 ends the match as a win, and the game sends 0990.
		ScoreManager.instance.AddScore(4);
		peer.Expect("0990", Frame);
		Assert.Equal("WINNER", P2P.gameOverText.text);
	}

	[Fact]
	public void APublicMatchOfThreeShowsTheStandings()
	{
		using (Peer mThird = new Peer())
		{
			LoadOnline(3);
			player.Run("type privateGameUserName Al");
			player.Run("click PlayerP2PNet.PublicFindGame");
			// Waits for the game's own map before the other two peers ask to be matched.
			Until(() => Game.gameDrawAreaList[0].groudList.Count > 0);
			peer.Send("M3", server.Port);
			mThird.Send("M3", server.Port);
			string mMatch = peer.Expect("P", Frame);
			Until(() => PlayerP2PNet.gameStatus == 1);
			// The seeds the server sends follow the '#' in its P message, and the game plays on
			// them.
			Assert.Equal(mMatch.Substring(mMatch.IndexOf('#') + 1), Game.levelSeeds);
			Assert.Equal("0030,Al", peer.Expect("003", Frame));
			peer.Send("0030,Bo", port);
			peer.Send("1102,", port);
			// Standings list by score, highest first, with names shown behind '#'.
			Until(() => P2P.privateGameInfoText.text.StartsWith("#Bo (2)\n#Al (0)\n"));
			// The third player's score of 4 is four ahead of the game's 0, so the game loses and
			// its status returns to 0.
			mThird.Send("1104,", port);
			Until(() => PlayerP2PNet.gameStatus == 0);
			Assert.Equal("FAILED", P2P.gameOverText.text);
		}
	}

	[Fact]
	public void APrivateRoomGathersItsPlayersAndStartsTheirMatch()
	{
		using (Peer mLeaver = new Peer())
		{
			LoadOnline();
			player.Run("click PlayerP2PNet.PrivateGameWillStart");
			player.Run("click LuckyP2PNet.PrivateGameCreateRoom");
			Until(() => P2P.privateGameCreateRoomIDText.text != string.Empty);
			// Joining through the server with the room ID; the server answers H with the host's
			// endpoint.
			peer.Send("J" + P2P.privateGameCreateRoomIDText.text, server.Port);
			Assert.Equal("H" + At(port), peer.Expect("H", Frame));
			peer.Send("0100,Peer", port);
			Assert.Equal("011" + At(port) + "|" + At(peer.Port) + ",1", peer.Expect("011", Frame));
			mLeaver.Send("0100,Leaver", port);
			Until(() => P2P.privateGameRoomPlayersTotalText.text == "3");
			// -10 is a player leaving; the room count drops and the host resends the roster
			// without the leaver.
			mLeaver.Send("-10", port);
			Until(() => P2P.privateGameRoomPlayersTotalText.text == "2");
			Assert.Equal("011" + At(port) + "|" + At(peer.Port) + ",1", peer.Expect("011", Frame));
			Assert.Equal("Peer", Net.clientInfos[1].userName);

			player.Run("click PlayerP2PNet.PrivateGameStart");
			// The start message carries the seeds after its three-character prefix.
			string mSeeds = peer.Expect("200", Frame).Substring(3);
			// The clock sync reads the same on a device that writes decimal commas.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			peer.Send("0011.00000", port);
			// The reply echoes the peer's time and appends the game's own, each with five decimals
			// and a dot even under a comma culture.
			Assert.Matches(@"^0021\.00000,\d+\.\d{5}$", peer.Expect("002", Frame));
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			peer.Send("1000", port);
			Until(() => PlayerP2PNet.gameStatus == 1);
			Assert.Equal(mSeeds, Game.levelSeeds);
			// The peer sends the loss message the game itself sent in the first test, so the game
			// wins and counts one private win.
			peer.Send("0980", port);
			peer.Expect("0990", Frame);
			Assert.Equal("WINNER", P2P.gameOverText.text);
			Assert.Equal(1, P2P.privateGameWinTotal);
		}
	}

	[Fact]
	public void AJoinerTakesTheRoomListAndLetsALeaverGo()
	{
		using (Peer mOther = new Peer())
		{
			LoadOnline();
			peer.Send("C", server.Port);
			// The server's R reply lists rooms split by '|'; the first entry is the room ID the
			// game then types.
			string mRoom = peer.Expect("R", Frame).Substring(1).Split('|')[0];
			player.Run("click PlayerP2PNet.PrivateGameWillStart");
			player.Run("type privateGameRoomId " + mRoom);
			player.Run("click LuckyP2PNet.PrivateGameJoinRoom");
			Assert.Equal("0100,", peer.Expect("010", Frame));
			// The peer acts as host and sends a roster where the game's endpoint is second, so the
			// game takes id 1.
			peer.Send("011" + At(peer.Port) + "|" + At(port) + ",1|" + At(mOther.Port), port);
			Until(() => Net.clientInfos.Count == 3);
			Assert.Equal(1, Net.clientSelfId);
			mOther.Expect("004", Frame);
			mOther.Send("0030,Other", port);
			Until(() => Net.clientInfos[2].GetUserName() == "#Other");
			mOther.Send("-10", port);
			Until(() => Net.clientInfos[2].status == -10);
		}
	}

	[Fact]
	public void ThePortFieldRestartsTheSocketAndTheNameFieldIsSaved()
	{
		LoadOnline();
		// Port 12 is refused with a popup, and the saved port keeps its value.
		player.Run("type p2pPortInput 12");
		Assert.StartsWith("Port Must Unique", GlobalGameHelper.instance.popMsgText.text);
		Assert.Equal(port, PlayerPrefs.GetInt("P2PPort"));
		int mPort = FreePort();
		player.Run("type p2pPortInput " + mPort);
		Assert.Equal(mPort, PlayerPrefs.GetInt("P2PPort"));
		// A valid port is saved, and the game's own entry then shows the new endpoint.
		Until(() => Net.clientInfos[0].clientIp == At(mPort));
		player.Run("type privateGameUserName Zed");
		Assert.Equal("Zed", PlayerPrefs.GetString(PlayerP2PNet.privateGameUserNameSaveKey));
	}

	public override void Dispose()
	{
		base.Dispose();
		peer.Dispose();
		// Closed after the scene reset in base.Dispose.
		server.Dispose();
	}
}
