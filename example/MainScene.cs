// The engine's part of MainScene: its objects, with their components and the fields wired as the
// scripts read them. Art is a blank placeholder. The tests load the scene through this class too.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene from code and keeps registries that the typed commands and show read. Load
/// empties the registries, hands Build to EngineHost.LoadScene as a callback, then calls MakeMe on
/// both boards. Those casts find the boards only if Build has run by then; otherwise the dictionary
/// lookup throws KeyNotFoundException.
/// </summary>
public static class MainScene
{
	// The scene's scripts by type name, and its input fields by name, for the commands.
	public static readonly Dictionary<string, Component> scripts = new Dictionary<string, Component>();
	/// <summary>
	/// Keyed by the input field's object name, so "type privateGameRoomId 42" finds the field made
	/// under that name. A later field with the same name replaces the earlier one.
	/// </summary>
	public static readonly Dictionary<string, InputField> fields = new Dictionary<string, InputField>();
	/// <summary>
	/// Every Text made through Ui, in the order made, hidden ones included. Show prints only those
	/// active in the hierarchy.
	/// </summary>
	public static readonly List<Text> texts = new List<Text>();
	/// <summary>
	/// Read each time show or a board callback writes, so a TextWriter put here later also catches
	/// the callbacks already wired.
	/// </summary>
	public static TextWriter output = Console.Out;

	// matchPlayers: the players of a public match (2 is the 1v1 mode).
	public static void Load(string matchServer, int matchPlayers = 2)
	{
		// Without these clears, texts (a list) would keep the previous scene's entries next to the
		// new ones on a second Load.
		scripts.Clear();
		fields.Clear();
		texts.Clear();
		EngineHost.LoadScene("MainScene", () => Build(matchServer, matchPlayers));
		// As the boards' owner does: hand them their page callback (set in Build), then make them.
		((LuckyPanelMaker)scripts["LuckyPanelMaker"]).MakeMe();
		((LuckyPanelMakerX)scripts["LuckyPanelMakerX"]).MakeMe();
	}

	/// <summary>
	/// A null parent leaves the object at the scene's root. SetParent with false keeps the child's
	/// local position, rotation and scale as they are, instead of recomputing them to hold the
	/// world pose.
	/// </summary>
	static GameObject Node(string name, GameObject parent, params Type[] components)
	{
		GameObject mObject = new GameObject(name, components);
		if (parent != null) mObject.transform.SetParent(parent.transform, false);
		return mObject;
	}

	/// <summary>
	/// Registers under the short type name, so click finds it as "MainController.Method". Adding a
	/// second component of the same type replaces the entry.
	/// </summary>
	static T Script<T>(GameObject holder) where T : Component
	{
		T mScript = holder.AddComponent<T>();
		scripts[typeof(T).Name] = mScript;
		return mScript;
	}

	/// <summary>
	/// Every UI node gets a RectTransform. SetActive runs before registration, so hidden texts and
	/// fields are registered too. Returns the component of type T, which is what the scripts'
	/// fields hold.
	/// </summary>
	static T Ui<T>(string name, GameObject parent, bool active = true) where T : Component
	{
		GameObject mObject = Node(name, parent, typeof(RectTransform), typeof(T));
		mObject.SetActive(active);
		if (mObject.GetComponent<Text>()) texts.Add(mObject.GetComponent<Text>());
		if (mObject.GetComponent<InputField>()) fields[name] = mObject.GetComponent<InputField>();
		return mObject.GetComponent<T>();
	}

	/// <summary>
	/// Pages start hidden unless active is true. Of MainController's pages, only BarPage starts
	/// shown.
	/// </summary>
	static GameObject Page(string name, GameObject parent, bool active = false)
	{
		return Ui<RectTransform>(name, parent, active).gameObject;
	}

	/// <summary>
	/// The mesh types go after the extra ones. Each model gets its own empty Mesh named after the
	/// object, so no two share one.
	/// </summary>
	static GameObject Model(string name, GameObject parent, params Type[] more)
	{
		List<Type> mTypes = new List<Type>(more) { typeof(MeshFilter), typeof(MeshRenderer) };
		GameObject mObject = Node(name, parent, mTypes.ToArray());
		mObject.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
		return mObject;
	}

	static void Build(string matchServer, int matchPlayers)
	{
		GameObject mCamera = Node("Main Camera", null, typeof(Camera), typeof(ScreenShot));
		mCamera.transform.position = new Vector3(0, 6, 0);
		mCamera.transform.eulerAngles = new Vector3(60, 0, 0);

		// Prefabs: kept under an inactive holder, so only their clones run.
		GameObject mPrefabs = Node("Prefabs", null);
		mPrefabs.SetActive(false);
		GameObject mStick = Node("Stick", mPrefabs, typeof(BlockManager), typeof(LuckyTransformTween), typeof(Rigidbody), typeof(BoxCollider));
		// With height 1 and center at 0.5, the box spans y 0 to 1 from the stick's pivot up, and
		// 0.4 across in x and z.
		mStick.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
		mStick.GetComponent<BoxCollider>().size = new Vector3(0.4f, 1, 0.4f);
		Node("Body", mStick);
		// Shield is the first child of Status and starts hidden. Show reports "shield on" by
		// reading Status.GetChild(0).activeSelf, so another child added before it would change
		// what show reads.
		Model("Shield", Node("Status", mStick)).SetActive(false);
		// A stone's BlockManager asks PlayerController to destroy that stone when the collider it
		// meets has a BlockManager with itemStatus 1.
		GameObject mStone = Model("Stone", mPrefabs, typeof(BlockManager), typeof(BoxCollider));
		mStone.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
		RuntimeAnimatorController[] mActions = new RuntimeAnimatorController[5];
		string[] mActionNames = { "Hold", "Walk", "Cheer", "Idle", "Look" };
		for (int i = 0; i < mActions.Length; i++) mActions[i] = new RuntimeAnimatorController { name = mActionNames[i] };

		GameObject mCanvas = Node("Canvas", null, typeof(RectTransform));
		GameObject mBar = Page("BarPage", mCanvas, true);
		GameObject mRun = Page("RunPage", mCanvas);
		GameObject mHelp = Page("HelpPage", mCanvas);
		GameObject mP2P = Page("P2PPage", mCanvas);
		MainController mMain = Script<MainController>(Node("MainController", null));
		// Twelve slots, with only 0, 2, 7 and 11 filled; the rest stay null, and show skips null
		// slots.
		mMain.gamePages = new GameObject[12];
		mMain.gamePages[0] = mBar;
		mMain.gamePages[2] = mRun;
		mMain.gamePages[7] = mHelp;
		mMain.gamePages[11] = mP2P;
		mMain.gamePreparePages = new GameObject[] { null, Page("GameOverPage", mCanvas), Page("ContinuePage", mCanvas) };

		GlobalGameHelper mHelper = Script<GlobalGameHelper>(Node("GlobalGameHelper", null));
		mHelper.colors = new Color[] { new Color(0.55f, 0.8f, 0.95f), new Color(0.95f, 0.75f, 0.55f) };
		// Starts hidden; GlobalHelper.PopMsg shows it and hides it after 3 seconds unless a newer
		// message came in.
		mHelper.popMsgText = Ui<Text>("PopMsg", mCanvas, false);

		SoundManager mSound = Script<SoundManager>(Node("SoundManager", null));
		mSound.musicSource = Node("Music", mSound.gameObject, typeof(AudioSource)).GetComponent<AudioSource>();
		mSound.soundSource = Node("Sound", mSound.gameObject, typeof(AudioSource)).GetComponent<AudioSource>();
		// While music is on, show prints the music source's clip name, so these names are what it
		// reports.
		mSound.beginMusic = new AudioClip { name = "BeginMusic" };
		mSound.gameMusic = new AudioClip { name = "GameMusic" };
		mSound.tapAudio = new AudioClip { name = "Tap" };
		mSound.breakAudio = new AudioClip { name = "Break" };
		mSound.scoreAudio = new AudioClip { name = "Score" };
		mSound.gameOver = new AudioClip { name = "GameOver" };
		mSound.gameOverSuccess = new AudioClip { name = "GameOverSuccess" };

		PlayerController mPlayer = Script<PlayerController>(Node("PlayerController", null));
		mPlayer.scoreTxt = Ui<Text>("ScoreText", mRun);
		mPlayer.levelTxt = Ui<Text>("LevelText", mRun);
		mPlayer.gameStartTrees = new GameObject[0];
		mPlayer.levelTreesPrefab = new GameObject[0];
		mPlayer.stickPrefab = mStick;
		mPlayer.planetPrefab = Node("Planet", mPrefabs);
		mPlayer.groundBlockPrefab = Model("GroundBlock", mPrefabs);
		mPlayer.groundBlockPrefab2 = Model("GroundBlock2", mPrefabs);
		mPlayer.blockPrefab = Model("Block", mPrefabs);
		mPlayer.blockPrefab2 = Model("Block2", mPrefabs, typeof(LuckyTransformTween));
		mPlayer.stonePrefab = mStone;
		mPlayer.planetParent = Node("Planets", null);
		mPlayer.groundParent = Node("GroundParent", null);
		mPlayer.gameCameraMain = mCamera.GetComponent<Camera>();
		mPlayer.stoneEffectPrefab = Node("StoneEffect", mPrefabs, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		mPlayer.gameOverEffectPrefab = Node("GameOverEffect", mPrefabs, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		mPlayer.stickActions = mActions;
		mPlayer.hintTotalText = Ui<Text>("HintTotalText", mRun);
		mPlayer.hintStorePanel = Page("HintStorePanel", mCanvas);
		mPlayer.hintCoinBar = Ui<Image>("HintCoinBar", mPlayer.hintStorePanel);
		mPlayer.hintVideoBar = Ui<Image>("HintVideoBar", mPlayer.hintStorePanel);
		mPlayer.hintStoreBar = Ui<Image>("HintStoreBar", mPlayer.hintStorePanel);
		// Built with Node rather than Ui, and left active. Show finds its child "Image" by name to
		// read the hint sprite.
		mPlayer.hintBtn = Node("HintButton", mRun, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
		Ui<Image>("Image", mPlayer.hintBtn.gameObject);
		mPlayer.bgPanel0 = Ui<Image>("Background0", mCanvas).gameObject;
		mPlayer.bgPanel1 = Ui<Image>("Background1", mCanvas).gameObject;
		mPlayer.helpFinger = Ui<Image>("HelpFinger", mHelp);
		mPlayer.helpText = Ui<Text>("HelpText", mHelp);
		mPlayer.helpText.text = "Hold to grow the bridge, let go to drop it";

		GameObject mNet = Node("P2PNet", null);
		// Both scripts share one object. LuckyP2PNet.GameServerStart asks PlayerP2PNet.instance
		// for the port it binds.
		PlayerP2PNet mP2P2 = Script<PlayerP2PNet>(mNet);
		LuckyP2PNet mLucky = Script<LuckyP2PNet>(mNet);
		// GameServerStart contacts the server only when splitting this on ':' gives exactly two
		// parts.
		mLucky.gameMatchServerAddress = matchServer;
		// With 2 players the 1v1 flag is on and GameFindPublicMatch sends "M2". With 3 the flag is
		// off and it sends "M3" from gameMatchPlayerTotal.
		mLucky.use1v1Mode = matchPlayers == 2;
		mLucky.gameMatchPlayerTotal = matchPlayers;
		mP2P2.gameStartLoading = Page("Loading", mP2P, true);
		mP2P2.game2PButton = Page("Game2PButton", mP2P, true);
		mP2P2.publicGamePanel = Page("PublicGamePanel", mP2P, true);
		mP2P2.privateGamePanel = Page("PrivateGamePanel", mP2P, true);
		mP2P2.gamePlayerScoreText = Ui<Text>("PlayerScoreText", mP2P2.publicGamePanel);
		mP2P2.gameOverText = Ui<Text>("GameOverText", mP2P);
		mP2P2.privateGameWinnerText = Ui<Text>("WinnerText", mP2P2.privateGamePanel);
		mP2P2.privateGameInfoText = Ui<Text>("InfoText", mP2P2.privateGamePanel);
		mP2P2.privateGameCreateRoomIDText = Ui<Text>("CreateRoomIDText", mP2P2.privateGamePanel);
		mP2P2.privateGameCreateRoomPlayerText = Ui<Text>("CreateRoomPlayerText", mP2P2.privateGamePanel);
		mP2P2.privateGameJoinRoomIDText = Ui<Text>("JoinRoomIDText", mP2P2.privateGamePanel);
		mP2P2.privateGameRoomPlayersTotalText = Ui<Text>("RoomPlayersTotalText", mP2P2.privateGamePanel);
		GameObject mSettings = Page("SettingsPanel", mCanvas, true);
		// These names are the keys of fields, so "type privateGameRoomId 42" fills the id that
		// PrivateGameJoinRoom sends as "J42".
		mP2P2.privateGameRoomId = Ui<InputField>("privateGameRoomId", mSettings);
		mP2P2.privateGameUserName = Ui<InputField>("privateGameUserName", mSettings);
		mP2P2.p2pPortInput = Ui<InputField>("p2pPortInput", mSettings);

		// The paged boards, over one page prefab with a "Loading" child.
		GameObject mPagePrefab = Node("BoardPage", mPrefabs, typeof(RectTransform));
		Node("Loading", mPagePrefab, typeof(RectTransform));
		GameObject mBoards = Page("Boards", mCanvas, true);
		LuckyPanelMaker mBoardY = Script<LuckyPanelMaker>(Page("BoardY", mBoards, true));
		mBoardY.mainPanel = mBoardY.gameObject;
		mBoardY.scrollPanel = Page("ScrollY", mBoardY.gameObject, true);
		mBoardY.scrollBgPanel = Page("ScrollBgY", mBoardY.gameObject, true);
		mBoardY.dddMask = Ui<Image>("MaskY", mBoardY.gameObject).gameObject;
		LuckyPanelMakerX mBoardX = Script<LuckyPanelMakerX>(Page("BoardX", mBoards, true));
		mBoardX.mainPanel = mBoardX.gameObject;
		mBoardX.scrollPanel = Page("ScrollX", mBoardX.gameObject, true);
		// Chained assignments give both boards the same values: one page prefab, 20 items, start
		// ids 1, a 0.5 s load time and updates on.
		mBoardY.areaPanelPrefab = mBoardX.areaPanelPrefab = mPagePrefab;
		mBoardY.itemTotal = mBoardX.itemTotal = 20;
		mBoardY.panelBtnStartId = mBoardX.panelBtnStartId = 1;
		mBoardY.itemNowId = mBoardX.itemNowId = 1;
		mBoardY.panelLoadingTime = mBoardX.panelLoadingTime = 0.5f;
		mBoardY.updateStatus = mBoardX.updateStatus = true;
		// Board Y reports only drawn pages; board X also reports where a scroll stops, as page of
		// pages.
		mBoardY.DrawPanelsOneAt = (page, panels) => output.WriteLine("board Y: page " + page + " drawn");
		mBoardX.DrawPanelsOneAt = (page, panels) => output.WriteLine("board X: page " + page + " drawn");
		mBoardX.MoveEndCallBack = (page, pages) => output.WriteLine("board X: stopped at page " + page + " of " + pages);
	}
}
