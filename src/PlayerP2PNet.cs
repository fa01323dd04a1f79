/*
 * Runs the in-game side of the peer-to-peer match over `LuckyP2PNet`. It covers public 1v1 or
 * multi-player matchmaking, private rooms with a host at client slot 0, a synchronised start
 * countdown, live streaming of the local stick's position, score comparison and game-over
 * signalling. Incoming socket messages are queued through `GameClientMsgAdd` and drained each
 * frame in `Update`, which starts one `GameClientMsgParse` coroutine per message; each message is
 * a three-character type code followed by its payload. The static `gameStatus` value drives the
 * flow: above 8 is waiting for a 1v1 partner, above 2 up to 8 is a start countdown, 2 means start
 * now, 1 is playing and 0 is idle or over. Client state (scores, status, areas, remote sticks)
 * lives in `LuckyP2PNet.instance.clientInfos`, indexed by client id, with `clientSelfId` marking
 * the local player.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System;
using DG.Tweening;
using Honeti;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;
using System.Globalization;
using UnityEngine.SocialPlatforms;

public class PlayerP2PNet : MonoBehaviour
{
    public static PlayerP2PNet instance;
    public GameObject gameStartLoading;
    public GameObject game2PButton;
    public GameObject privateGamePanel;
    public GameObject publicGamePanel;
    /// <summary>
    /// Queued raw messages; each entry pairs by index with the sender id in
    /// `gameClientMsgClientList`, so the two lists must always be appended and cleared together.
    /// </summary>
    private List<string> gameClientMsgList = new List<string>();
    private List<int> gameClientMsgClientList = new List<int>();
    public int gamePlayerScore;
    public Text gamePlayerScoreText;
    public Text gameOverText;
    public Text privateGameWinnerText;
    public Text privateGameInfoText;
    public InputField privateGameRoomId;
    public InputField privateGameUserName;
    public Text privateGameCreateRoomIDText;
    public Text privateGameCreateRoomPlayerText;
    public Text privateGameJoinRoomIDText;
    public Text privateGameRoomPlayersTotalText;
    /// <summary>
    /// 0 means the local player lost and 1 means won; `GameOver` reads it and also broadcasts it to
    /// peers.
    /// </summary>
    public int gameOverType;
    private GameObject gamePlayerStick;
    private Vector3 gamePlayerPos;
    private Vector3 gamePlayerStartPos;
    public static string privateGameUserNameSaveKey = "P2PUserName";
    /// <summary>
    /// Seconds until the next position packet; `Update` sends when it is at or below zero, then
    /// adds 0.05.
    /// </summary>
    private float gamePlayerPosTimer;
    /// <summary>
    /// Increasing sequence number stamped on each position packet so receivers can drop stale or
    /// duplicate ones; `PublicGameStart` resets it to 0.
    /// </summary>
    private int gamePlayerPosTimerId;
    /// <summary>
    /// Score lead that ends a match: an opponent more than this many points ahead makes the local
    /// player lose.
    /// </summary>
    public int scoreMaxOffset = 3;
    public InputField p2pPortInput;
    private static string p2pPortSaveKey = "P2PPort";
    /// <summary>
    /// Match state shared across the class: above 8 counts down a 1v1 partner wait, above 2 up to 8
    /// counts down to the start, 2 triggers `PublicGameStart`, 1 is playing and 0 is idle.
    /// </summary>
    public static float gameStatus;
    public int privateGameTotal;
    public int privateGameWinTotal;
    private int gameClientMsgListError;
    /// <summary>
    /// Local `Time.time` at which a private game should start; the host sets it and clients
    /// reply-sync it through the 001/002 exchange.
    /// </summary>
    public float gameWillStartTime;
    /// <summary>
    /// 1 once a client has applied the host's start time, which stops further 001 requests and
    /// ignores later 002 replies.
    /// </summary>
    public float gameWillStartTimeChecked;
    void Awake()
    {
        instance = this;
    }
    private void Start()
    {
        gameStartLoading.SetActive(false);

        // Port edits need more than two characters and a value from 1 to `IPEndPoint.MaxPort`
        // (65535). For example "80" is rejected and only the hint is shown, while "7777" is saved
        // and the server restarts on it.
        p2pPortInput.onEndEdit.AddListener(
           delegate(string mText)
           {
               bool mPortSaved = false;
               int mPort = 0;
               if (mText != null && mText.Length > 2)
               {
                   int.TryParse(mText, out mPort);
               }
               if (mPort > 0 && mPort <= IPEndPoint.MaxPort)
               {
                   mPortSaved = true;
                   PlayerPrefs.SetInt(p2pPortSaveKey, mPort);
                   PlayerPrefs.Save();
                   // Clearing the started flag before calling `GameServerStart` lets the server
                   // come up again on the new port.
                   LuckyP2PNet.instance.gameServerIsStarted = false;
                   StartCoroutine(LuckyP2PNet.instance.GameServerStart());
               }
               if (!mPortSaved)
               {
                   GlobalHelper.PopMsg("Port Must Unique and != 0, like: " + LuckyP2PNet.instance.scoketPort.ToString());
               }
           }
        );

        p2pPortInput.text = P2PGetPort().ToString();

        StartAddUserName();

        // When the player is signed in to the platform, the platform name overwrites any edit;
        // only guests have their typed name saved.
        privateGameUserName.onEndEdit.AddListener(
           delegate(string mText)
           {
               if (Social.localUser.authenticated)
               {
                   privateGameUserName.text = Social.localUser.userName;
               }
               else
               {
                   PlayerPrefs.SetString(privateGameUserNameSaveKey, mText);
                   PlayerPrefs.Save();
               }
           }
        );

        // Kept as the spawn point for remote sticks and the base for their incoming positions.
        gamePlayerStartPos = PlayerController.instance.stickZeroPos;
    }

    /// <summary>
    /// Fills the name field from the platform account if signed in, otherwise from the saved
    /// preference, with an empty string when none is stored.
    /// </summary>
    public void StartAddUserName()
    {
        if (Social.localUser.authenticated)
        {
            privateGameUserName.text = Social.localUser.userName;
        }
        else
        {
            privateGameUserName.text = PlayerPrefs.GetString(privateGameUserNameSaveKey, string.Empty);
        }
    }
    void Update()
    {
        // Position streaming: while playing (`gameStatus` 1) with a local stick and at least one
        // bridge built, a "120" packet is sent every 0.05 s.
        if (gamePlayerPosTimer <= 0)
        {
            if (gameStatus == 1 &&
                MainController.instance.gameIsRunning == 1 && PlayerController.instance.stickObject &&
                PlayerController.instance.gameDrawAreaList.Count > 0
            )
            {
                GameAreaInfo gameDrawArea = PlayerController.instance.gameDrawAreaList[0];
                if (gameDrawArea.birdgeList.Count > 0)
                {
                    // The packet is underscore-separated: sequence id, send time, stick local
                    // x/y/z, stick yaw, last bridge index, bridge x and y angles, and bridge z
                    // scale. The trailing underscore gives 11 parts on split, which the receiver
                    // checks as at least 10.
                    gamePlayerPosTimerId++;
                    string posStr = string.Empty;
                    posStr += string.Format(CultureInfo.InvariantCulture, "{0}_{1}_", gamePlayerPosTimerId, Time.time);
                    posStr += string.Format(CultureInfo.InvariantCulture, "{0:F3}_{1:F3}_{2:F3}_{3:F3}_", PlayerController.instance.stickObject.transform.localPosition.x,
                        PlayerController.instance.stickObject.transform.localPosition.y,
                        PlayerController.instance.stickObject.transform.localPosition.z,
                        PlayerController.instance.stickObject.transform.localEulerAngles.y);

                    GameObject gameObjectNow = gameDrawArea.birdgeList[gameDrawArea.birdgeList.Count - 1];
                    posStr += string.Format(CultureInfo.InvariantCulture, "{0}_{1:F3}_{2:F3}_{3:F3}_", gameDrawArea.birdgeList.Count - 1, gameObjectNow.transform.localEulerAngles.x, gameObjectNow.transform.localEulerAngles.y, gameObjectNow.transform.localScale.z);
                    LuckyP2PNet.instance.SocketSend("120" + posStr);
                    // Adding rather than assigning keeps the average rate: a timer at -0.01
                    // becomes 0.04, so the next send comes slightly sooner.
                    gamePlayerPosTimer += 0.05f;
                }
            }
        }
        else
        {
            gamePlayerPosTimer -= Time.deltaTime;
        }
        // ready start game
        if (gameStatus > 8)
        {
            gameStatus -= Time.deltaTime;
            if (gameStatus <= 8)
            {
                gameStatus = 0;
                LuckyP2PNet.instance.GameAddClientClear();
                PublicFindGame();
            }
        }
        else if (gameStatus > 2)
        {
            gameStatus -= Time.deltaTime;
            if (gameStatus < 2)
            {
                gameStatus = 2;
            }
        }
        // `PublicGameStart` sets `gameStatus` to 1, so this fires on a single frame.
        if (gameStatus == 2)
        {
            PublicGameStart();
        }

        // clear GameClientMsgList per frmae
        if (gameClientMsgList.Count > 0)
        {
            // Messages are only dispatched while both parallel lists have the same length;
            // otherwise the queue is left for up to 5 frames and then dropped, so a mismatched
            // pair cannot be handed to the parser.
            if (gameClientMsgList.Count == gameClientMsgClientList.Count)
            {
                for (int i = 0; i < gameClientMsgList.Count; i++)
                {
                    if (!instance || !LuckyP2PNet.instance)
                    {
                        break;
                    }
                    if (i < gameClientMsgList.Count && i < gameClientMsgClientList.Count)
                    {
                        // Each coroutine gets its own string and id, so clearing the lists right
                        // after the loop does not affect messages already dispatched.
                        StartCoroutine(GameClientMsgParse(gameClientMsgList[i], gameClientMsgClientList[i]));
                    }
                    else
                    {
                        break;
                    }
                }
                GameClientMsgClear();
                gameClientMsgListError = 0;
            }
            else
            {
                gameClientMsgListError++;
                if (gameClientMsgListError >= 5)
                {
                    GameClientMsgClear();
                    gameClientMsgListError = 0;
                }
            }
        }
    }

    /// <summary>
    /// Only in a network game mode (`gameMode` &gt; 0): broadcasts the new score as "110" plus
    /// score plus ",", stores it in the local client slot and checks whether the match is decided.
    /// </summary>
    public void GameP2PScoreUpdated(int mScore)
    {
        if (PlayerController.instance.gameMode > 0)
        {
            LuckyP2PNet.instance.SocketSend("110" + mScore.ToString() + ",");
            LuckyP2PNet.instance.clientInfos[LuckyP2PNet.instance.clientSelfId].score = mScore;
            GameScoreCompare();
        }
    }
    /// <summary>
    /// Saved port, or `LuckyP2PNet`'s default port when none is saved.
    /// </summary>
    public int P2PGetPort()
    {
        return PlayerPrefs.GetInt(p2pPortSaveKey, LuckyP2PNet.instance.scoketPort);
    }
    /// <summary>
    /// Blanks out the protocol's separators (',' between fields and '|' between room entries), the
    /// rich-text brackets used in `privateGameInfoText`, and tab, newline and carriage return, so a
    /// name stays one field on one line.
    /// </summary>
    public static string GameUserNameReplace(string mString)
    {
        return mString.Replace(',', ' ').Replace('<', ' ').Replace('>', ' ').Replace('#', ' ').Replace('&', ' ').Replace('|', ' ').Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' ');
    }

    /// <summary>
    /// The only way messages enter the queue; the paired lists are drained by `Update`.
    /// </summary>
    public void GameClientMsgAdd(string mMsgData, int mClientId)
    {
        gameClientMsgList.Add(mMsgData);
        gameClientMsgClientList.Add(mClientId);
    }
    public void GameClientMsgClear()
    {
        gameClientMsgList.Clear();
        gameClientMsgClientList.Clear();
    }
    #region GameClientMsg Parse
    /// <summary>
    /// Payload is "type,name", where type is 1 for a platform-signed-in sender and 0 otherwise.
    /// Input without a comma or from an unknown client id is ignored.
    /// </summary>
    public void GameClientMsgParseUserName(string mData, int mClientId)
    {
        if (mData != string.Empty && mData.IndexOf(',') > -1)
        {
            if (mClientId < LuckyP2PNet.instance.clientInfos.Count)
            {
                LuckyP2PNet.instance.GameAddClientUserNameByID(mClientId, mData);

                string[] mDataStrs = mData.Split(',');
                LuckyP2PNet.instance.clientInfos[mClientId].userNameType = int.Parse(mDataStrs[0]);
                if (mDataStrs[1] == null)
                {
                    mDataStrs[1] = string.Empty;
                }
                else if (mDataStrs[1].Length > 15)
                {
                    // Long names are cut to 15 characters plus "..": "ABCDEFGHIJKLMNOPQ" becomes
                    // "ABCDEFGHIJKLMNO..".
                    mDataStrs[1] = mDataStrs[1].Substring(0, 15) + "..";
                }
                LuckyP2PNet.instance.clientInfos[mClientId].userName = mDataStrs[1];
            }
        }
    }
    /// <summary>
    /// Replies to a peer with "003" plus "1,name" or "0,name", the format
    /// `GameClientMsgParseUserName` reads.
    /// </summary>
    public void GameClientMsgSendUserName(int mClientId)
    {
        string userName = GameUserNameReplace(privateGameUserName.text);
        if (Social.localUser.authenticated)
        {
            userName = "1," + userName;
        }
        else
        {
            userName = "0," + userName;
        }
        LuckyP2PNet.instance.SocketSend("003" + userName, mClientId);
    }

    /// <summary>
    /// Dispatches one queued message by its first three characters, with the rest as payload.
    /// Shorter messages keep type "000" and are dropped along with id -1 and unknown client ids.
    /// Some types return right away. Others fall through to a second stage that treats 190/099/098
    /// differently in public 1v1 mode than in private or multi-player mode.
    /// </summary>
    IEnumerator GameClientMsgParse(string mMsgData, int mClientId)
    {
        // Yields first so the parsing runs on a later frame, after `Update` has already cleared
        // the queue.
        yield return null;
        string mDataType = "000";
        string mData = string.Empty;

        if (mMsgData.Length >= 3)
        {
            mDataType = mMsgData.Substring(0, 3);

            if (mMsgData.Length > 3)
            {
                mData = mMsgData.Substring(3);
            }
        }

        if (mClientId == -1 || mDataType == "000")
        {
            yield break;
        }

        if (mClientId < LuckyP2PNet.instance.clientInfos.Count)
        {
            if (mDataType == "001")
            {
                // Only the host (client 0) answers start-time requests: it echoes the client's
                // send time and adds how many seconds remain until `gameWillStartTime`.
                if (LuckyP2PNet.instance.clientSelfId == 0)
                {
                    LuckyP2PNet.instance.SocketSend("002" + mData + "," + string.Format(CultureInfo.InvariantCulture, "{0:F5}", (gameWillStartTime - Time.time)), mClientId);
                }
                yield break;
            }
            else if (mDataType == "002")
            {
                // Client side of the start sync, applied at most once. Half the round trip is
                // taken off the host's remaining time. Example: sent at 10.0, reply at 10.2 with
                // 2.5 s left gives 2.4 s, so `gameStatus` becomes 4.4 and the game starts 2.4 s
                // later.
                if (LuckyP2PNet.instance.clientSelfId != 0 && gameWillStartTimeChecked == 0)
                {
                    string[] wsDataStrs = mData.Split(',');
                    float timeStart = float.Parse(wsDataStrs[0], CultureInfo.InvariantCulture);
                    float waitSecond = float.Parse(wsDataStrs[1], CultureInfo.InvariantCulture);
                    waitSecond -= (Time.time - timeStart) / 2;

                    // Only adjusts while still counting down; a game already started or idle keeps
                    // its state.
                    if (gameStatus > 2)
                    {
                        gameStatus = waitSecond + 2;
                        if (gameStatus <= 2)
                        {
                            gameStatus = 2;
                        }
                        gameWillStartTime = waitSecond + Time.time;
                    }
                    gameWillStartTimeChecked = 1;
                }
                yield break;
            }
            else if (mDataType == "003")
            {
                GameClientMsgParseUserName(mData, mClientId);
                yield break;
            }
            else if (mDataType == "004")
            {
                GameClientMsgSendUserName(mClientId);
                yield break;
            }
            else if (mDataType == "-10")
            {
                LuckyP2PNet.instance.GameQuitRoom(mClientId);
                yield break;
            }
            else if (mDataType == "010")
            {
                // Join request: accepted only while idle in a private match with a network game
                // mode; the sender's name is recorded and room info sent back. Any other state
                // answers "000", which the receiver's parser ignores.
                if (gameStatus == 0 && LuckyP2PNet.instance.gameMatchType == 1 && PlayerController.instance.gameMode > 0)
                {
                    GameClientMsgParseUserName(mData, mClientId);
                    LuckyP2PNet.instance.GameGetRoomInfo(mClientId);
                }
                else
                {
                    LuckyP2PNet.instance.SocketSend("000", mClientId);
                }
                yield break;
            }
            else if (mDataType == "011")
            {
                // Room roster from the host, as '|'-separated "ip,port" entries in slot order. An
                // entry with a third field "1" is the receiver itself, which takes that slot index
                // as `clientSelfId` before the flag is stripped.
                if (!LuckyP2PNet.instance.privateGameIsHost && LuckyP2PNet.instance.gameMatchType == 1 && PlayerController.instance.gameMode > 0)
                {
                    string[] mDataStrs = mData.Split('|');
                    int iClient = 0;
                    for (int i = 0; i < mDataStrs.Length; i++)
                    {
                        if (mDataStrs[i].IndexOf(',') > -1)
                        {
                            string[] mDataStrsD = mDataStrs[i].Split(',');
                            if (mDataStrsD.Length > 2)
                            {
                                if (mDataStrsD[2] == "1")
                                {
                                    LuckyP2PNet.instance.clientSelfId = iClient;
                                    mDataStrs[i] = mDataStrsD[0] + "," + mDataStrsD[1];
                                }
                            }
                            if (LuckyP2PNet.instance.clientInfos.Count > iClient)
                            {
                                PlayerP2PNetGameClientInfo gameClientInfo = LuckyP2PNet.instance.clientInfos[iClient];
                                // Same address in the same slot keeps the client and only resets
                                // its status; a different address replaces the endpoint and blanks
                                // the name to "#" until a new name arrives.
                                if (gameClientInfo.clientIp == mDataStrs[i])
                                {
                                    gameClientInfo.status = 0;
                                }
                                else
                                {
                                    IPEndPoint newClientIp = new IPEndPoint(IPAddress.Parse(mDataStrsD[0]), int.Parse(mDataStrsD[1]));
                                    LuckyP2PNet.instance.clientList[iClient] = newClientIp;
                                    gameClientInfo.clientId = iClient;
                                    gameClientInfo.clientIp = mDataStrs[i];
                                    gameClientInfo.userName = "#";
                                    gameClientInfo.status = 0;
                                }
                            }
                            else
                            {
                                LuckyP2PNet.instance.GameAddClient(mDataStrs[i]);
                            }
                            iClient++;
                        }
                    }

                    // Slots beyond the roster are marked -10, which `PrivateGameUpdateInfo` hides;
                    // the remaining slots are asked for their names.
                    for (int i = 0; i < LuckyP2PNet.instance.clientInfos.Count; i++)
                    {
                        if (i >= iClient)
                        {
                            LuckyP2PNet.instance.clientInfos[i].status = -10;
                        }
                        else
                        {
                            LuckyP2PNet.instance.GameGetClientUserNameByID(i);
                        }
                    }
                    PrivateGameUpdateInfo();
                }
                yield break;
            }
            else if (mDataType == "100")
            {
                // A remote stick is only created once the sender has a drawing area and no stick
                // yet, so repeated "100" messages are harmless.
                if (LuckyP2PNet.instance.clientInfos[mClientId].areaInfo == null)
                {
                    yield break;
                }
                if (!LuckyP2PNet.instance.clientInfos[mClientId].stickObject)
                {
                    int stickNowId = int.Parse(mData);
                    // Ids outside 0..`stickTotal` fall back to 0; the model is loaded by two-digit
                    // id, so 7 loads "Hamsto07".
                    if (stickNowId < 0 || stickNowId > StickSceneController.stickTotal)
                    {
                        stickNowId = 0;
                    }
                    GameObject stickPlayerNow = Instantiate(PlayerController.instance.stickPrefab);
                    // The physics parts are removed so the remote copy moves only by the tweened
                    // network positions.
                    Destroy(stickPlayerNow.GetComponent<Rigidbody>());
                    Destroy(stickPlayerNow.GetComponent<BoxCollider>());

                    GameObject stickNow = Instantiate(Resources.Load<GameObject>("3rd/Stick/Hamsto" + string.Format("{0:D2}", stickNowId)));
                    stickNow.transform.SetParent(stickPlayerNow.transform.GetChild(0), false);
                    stickNow.GetComponent<Animator>().applyRootMotion = false;

                    stickPlayerNow.transform.SetParent(LuckyP2PNet.instance.clientInfos[mClientId].areaInfo.selfObject.transform, false);
                    stickPlayerNow.transform.localPosition = gamePlayerStartPos;
                    LuckyP2PNet.instance.clientInfos[mClientId].stickObject = stickPlayerNow;
                    stickPlayerNow.transform.Find("Body").GetChild(0).GetComponent<Animator>().runtimeAnimatorController = PlayerController.instance.stickActions[1];

                    LuckyP2PNet.instance.clientInfos[mClientId].areaInfo.stickObject = stickPlayerNow;

                    // In public mode the stick is also kept as the single opponent's stick.
                    if (LuckyP2PNet.instance.gameMatchType == 0)
                    {
                        gamePlayerStick = stickPlayerNow;
                    }
                }
            }
            else if (mDataType == "101")
            {
                // A peer asked for the local stick type; the reply uses the same "100" message
                // that creates its copy.
                LuckyP2PNet.instance.SocketSend("100" + PlayerController.instance.stickNowId.ToString(), mClientId);
            }
            else if (mDataType == "110")
            {
                // Score payload is "score,"; in public mode the number is also shown as the
                // opponent's score before the match check.
                string[] mDataStrs = mData.Split(',');
                gamePlayerScore = int.Parse(mDataStrs[0]);

                if (LuckyP2PNet.instance.gameMatchType == 0)
                {
                    gamePlayerScoreText.text = string.Format("{0:D1}", gamePlayerScore);
                }
                LuckyP2PNet.instance.clientInfos[mClientId].score = gamePlayerScore;

                GameScoreCompare();
            }
            else if (mDataType == "120")
            {
                GameObject playerStick = null;

                GameAreaInfo gameDrawArea = LuckyP2PNet.instance.clientInfos[mClientId].areaInfo;
                if (gameDrawArea != null)
                {
                    playerStick = gameDrawArea.stickObject;
                }
                else
                {
                    yield break;
                }
                // Position arrived before the sender's stick exists, so its stick type is
                // requested and this packet is dropped.
                if (playerStick == null)
                {
                    LuckyP2PNet.instance.SocketSend("101?", mClientId);
                    yield break;
                }

                string[] mDataStrs = mData.Split('_');

                if (mDataStrs.Length >= 10)
                {
                    int id = int.Parse(mDataStrs[0]);
                    // Only packets with a higher sequence id than the last one are applied, so
                    // reordered or repeated UDP-style packets are skipped.
                    if (id > LuckyP2PNet.instance.clientInfos[mClientId].lastPosId)
                    {
                        float timeLast = LuckyP2PNet.instance.clientInfos[mClientId].lastPosTime;
                        float timeNew = float.Parse(mDataStrs[1], CultureInfo.InvariantCulture);

                        LuckyP2PNet.instance.clientInfos[mClientId].lastPosId = id;
                        LuckyP2PNet.instance.clientInfos[mClientId].lastPosTime = timeNew;

                        Vector3 targetLocalPos = gamePlayerStartPos;
                        targetLocalPos.x = float.Parse(mDataStrs[2], CultureInfo.InvariantCulture);
                        targetLocalPos.y = float.Parse(mDataStrs[3], CultureInfo.InvariantCulture);
                        targetLocalPos.z = float.Parse(mDataStrs[4], CultureInfo.InvariantCulture);
                        Vector3 targetLocalAngle = Vector3.zero;
                        targetLocalAngle.y = float.Parse(mDataStrs[5], CultureInfo.InvariantCulture);

                        if (LuckyP2PNet.instance.gameMatchType == 0 && LuckyP2PNet.instance.use1v1Mode)
                        {
                            gamePlayerPos = targetLocalPos;
                        }

                        LuckyTransformTween luckyTransformTween = playerStick.GetComponent<LuckyTransformTween>();
                        float mDelayTime = 0;
                        // The tween duration equals the sender's spacing between packets, e.g.
                        // 5.05 - 5.00 = 0.05 s, so motion is smoothed over the real interval. The
                        // first packet or a non-playing client snaps with 0.
                        if (timeLast > 0 && LuckyP2PNet.instance.clientInfos[mClientId].status == 1)
                        {
                            mDelayTime = timeNew - timeLast;
                        }
                        luckyTransformTween.SetTargetLocalAngle(targetLocalAngle, mDelayTime);
                        luckyTransformTween.SetTargetLocalPos(targetLocalPos, mDelayTime);

                        int mBridgeId = int.Parse(mDataStrs[6]);
                        // A bridge index past the local list means the remote map is behind.
                        // Setting `drawing` to -1 before starting `GameDrawMap` keeps later
                        // packets from starting it again.
                        if (gameDrawArea.birdgeList.Count <= mBridgeId)
                        {
                            if (gameDrawArea.drawing == 0)
                            {
                                gameDrawArea.drawing = -1;
                                StartCoroutine(PlayerController.instance.GameDrawMap(Vector3.zero, mBridgeId, gameDrawArea.areaId));
                            }
                        }
                        else if (mBridgeId >= 0)
                        {
                            targetLocalAngle.x = float.Parse(mDataStrs[7], CultureInfo.InvariantCulture);
                            targetLocalAngle.y = float.Parse(mDataStrs[8], CultureInfo.InvariantCulture);
                            targetLocalAngle.z = 0;
                            // Reused as a scale vector: only z (bridge length) comes from the
                            // packet, and x and y stay 1.
                            targetLocalPos = Vector3.zero;
                            targetLocalPos.x = 1;
                            targetLocalPos.y = 1;
                            targetLocalPos.z = float.Parse(mDataStrs[9], CultureInfo.InvariantCulture);

                            GameObject gameObjectNow = gameDrawArea.birdgeList[mBridgeId];

                            LuckyTransformTween luckyTransformTweenNow = gameObjectNow.GetComponent<LuckyTransformTween>();
                            luckyTransformTweenNow.SetTargetLocalAngle(targetLocalAngle, mDelayTime);
                            luckyTransformTweenNow.SetTargetScale(targetLocalPos, mDelayTime);
                        }

                    }
                }
            }
            else if (mDataType == "200") // recived a p2p levelSeeds and sync status , play with 3,4,5 players
            {
                // Level seed broadcast from the host: a non-host that is idle adopts it and starts
                // the client-side countdown.
                if (gameStatus == 0 && !LuckyP2PNet.instance.privateGameIsHost)
                {
                    PlayerController.instance.levelSeeds = mData;
                    PrivateGameClientPrepareStart();
                }
            }
            else if (mDataType == "099")
            {
                // "099" is what a winner broadcasts from `GameOver` (type 1 gives "0990"): the
                // sender's stick plays the win animation and its status becomes 2.
                if (LuckyP2PNet.instance.clientInfos[mClientId].stickObject)
                {
                    LuckyP2PNet.instance.clientInfos[mClientId].stickObject.transform.DOKill(true);
                    PlayerController.instance.GameOverAnimate(1, LuckyP2PNet.instance.clientInfos[mClientId].stickObject);
                }
                LuckyP2PNet.instance.clientInfos[mClientId].status = 2;
            }
            else if (mDataType == "098")
            {
                // "098" is what a loser broadcasts (type 0 gives "0980"): the sender's stick
                // finishes its tweens and plays the fail animation, its area sinks out of view,
                // and the remaining areas close up.
                if (LuckyP2PNet.instance.clientInfos[mClientId].stickObject)
                {
                    LuckyP2PNet.instance.clientInfos[mClientId].stickObject.transform.DOComplete(false);
                    PlayerController.instance.GameOverAnimate(0, LuckyP2PNet.instance.clientInfos[mClientId].stickObject);
                }
                LuckyP2PNet.instance.clientInfos[mClientId].status = -1;

                if (LuckyP2PNet.instance.clientInfos[mClientId].areaInfo != null)
                {
                    GameObject areaObject = LuckyP2PNet.instance.clientInfos[mClientId].areaInfo.selfObject;
                    areaObject.transform.DOKill(true);
                    areaObject.transform.DOLocalMoveY(-5, 0.35f);
                    if (LuckyP2PNet.instance.clientInfos[mClientId].areaInfo.stickObject)
                    {
                        LuckyP2PNet.instance.clientInfos[mClientId].areaInfo.stickObject.transform.DOLocalMoveY(-20, 1.5f);
                    }
                }
                GameDrawAreaResetPos();
            }

            // Second stage, where the same codes mean different outcomes depending on the mode.
            if (LuckyP2PNet.instance.gameMatchType == 0 && LuckyP2PNet.instance.use1v1Mode)
            {
                if (mDataType == "190")  // player match OK , will sync start game
                {
                    // Handled only while waiting for a partner. "A" is an offer: this side picks
                    // the seed and sends it back. Any other payload is the seed chosen by the
                    // peer, so both end with the same value in `gameMatchOneHash`.
                    if (gameStatus > 8)
                    {
                        string levelSeeds = string.Empty;
                        if (mData == "A")
                        {
                            levelSeeds = UnityEngine.Random.Range(0, 987654321).ToString();
                            LuckyP2PNet.instance.SocketSend("190" + levelSeeds, mClientId);
                        }
                        else
                        {
                            levelSeeds = mData;
                        }
                        gameStatus = 0;
                        LuckyP2PNet.instance.gameMatchOneHash = levelSeeds;
                        LuckyP2PNet.instance.GameFindPublicMatchDone();
                    }
                }
                else if (mDataType == "099")
                {
                    // In 1v1, the opponent winning means a local loss, and the opponent losing
                    // means a local win.
                    gameOverType = 0;
                    GameOverPlayerCall();
                }
                else if (mDataType == "098")
                {
                    gameOverType = 1;
                    GameOverPlayerCall();
                }
            }
            else
            {
                if (mDataType == "099")
                {
                    gameOverText.text = I18N.instance.getValue("^winner") + " " + LuckyP2PNet.instance.clientInfos[mClientId].GetUserName();
                    gameOverText.color = Color.white;
                }
                else if (mDataType == "098")
                {
                    PrivateGameUpdateInfo();
                    // The game ends for the local player once no other client is still playing; it
                    // counts as a win only if the local player is still alive.
                    if (GameOverOtherPlayerDead())
                    {
                        if (LuckyP2PNet.instance.clientInfos[LuckyP2PNet.instance.clientSelfId].status > 0)
                        {
                            gameOverType = 1;
                        }
                        GameOverPlayerCall();
                    }
                }
            }
        }

        yield return null;
    }
    #endregion
    /// <summary>
    /// Decides the match from scores. In private or multi-player games: lose if the top entry is
    /// more than `scoreMaxOffset` ahead; clients more than `scoreMaxOffset` + 2 behind are marked
    /// out, and the local player wins when no opponent remains active. In 1v1, with own score 10:
    /// opponent 14 means a loss and 6 a win.
    /// </summary>
    public void GameScoreCompare()
    {
        if (LuckyP2PNet.instance.gameMatchType == 1 || !LuckyP2PNet.instance.use1v1Mode)
        {
            PrivateGameUpdateInfo();

            if (PrivateGameClientInfoSortList.Count > 0)
            {
                // The sorted list includes the local player; when the local player is first, this
                // test cannot pass.
                if (PrivateGameClientInfoSortList[0].score > ScoreManager.instance.Score + scoreMaxOffset)
                {
                    gameOverType = 0;
                    GameOverPlayerCall();
                }
                else
                {
                    int statusOkTotal = 0;
                    for (int i = 0; i < PrivateGameClientInfoSortList.Count; i++)
                    {
                        if (PrivateGameClientInfoSortList[i].clientId == LuckyP2PNet.instance.clientSelfId)
                        {
                            continue;
                        }
                        if (PrivateGameClientInfoSortList[i].score < ScoreManager.instance.Score - scoreMaxOffset - 2)
                        {
                            PrivateGameClientInfoSortList[i].status = -1;
                        }

                        if (PrivateGameClientInfoSortList[i].status > 0)
                        {
                            statusOkTotal++;
                        }
                    }
                    if (statusOkTotal == 0)
                    {
                        gameOverType = 1;
                        GameOverPlayerCall();
                    }
                }
            }
        }
        else
        {
            if (gamePlayerScore > ScoreManager.instance.Score + scoreMaxOffset)
            {
                gameOverType = 0;
                GameOverPlayerCall();
            }
            else if (gamePlayerScore < ScoreManager.instance.Score - scoreMaxOffset)
            {
                gameOverType = 1;
                GameOverPlayerCall();
            }
        }
    }
    /// <summary>
    /// Starts a public match. It first makes sure the match server is up, then resets the UI and
    /// round state and starts a local game. In 1v1 with a partner seen within the last 30 time
    /// units, it offers "190A" directly and waits with `gameStatus` 10; otherwise it asks
    /// `LuckyP2PNet` to find a match.
    /// </summary>
    public void PublicFindGame()
    {
        if (LuckyP2PNet.instance.gameMatchServerStatus < 0)
        {
            LuckyP2PNet.instance.GameServerIsDown();
            return;
        }
        if (LuckyP2PNet.instance.gameMatchServerStatus < 1)
        {
            // The status is checked again right after starting the server coroutine; if the server
            // is still not ready, the search is left for a later call.
            StartCoroutine(LuckyP2PNet.instance.GameServerStart());
            if (LuckyP2PNet.instance.gameMatchServerStatus < 1)
            {
                return;
            }
        }

        gameWillStartTime = 0;
        gameWillStartTimeChecked = 0;
        GameClientMsgClear();
        LuckyP2PNet.instance.gameFindingGameServer = true;
        LuckyP2PNet.instance.gameMatchType = 0;
        game2PButton.SetActive(true);
        gameStartLoading.SetActive(true);
        gameStatus = 0;
        PlayerController.instance.gameMode = 1;
        gameOverText.gameObject.SetActive(false);

        if (LuckyP2PNet.instance.use1v1Mode)
        {
            privateGamePanel.SetActive(false);
            publicGamePanel.SetActive(true);
        }
        else
        {
            privateGameInfoText.text = "loading...";
        }

        gamePlayerPos = gamePlayerStartPos;
        gamePlayerScore = 0;
        gamePlayerScoreText.text = "0";
        gameOverType = 0;
        PlayerController.instance.GameStart();

        if (LuckyP2PNet.instance.clientInfos.Count > 1 && LuckyP2PNet.instance.use1v1Mode)
        {
            int clientReadyId = 0;
            // In a two-slot list the partner is whichever slot the local player is not.
            if (LuckyP2PNet.instance.clientSelfId == 0)
            {
                clientReadyId = 1;
            }
            if (LuckyP2PNet.instance.clientInfos[clientReadyId].activeTime > LuckyP2PNet.timeStamp - 30)
            {
                gameStatus = 10;
                LuckyP2PNet.instance.SocketSend("190A");
            }
        }

        if (gameStatus == 0)
        {
            LuckyP2PNet.instance.GameFindPublicMatch();
        }
    }

    /// <summary>
    /// Switches to playing: `gameStatus` 1 makes `Update` start streaming positions from sequence
    /// id 1. In multi-player public mode it also resets every client, refreshes the local name and
    /// rebuilds the standings. It then shows a dust effect at the start point and starts music
    /// according to the sound settings.
    /// </summary>
    public void PublicGameStart()
    {
        MainController.instance.gameIsRunning = 1;
        gameStatus = 1;
        gameOverType = 0;
        MainController.instance.GamePrepareShow(11);
        game2PButton.SetActive(false);
        gameStartLoading.SetActive(false);
        gameOverText.gameObject.SetActive(false);
        LuckyP2PNet.instance.gameFindingGameServer = false;

        gamePlayerPosTimer = 0;
        gamePlayerPosTimerId = 0;

        if (!LuckyP2PNet.instance.use1v1Mode && LuckyP2PNet.instance.gameMatchType == 0)
        {
            for (int i = 0; i < LuckyP2PNet.instance.clientInfos.Count; i++)
            {
                LuckyP2PNet.instance.clientInfos[i].Reset(1);
                if (i == LuckyP2PNet.instance.clientSelfId)
                {
                    LuckyP2PNet.instance.GameGetClientUserNameByID(i);
                }
            }
            PrivateGameUpdateInfo();
        }

        //start effect
        ParticleSystem stonePuff = Instantiate<ParticleSystem>(PlayerController.instance.stoneEffectPrefab);
        stonePuff.transform.SetParent(PlayerController.instance.gameDrawAreaList[0].groudList[0].transform, false);
        Vector3 position = gamePlayerStartPos;
        position.y = 0.5f;
        stonePuff.transform.localPosition = position;
        Destroy(stonePuff.gameObject, 5f);

        if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType > 0)
        {
            if (SoundManager.instance.soundMusicType == 1)
            {
                if (!SoundManager.instance.IsMusicOn())
                {
                    SoundManager.instance.Stop();
                    SoundManager.instance.PlayMusic(SoundManager.instance.beginMusic, true);
                }
            }
            else
            {
                SoundManager.instance.Stop();
                SoundManager.instance.PlayMusic(SoundManager.instance.gameMusic, true);
            }
        }
    }
    #region game2PrivateHost
    /// <summary>
    /// Sorts active clients (status &gt; 0) before inactive ones, then by score, descending. An
    /// active player with 3 points (10003) ranks above an out player with 20.
    /// </summary>
    private int PrivateGameClientInfoSortCompare(PlayerP2PNetGameClientInfo mInfo, PlayerP2PNetGameClientInfo mInfo2)
    {
        int comInfoA = mInfo.score;
        int comInfoB = mInfo2.score;
        if (mInfo.status > 0)
        {
            comInfoA += 10000;
        }
        if (mInfo2.status > 0)
        {
            comInfoB += 10000;
        }

        return comInfoB.CompareTo(comInfoA);
    }
    List<PlayerP2PNetGameClientInfo> PrivateGameClientInfoSortList = new List<PlayerP2PNetGameClientInfo>();
    /// <summary>
    /// Rebuilds the shared sorted list that `GameScoreCompare` also reads. The standings text skips
    /// removed slots (status -10) and shows inactive players small and black.
    /// </summary>
    private void PrivateGameUpdateInfo()
    {
        PrivateGameClientInfoSortList.Clear();
        for (int i = 0; i < LuckyP2PNet.instance.clientInfos.Count; i++)
        {
            PrivateGameClientInfoSortList.Add(LuckyP2PNet.instance.clientInfos[i]);
        }
        PrivateGameClientInfoSortList.Sort(PrivateGameClientInfoSortCompare);

        if (privateGameInfoText)
        {
            privateGameInfoText.text = string.Empty;
            for (int i = 0; i < PrivateGameClientInfoSortList.Count; i++)
            {
                if (PrivateGameClientInfoSortList[i].status < -9)
                {
                    continue;
                }
                string playerLine = PrivateGameClientInfoSortList[i].GetUserName() + " (" + PrivateGameClientInfoSortList[i].score.ToString() + ")";
                if (PrivateGameClientInfoSortList[i].status < 1)
                {
                    playerLine = "<size=30><color=black>" + playerLine + "</color></size>";
                }
                privateGameInfoText.text += playerLine + "\n";
            }
        }
    }
    /// <summary>
    /// Shared UI and state reset for private games; `gameMatchType` 1 marks the private mode that
    /// the parser and `GameOverPlayerCall` branch on.
    /// </summary>
    private void PrivateGameStartUILoad()
    {
        LuckyP2PNet.instance.gameFindingGameServer = false;
        LuckyP2PNet.instance.gameMatchType = 1;
        game2PButton.SetActive(true);
        gameStartLoading.SetActive(true);
        gameStatus = 0;
        PlayerController.instance.gameMode = 1;
        gameOverText.gameObject.SetActive(false);

        privateGamePanel.SetActive(true);
        publicGamePanel.SetActive(false);
        PrivateGameUpdateInfo();

        gameOverType = 0;
    }
    /// <summary>
    /// Moves remaining active opponents' areas to x = offset × 2 with the same alternating offsets
    /// as `GameDrawAreaStart`, counting only active clients, so gaps left by eliminated players
    /// close.
    /// </summary>
    private void GameDrawAreaResetPos()
    {
        int areaP = 0;
        int areaN = 0;
        for (int i = 0; i < LuckyP2PNet.instance.clientInfos.Count; i++)
        {
            PlayerP2PNetGameClientInfo gameClientInfo = LuckyP2PNet.instance.clientInfos[i];
            if (i == LuckyP2PNet.instance.clientSelfId || gameClientInfo.status != 1)
            {
                continue;
            }
            int mOffset = 0;
            if (i % 2 == 0)
            {
                areaP++;
                mOffset = -areaP;
            }
            else
            {
                areaN++;
                mOffset = areaN;
            }
            if (gameClientInfo.areaInfo != null)
            {
                if (gameClientInfo.areaInfo.selfObject &&
                    gameClientInfo.areaInfo.selfObject.transform.localPosition.x != mOffset * 2)
                {
                    gameClientInfo.areaInfo.selfObject.transform.DOKill(false);
                    gameClientInfo.areaInfo.selfObject.transform.DOLocalMoveX(mOffset * 2, 0.5f);
                }
            }
        }
    }
    /// <summary>
    /// The local player uses draw area 0; other clients alternate sides by index, even ones to -1,
    /// -2 and odd ones to +1, +2. With self at 1 of 4: client 0 gets -1, client 2 gets -2 and
    /// client 3 gets +1. Each new area starts its map drawing.
    /// </summary>
    public void GameDrawAreaStart()
    {
        int areaP = 0;
        int areaN = 0;
        for (int i = 0; i < LuckyP2PNet.instance.clientInfos.Count; i++)
        {
            PlayerP2PNetGameClientInfo gameClientInfo = LuckyP2PNet.instance.clientInfos[i];
            if (i == LuckyP2PNet.instance.clientSelfId)
            {
                gameClientInfo.areaInfo = PlayerController.instance.gameDrawAreaList[0];
            }
            else
            {
                int mOffset = 0;
                if (i % 2 == 0)
                {
                    areaP++;
                    mOffset = -areaP;
                }
                else
                {
                    areaN++;
                    mOffset = areaN;
                }
                gameClientInfo.areaInfo = PlayerController.instance.GameDrawArea(mOffset);
                StartCoroutine(PlayerController.instance.GameDrawMap(Vector3.zero, 0, gameClientInfo.areaInfo.areaId));
            }
        }
    }
    /// <summary>
    /// Resets every client for a new round, then builds the standings and the draw areas in that
    /// order.
    /// </summary>
    private void PrivateGameStarting()
    {
        for (int i = 0; i < LuckyP2PNet.instance.clientInfos.Count; i++)
        {
            LuckyP2PNet.instance.clientInfos[i].Reset(1);
        }

        game2PButton.SetActive(false);
        PrivateGameUpdateInfo();
        GameDrawAreaStart();
    }
    /// <summary>
    /// Clears the start-time sync and opens the private-game UI without starting the countdown.
    /// </summary>
    public void PrivateGameWillStart()
    {
        gameWillStartTime = 0;
        gameWillStartTimeChecked = 0;

        PrivateGameStartUILoad();
        PlayerController.instance.GameStart();
    }
    /// <summary>
    /// Client side of a private start, ignored unless idle. Empty tweens act as fixed-step timers.
    /// Start-time requests go to the host at 0.2, 0.8 and 1.4 s until one reply is applied, and the
    /// stick type is broadcast at 1.6 s. `gameStatus` 5 begins the countdown that the host's reply
    /// corrects.
    /// </summary>
    public void PrivateGameClientPrepareStart()
    {
        if (gameStatus > 0)
        {
            return;
        }

        LuckyP2PNet.instance.gameMatchPrivateStatus = 0;
        gameWillStartTimeChecked = 0;
        LuckyP2PNet.instance.SocketSend("000");

        for (int i = 0; i < 3; i++)
        {
            DOTween.To(delegate(float mPercent)
            {
            }, 0, 1, 0.6f * i + 0.2f).SetUpdate(UpdateType.Fixed).OnComplete(delegate
            {
                if (gameWillStartTimeChecked == 0)
                {
                    LuckyP2PNet.instance.SocketSend("001" + string.Format(CultureInfo.InvariantCulture, "{0:F5}", Time.time), 0);
                }
            });
        }

        DOTween.To(delegate(float mPercent)
        {

        }, 0, 1, 1.6f).SetUpdate(UpdateType.Fixed).OnComplete(delegate
        {
            LuckyP2PNet.instance.SocketSend("100" + PlayerController.instance.stickNowId.ToString());
        });
        gameStatus = 5;
        MainController.instance.gameIsRunning = -1;

        PlayerController.instance.GameStart();
        PrivateGameStarting();
    }
    /// <summary>
    /// Host side of a private start, only when idle and hosting. It picks the level seed, sets the
    /// start to 3 s ahead, and uses fixed-step timers to send the seed at 0.3 and 1.3 s, the room
    /// info at 0.8 s and the stick type at 1.5 s. `gameStatus` 5 then counts down the same 3 s
    /// locally.
    /// </summary>
    public void PrivateGamePrepareStart()
    {
        if (gameStatus > 0 || !LuckyP2PNet.instance.privateGameIsHost)
        {
            return;
        }

        LuckyP2PNet.instance.GameGetRoomInfo(-1);
        PrivateGameStartUILoad();
        LuckyP2PNet.instance.gameMatchPrivateStatus = 0;

        PlayerController.instance.levelSeeds = UnityEngine.Random.Range(0, 987654321).ToString();
        gameWillStartTime = Time.time + 3;

        for (int i = 0; i < 3; i++)
        {
            // Copied because the completion delegates run later and would otherwise all see the
            // loop variable's final value.
            int tweenIndex = i;
            DOTween.To(delegate(float mPercent)
            {
            }, 0, 1, 0.5f * i + 0.3f).SetUpdate(UpdateType.Fixed).OnComplete(delegate
            {
                if (tweenIndex == 1)
                {
                    LuckyP2PNet.instance.GameGetRoomInfo(-1);
                }
                else
                {
                    LuckyP2PNet.instance.SocketSend("200" + PlayerController.instance.levelSeeds);
                }
            });
        }

        DOTween.To(delegate(float mPercent)
        {

        }, 0, 1, 1.5f).SetUpdate(UpdateType.Fixed).OnComplete(delegate
        {
            LuckyP2PNet.instance.SocketSend("100" + PlayerController.instance.stickNowId.ToString());
        });
        gameStatus = 5;
        MainController.instance.gameIsRunning = -1;

        PlayerController.instance.GameStart();
        PrivateGameStarting();
    }

    /// <summary>
    /// Requires at least one other client.
    /// </summary>
    public void PrivateGameStart()
    {
        if (LuckyP2PNet.instance.clientInfos.Count > 1)
        {
            LuckyP2PNet.instance.gameMatchPrivateStatus = 10;
            PrivateGamePrepareStart();
        }
    }
    #endregion game2Private

    /// <summary>
    /// Ignored unless a round is running, the private start is settled (`gameMatchPrivateStatus` 0)
    /// and no public search is active. In private or multi-player games a loss becomes a win when
    /// every other client is already out, and the round and win totals are counted.
    /// </summary>
    private void GameOverPlayerCall()
    {
        if (MainController.instance.gameIsRunning < 1 || LuckyP2PNet.instance.gameMatchPrivateStatus != 0 || LuckyP2PNet.instance.gameFindingGameServer)
        {
            return;
        }
        if (LuckyP2PNet.instance.gameMatchType == 1 || !LuckyP2PNet.instance.use1v1Mode)
        {
            if (gameOverType == 0)
            {
                if (GameOverOtherPlayerDead())
                {
                    gameOverType = 1;
                }
            }

            privateGameTotal++;
            if (gameOverType == 1)
            {
                privateGameWinTotal++;
            }
        }

        StartCoroutine(PlayerController.instance.GameOver());
    }
    /// <summary>
    /// True when no client other than the local one has status above 0, including when the local
    /// player is alone.
    /// </summary>
    private bool GameOverOtherPlayerDead()
    {
        bool bAllOk = true;
        for (int i = 0; i < LuckyP2PNet.instance.clientInfos.Count; i++)
        {
            if (i == LuckyP2PNet.instance.clientSelfId)
            {
                continue;
            }
            if (LuckyP2PNet.instance.clientInfos[i].status > 0)
            {
                bAllOk = false;
                break;
            }
        }
        return bAllOk;
    }
    /// <summary>
    /// Runs once per round, since it resets `gameStatus` to 0. A loss marks the local client out
    /// and shows red text. A win shows yellow text with a bounce, a sound, and the win animation
    /// facing the camera side. Either way, "0980" (loss) or "0990" (win) is broadcast.
    /// </summary>
    public void GameOver()
    {
        if (gameStatus > 0)
        {
            gameStatus = 0;

            gameOverText.gameObject.SetActive(true);
            gameOverText.transform.DOKill(false);
            gameOverText.transform.localScale = new Vector3(1, 1);

            if (gameOverType == 0) // lose
            {
                LuckyP2PNet.instance.clientInfos[LuckyP2PNet.instance.clientSelfId].status = -1;
                PrivateGameUpdateInfo();
                gameOverText.text = I18N.instance.getValue("^failed").ToUpper();
                gameOverText.color = Color.red;
            }
            else
            {
                gameOverText.text = I18N.instance.getValue("^winner").ToUpper();
                gameOverText.color = Color.yellow;
                SoundManager.instance.PlaySound(SoundManager.instance.gameOverSuccess, true, true, 1f);

                gameOverText.transform.localScale = new Vector3(0, 0);
                gameOverText.transform.DOScale(1, 0.5f).SetEase(Ease.OutBounce);
                if (PlayerController.instance.stickStatus > 0)
                {
                    PlayerController.instance.GameOverAnimate(1, PlayerController.instance.stickObject);
                    Vector3 stickAngle = PlayerController.instance.stickObject.transform.localEulerAngles;
                    stickAngle.y = 180;
                    PlayerController.instance.stickObject.transform.localEulerAngles = stickAngle;
                }
                ParticleSystem gameOverEffect = Instantiate<ParticleSystem>(PlayerController.instance.gameOverEffectPrefab);
                gameOverEffect.transform.SetParent(PlayerController.instance.gameDrawAreaList[0].selfObject.transform.parent, false);
                gameOverEffect.transform.localPosition = PlayerController.instance.stickObject.transform.localPosition;
            }
            MainController.instance.GamePrepareShow(11);

            LuckyP2PNet.instance.SocketSend("0" + (98 + gameOverType).ToString() + "0");
        }
    }
}
