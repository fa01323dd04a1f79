using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// The UDP transport of the matches: one socket for the players and the match server, the players of a
/// match in the same order on every peer (one's own entry included), public matches and private rooms.
/// Match server messages: "S" is it up (answer "S" + the sender's "ip,port"), "M" + players to find a
/// match (answer "P" + the players' "ip,port" joined by '|', the receiver's own marked ",1", then "#" +
/// seeds when more than two), "C" to create a room (answer "R" + id + "|" + the host's "ip,port"),
/// "J" + id to join one (answer "H" + the host's "ip,port", and "N" + the player's to the host; "E" when
/// there is no such room).
/// </summary>
public class LuckyP2PNet : MonoBehaviour
{
    public static LuckyP2PNet instance;
    public int scoketPort = 7777;
    // The match server's "host:port", a setting of the scene.
    public string gameMatchServerAddress = string.Empty;
    public bool use1v1Mode = true;
    // The players of a public match when use1v1Mode is off.
    public int gameMatchPlayerTotal = 3;
    public bool gameServerIsStarted;
    // 1 up, -1 down, 0 not known yet.
    public int gameMatchServerStatus;
    // 0 a public match, 1 a private room.
    public int gameMatchType;
    // Not 0 while a room is being made or joined.
    public int gameMatchPrivateStatus;
    public bool gameFindingGameServer;
    public string gameMatchOneHash = string.Empty;
    public bool privateGameIsHost;
    public List<PlayerP2PNetGameClientInfo> clientInfos = new List<PlayerP2PNetGameClientInfo>();
    public List<EndPoint> clientList = new List<EndPoint>();
    public int clientSelfId;
    private UdpClient socket;
    private IPEndPoint serverEndPoint;
    private string clientSelfIp = string.Empty;
    private string privateGameRoomIdJoining = string.Empty;
    private ConcurrentQueue<KeyValuePair<IPEndPoint, string>> socketMsgList = new ConcurrentQueue<KeyValuePair<IPEndPoint, string>>();
    // "type,name" of each player, by its "ip,port".
    private Dictionary<string, string> clientUserNames = new Dictionary<string, string>();

    public static int timeStamp
    {
        get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
    }

    void Awake()
    {
        instance = this;
        clientSelfIp = IPAddress.Loopback + "," + scoketPort;
        GameAddClientClear();
    }

    void Start()
    {
        StartCoroutine(GameServerStart());
    }

    void OnDestroy()
    {
        GameServerStop();
    }

    private void GameServerStop()
    {
        if (socket != null)
        {
            socket.Close();
            socket = null;
        }
    }

    /// <summary>
    /// Binds the socket on the player's port (again when gameServerIsStarted is false), then asks the
    /// match server whether it is up.
    /// </summary>
    public IEnumerator GameServerStart()
    {
        if (!gameServerIsStarted)
        {
            GameServerStop();
            int port = PlayerP2PNet.instance.P2PGetPort();
            try
            {
                socket = new UdpClient(new IPEndPoint(IPAddress.Any, port));
            }
            catch (SocketException)
            {
                gameMatchServerStatus = -1;
                GlobalHelper.PopMsg("Port " + port + " is in use");
                yield break;
            }
            gameServerIsStarted = true;
            clientSelfIp = IPAddress.Loopback + "," + port;
            GameAddClientClear();
            Thread receiver = new Thread(SocketReceive);
            receiver.IsBackground = true;
            receiver.Start(socket);
        }

        gameMatchServerStatus = 0;
        serverEndPoint = null;
        string[] address = gameMatchServerAddress.Split(':');
        if (address.Length == 2)
        {
            IPAddress[] hosts = Dns.GetHostAddresses(address[0]);
            serverEndPoint = new IPEndPoint(Array.Find(hosts, a => a.AddressFamily == AddressFamily.InterNetwork), int.Parse(address[1]));
            SocketSendServer("S");
        }
        float waited = 0;
        while (gameMatchServerStatus == 0 && serverEndPoint != null && waited < 3)
        {
            waited += Time.deltaTime;
            yield return null;
        }
        if (gameMatchServerStatus == 0)
        {
            gameMatchServerStatus = -1;
        }
    }

    // The receive thread: a datagram from a known player goes straight to PlayerP2PNet, the rest to
    // Update.
    private void SocketReceive(object udp)
    {
        UdpClient receiver = (UdpClient)udp;
        while (true)
        {
            IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
            string text;
            try
            {
                text = Encoding.UTF8.GetString(receiver.Receive(ref from));
            }
            catch (Exception)
            {
                if (receiver != socket)
                {
                    return;
                }
                continue;
            }
            try
            {
                int clientId = from.Equals(serverEndPoint) ? -1 : GameGetClientId(from);
                if (clientId >= 0)
                {
                    GameClientMsgHandOn(text, clientId);
                    continue;
                }
            }
            catch (Exception)
            {
                // A list changed under this thread: Update hands the message on.
            }
            socketMsgList.Enqueue(new KeyValuePair<IPEndPoint, string>(from, text));
        }
    }

    private int GameGetClientId(EndPoint from)
    {
        for (int i = 0; i < clientList.Count; i++)
        {
            if (i != clientSelfId && from.Equals(clientList[i]))
            {
                return i;
            }
        }
        return -1;
    }

    void Update()
    {
        KeyValuePair<IPEndPoint, string> msg;
        while (socketMsgList.TryDequeue(out msg))
        {
            if (msg.Key.Equals(serverEndPoint))
            {
                GameServerMsgParse(msg.Value);
                continue;
            }
            // A new sender of "010" joins the host's room.
            int clientId = GameGetClientId(msg.Key);
            if (clientId < 0 && msg.Value.StartsWith("010") && privateGameIsHost && gameMatchType == 1)
            {
                clientId = GameAddClient(msg.Key.Address + "," + msg.Key.Port);
            }
            if (clientId >= 0)
            {
                GameClientMsgHandOn(msg.Value, clientId);
            }
        }
    }

    private void GameClientMsgHandOn(string text, int clientId)
    {
        clientInfos[clientId].activeTime = timeStamp;
        PlayerP2PNet.instance.GameClientMsgAdd(text, clientId);
    }

    private void GameServerMsgParse(string text)
    {
        string data = text.Substring(1);
        if (text[0] == 'S')
        {
            gameMatchServerStatus = 1;
            clientSelfIp = data;
            clientInfos[clientSelfId].clientIp = data;
        }
        else if (text[0] == 'P' && gameFindingGameServer && gameMatchType == 0)
        {
            string[] match = data.Split('#');
            clientInfos.Clear();
            clientList.Clear();
            foreach (string player in match[0].Split('|'))
            {
                int clientId = GameAddClient(player);
                if (player.EndsWith(",1"))
                {
                    clientSelfId = clientId;
                }
            }
            if (match.Length == 1)
            {
                PlayerP2PNet.gameStatus = 10;
                if (clientSelfId == 0)
                {
                    SocketSend("190A");
                }
            }
            else
            {
                gameMatchOneHash = match[1];
                GameFindPublicMatchDone();
            }
        }
        else if (text[0] == 'R')
        {
            string[] room = data.Split('|');
            clientSelfIp = room[1];
            GameAddClientClear();
            GameGetClientUserNameByID(clientSelfId);
            PlayerP2PNet.instance.privateGameCreateRoomIDText.text = room[0];
            PlayerP2PNet.instance.privateGameRoomPlayersTotalText.text = clientInfos.Count.ToString();
        }
        else if (text[0] == 'H')
        {
            clientInfos.Clear();
            clientList.Clear();
            GameAddClient(data);
            clientSelfId = GameAddClient(clientSelfIp);
            PlayerP2PNet.instance.privateGameJoinRoomIDText.text = privateGameRoomIdJoining;
            string userName = PlayerP2PNet.GameUserNameReplace(PlayerP2PNet.instance.privateGameUserName.text);
            SocketSend("010" + (Social.localUser.authenticated ? "1," : "0,") + userName, 0);
        }
        else if (text[0] == 'N')
        {
            // Opens the way for the new player's "010".
            string[] player = data.Split(',');
            SocketSendTo("000", new IPEndPoint(IPAddress.Parse(player[0]), int.Parse(player[1])));
        }
        else if (text[0] == 'E')
        {
            gameMatchPrivateStatus = 0;
            GlobalHelper.PopMsg("No room " + privateGameRoomIdJoining);
        }
    }

    private void SocketSendServer(string text)
    {
        if (serverEndPoint != null)
        {
            SocketSendTo(text, serverEndPoint);
        }
    }

    private void SocketSendTo(string text, EndPoint to)
    {
        if (socket == null)
        {
            return;
        }
        byte[] data = Encoding.UTF8.GetBytes(text);
        try
        {
            socket.Client.SendTo(data, to);
        }
        catch (SocketException)
        {
        }
    }

    /// <summary>
    /// Sends to one player, or to all but oneself when clientId is -1.
    /// </summary>
    public void SocketSend(string text, int clientId = -1)
    {
        for (int i = 0; i < clientList.Count; i++)
        {
            if ((clientId < 0 && i != clientSelfId) || i == clientId)
            {
                SocketSendTo(text, clientList[i]);
            }
        }
    }

    /// <summary>
    /// Adds a player from its "ip,port"; gives its id.
    /// </summary>
    public int GameAddClient(string clientIp)
    {
        string[] address = clientIp.Split(',');
        PlayerP2PNetGameClientInfo clientInfo = new PlayerP2PNetGameClientInfo();
        clientInfo.clientId = clientInfos.Count;
        clientInfo.clientIp = address[0] + "," + address[1];
        clientInfo.activeTime = timeStamp;
        clientList.Add(new IPEndPoint(IPAddress.Parse(address[0]), int.Parse(address[1])));
        clientInfos.Add(clientInfo);
        return clientInfo.clientId;
    }

    /// <summary>
    /// Leaves oneself alone in the list.
    /// </summary>
    public void GameAddClientClear()
    {
        clientInfos.Clear();
        clientList.Clear();
        clientSelfId = GameAddClient(clientSelfIp);
    }

    public void GameServerIsDown()
    {
        GlobalHelper.PopMsg("The match server is down, please try again later");
        // The next try asks the server again.
        gameMatchServerStatus = 0;
    }

    public void GameFindPublicMatch()
    {
        SocketSendServer("M" + (use1v1Mode ? 2 : gameMatchPlayerTotal));
    }

    /// <summary>
    /// Starts the public match found: the shared seeds, the other players' areas, the stick sent, and
    /// the countdown to PlayerP2PNet.PublicGameStart.
    /// </summary>
    public void GameFindPublicMatchDone()
    {
        PlayerController.instance.levelSeeds = gameMatchOneHash;
        PlayerP2PNet.gameStatus = 5;
        MainController.instance.gameIsRunning = -1;
        PlayerController.instance.GameStart();
        for (int i = 0; i < clientInfos.Count; i++)
        {
            clientInfos[i].Reset(1);
        }
        PlayerP2PNet.instance.GameDrawAreaStart();
        SocketSend("100" + PlayerController.instance.stickNowId.ToString());
    }

    public void PrivateGameCreateRoom()
    {
        if (gameMatchServerStatus < 1)
        {
            GameServerIsDown();
            return;
        }
        gameMatchPrivateStatus = 1;
        privateGameIsHost = true;
        SocketSendServer("C");
    }

    public void PrivateGameJoinRoom()
    {
        if (gameMatchServerStatus < 1)
        {
            GameServerIsDown();
            return;
        }
        gameMatchPrivateStatus = 2;
        privateGameIsHost = false;
        privateGameRoomIdJoining = PlayerP2PNet.instance.privateGameRoomId.text;
        SocketSendServer("J" + privateGameRoomIdJoining);
    }

    /// <summary>
    /// The host sends the room's players ("011"), to one player or to all with -1, while the room
    /// waits: once the match counts down, the players keep the list they have.
    /// </summary>
    public void GameGetRoomInfo(int clientId)
    {
        for (int i = 0; i < clientInfos.Count; i++)
        {
            if (i == clientSelfId || (clientId >= 0 && i != clientId) || PlayerP2PNet.gameStatus != 0)
            {
                continue;
            }
            string roomInfo = "011";
            for (int j = 0; j < clientInfos.Count; j++)
            {
                roomInfo += (j > 0 ? "|" : string.Empty) + clientInfos[j].clientIp + (j == i ? ",1" : string.Empty);
            }
            SocketSend(roomInfo, i);
        }
        PlayerP2PNet.instance.privateGameRoomPlayersTotalText.text = clientInfos.Count.ToString();
    }

    public void GameAddClientUserNameByID(int clientId, string userName)
    {
        clientUserNames[clientInfos[clientId].clientIp] = userName;
    }

    /// <summary>
    /// One's own name comes from the user-name field and is told to the others ("003"); another
    /// player's is asked for ("004") unless it is known.
    /// </summary>
    public string GameGetClientUserNameByID(int clientId)
    {
        string userName;
        if (clientId == clientSelfId)
        {
            userName = PlayerP2PNet.GameUserNameReplace(PlayerP2PNet.instance.privateGameUserName.text);
            PlayerP2PNet.instance.GameClientMsgParseUserName((Social.localUser.authenticated ? "1," : "0,") + userName, clientId);
            PlayerP2PNet.instance.GameClientMsgSendUserName(-1);
        }
        else if (clientUserNames.TryGetValue(clientInfos[clientId].clientIp, out userName))
        {
            PlayerP2PNet.instance.GameClientMsgParseUserName(userName, clientId);
        }
        else
        {
            SocketSend("004", clientId);
        }
        return clientInfos[clientId].GetUserName();
    }

    /// <summary>
    /// Takes a player that sent "-10" out of the room; the host drops it from the list while the room
    /// waits, and tells the others.
    /// </summary>
    public void GameQuitRoom(int clientId)
    {
        clientInfos[clientId].status = -10;
        if (privateGameIsHost && PlayerP2PNet.gameStatus == 0)
        {
            clientInfos.RemoveAt(clientId);
            clientList.RemoveAt(clientId);
            for (int i = 0; i < clientInfos.Count; i++)
            {
                clientInfos[i].clientId = i;
            }
            GameGetRoomInfo(-1);
        }
    }

    /// <summary>
    /// This player leaves the room ("-10").
    /// </summary>
    public void PrivateGameQuitRoom()
    {
        SocketSend("-10");
        privateGameIsHost = false;
        gameMatchPrivateStatus = 0;
        GameAddClientClear();
        PlayerP2PNet.instance.privateGameCreateRoomIDText.text = string.Empty;
        PlayerP2PNet.instance.privateGameJoinRoomIDText.text = string.Empty;
        PlayerP2PNet.instance.privateGameRoomPlayersTotalText.text = string.Empty;
    }
}
