/*
 * Runs a one-button bridge game: platforms are laid out from seeded hashes, a block grows while
 * the mouse is held, tips over on release, and the character walks either onto the next platform
 * or off the block's tip. GameStart resets the shared state, creates area 0, the character and the
 * first map, and sets the level target and how many continues can be earned. Update then drives a
 * state machine on stickStatus (0 idle, 1 growing, 2 falling, 3 walking to a platform, 4 walking
 * off, -4 fallen, -1 busy). Platform data is built on demand into gameDrawMapInfoList and indexed
 * by gameDrawMapId. Score changes come back through ScoreManager.ScoreUpdated into
 * GameScoreUpdated, and GameOver records level progress, offers a continue, and hands control to
 * MainController.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Only one instance is kept: Awake destroys any later copy, and the static instance field is how
/// other classes reach it.
/// </summary>
public class PlayerController : MonoBehaviour
{
	/// <summary>
	/// 0 is a local game; any value above 0 sends scores and game-over to PlayerP2PNet and accepts
	/// input only while PlayerP2PNet.gameStatus is 1.
	/// </summary>
	public int gameMode = 0;
	/// <summary>
	/// Index of the platform the character is heading for; each bridge built in area 0 increments
	/// it, so gameDrawMapId - 1 is the platform it stands on.
	/// </summary>
	int gameDrawMapId = 0;

	public Text scoreTxt;
	public Text levelTxt;

	public GameObject[] gameStartTrees;
	public GameObject[] levelTreesPrefab;
	/// <summary>
	/// Cube mesh built in Start with z running from 0 to 1, so the pivot sits on one end face and
	/// scaling z lengthens the block from its base.
	/// </summary>
	Mesh blockMesh;

	public GameObject stickPrefab;
	public GameObject planetPrefab;
	public GameObject groundBlockPrefab;
	public GameObject groundBlockPrefab2;
	public GameObject blockPrefab2;
	public GameObject stonePrefab;
	public GameObject blockPrefab;
	public GameObject planetParent;
	public Camera gameCameraMain;
	public ParticleSystem stoneEffectPrefab;

	public RuntimeAnimatorController[] stickActions;

	/// <summary>
	/// Platform width that GameDrawMapInfo uses when a level target is set; GameStart sets it to
	/// 1.5 - level * 0.0125.
	/// </summary>
	float groundBlockScale = 1.0f;
	/// <summary>
	/// Divisor turning a platform width into the ground prefab's z scale, e.g. width 0.75 gives
	/// scale 0.5.
	/// </summary>
	float groundBlockSize = 1.5f;

	/// <summary>
	/// Frame time gathered while the block grows; one tap sound plays per 0.1 s.
	/// </summary>
	float stickTapSoundTimer = 0.1f;
	/// <summary>
	/// Seconds left in the current walk, first set to distance / 10, so the character moves 10
	/// units per second.
	/// </summary>
	float stickWalkTimer = 0;
	Vector3 stickWalkTarget;
	Vector3 stickWalkFrom;

	public int stickStatus = -1;

	public Vector3 stickZeroPos = new Vector3(0, 0, 0.5f);
	public GameObject stickObject;
	public List<GameAreaInfo> gameDrawAreaList = new List<GameAreaInfo>();

	public List<GameMapInfo> gameDrawMapInfoList = new List<GameMapInfo>();

	/// <summary>
	/// 0 means endless play with no target; otherwise the score that ends the level as a success.
	/// </summary>
	public static int levelTarget = 0;
	public static int level = 0;
	public static int levelMax = 0;
	public static int world = 0;
	public static int levelMaxPlayTimes = 0;
	public ParticleSystem gameOverEffectPrefab;

	/// <summary>
	/// Prefix hashed with a platform count to get that platform's length and angle, so one seed
	/// always gives one layout.
	/// </summary>
	public string levelSeeds = string.Empty;

	/// <summary>
	/// Set to 1 when the level target is reached; GameStart resets it to 0.
	/// </summary>
	public int gameOverType = 0;

	public Text hintTotalText;
	public static int hintPrice = 10;
	public GameObject hintStorePanel;
	public Image hintCoinBar;
	public Image hintVideoBar;
	public Image hintStoreBar;

	public Button hintBtn;
	Vector2 hintBtnStartPos;

	public static int hintIsUsed = 0;

	public GameObject bgPanel0;
	public GameObject bgPanel1;
	public GameObject groundParent;
	float bgColorTime = 0;

	bool helpIsShowing = false;
	int helpStep = 0;
	float helpStepOneMover = 0;
	public Image helpFinger;
	public Text helpText;
	GameObject helpStepMark;

	string gameSaveDataPath;

	/// <summary>
	/// Starts below -1 so the first GameStart always picks a character, even in multiplayer.
	/// </summary>
	int stickLastId = -2;
	int stickId = 0;
	public int stickNowId = 0;
	/// <summary>
	/// Split of the unlocked string, which is stored with a comma at each end; the default ",0,"
	/// splits into three entries, the outer two empty.
	/// </summary>
	string[] stickIdArray;
	int[] stickRandomArray;
	string stickUnlocked = string.Empty;
	/// <summary>
	/// -1 forces GameGetStickId to build a new random order on its first random pick.
	/// </summary>
	int stickRandomId = -1;

	public static PlayerController instance;

	/// <summary>
	/// Continues earned in this game: 1 once the score reaches 5, plus one per
	/// gameContinueTotalRate points above 5, capped at gameContinueTotalMax.
	/// </summary>
	public float gameContinueTotal { get; private set; }
	int gameContinueTotalMax = 1;
	float gameContinueTotalRate = 10000;
	/// <summary>
	/// Continues already spent; GameRestart adds one, and GameOver offers a continue only while
	/// gameContinueTotal is greater.
	/// </summary>
	public float gameContinueTotalNow { get; private set; }

	/// <summary>
	/// Static, so they survive from one GameStart to the next and count back-to-back plays of the
	/// same level.
	/// </summary>
	private static int gameContinueLastLevel = -1;
	private static int gameContinueLastLevelPlayTimes = 0;

	/// <summary>
	/// Length of a power-up in seconds, both for the shield fade and for the hint button's fill
	/// drain.
	/// </summary>
	float gamePowerUpMaxTime = 10;

	void Awake()
	{
		// A second controller removes itself at once, leaving the first one as instance.
		if (instance)
		{
			DestroyImmediate(this.gameObject);
		}
		else
		{
			instance = this;
		}
	}

	// Use this for initialization
	void Start()
	{
		// Sets the background colour, hides the hint store, loads level data and the unlocked
		// characters, then hooks the score callback before building blockMesh.
		bgPanel0.GetComponent<Image>().color = GlobalGameHelper.instance.colors[GlobalGameHelper.colorId];
		hintStorePanel.transform.localScale = new Vector3(1, 1, 1);
		hintStorePanel.gameObject.SetActive(false);
		hintBtnStartPos = hintBtn.transform.localPosition;

		GameGetLevelData();

		// One save file per world under the platform's persistent data folder.
		gameSaveDataPath = Application.persistentDataPath + "/LevelWorld_" + world.ToString() + ".txt";

		stickUnlocked = PlayerPrefs.GetString("StickUnlocked", ",0,");
		stickIdArray = stickUnlocked.Split(',');

		// Plain assignment, so it replaces any handler set before rather than adding to it.
		ScoreManager.ScoreUpdated = this.GameScoreUpdated;

		// A temporary primitive cube lends its triangles and UVs; they index vertices by position,
		// so the 24 new vertices, spanning z 0 to 1 instead of -0.5 to 0.5, reuse them directly.
		GameObject holder = GameObject.CreatePrimitive(PrimitiveType.Cube);
		Mesh mesh = holder.GetComponent<MeshFilter>().sharedMesh;
		this.blockMesh = new Mesh();
		this.blockMesh.name = "_BlockMesh";
		this.blockMesh.vertices = new Vector3[]{new Vector3(0.5f, -0.5f, 1.0f),
			new Vector3(-0.5f, -0.5f, 1.0f),
			new Vector3(0.5f, 0.5f, 1.0f),
			new Vector3(-0.5f, 0.5f, 1.0f),
			new Vector3(0.5f, 0.5f, 0.0f),
			new Vector3(-0.5f, 0.5f, 0.0f),
			new Vector3(0.5f, -0.5f, 0.0f),
			new Vector3(-0.5f, -0.5f, 0.0f),
			new Vector3(0.5f, 0.5f, 1.0f),
			new Vector3(-0.5f, 0.5f, 1.0f),
			new Vector3(0.5f, 0.5f, 0.0f),
			new Vector3(-0.5f, 0.5f, 0.0f),
			new Vector3(0.5f, -0.5f, 0.0f),
			new Vector3(0.5f, -0.5f, 1.0f),
			new Vector3(-0.5f, -0.5f, 1.0f),
			new Vector3(-0.5f, -0.5f, 0.0f),
			new Vector3(-0.5f, -0.5f, 1.0f),
			new Vector3(-0.5f, 0.5f, 1.0f),
			new Vector3(-0.5f, 0.5f, 0.0f),
			new Vector3(-0.5f, -0.5f, 0.0f),
			new Vector3(0.5f, -0.5f, 0.0f),
			new Vector3(0.5f, 0.5f, 0.0f),
			new Vector3(0.5f, 0.5f, 1.0f),
			new Vector3(0.5f, -0.5f, 1.0f)};
		this.blockMesh.triangles = mesh.triangles;
		this.blockMesh.uv = mesh.uv;
		// Bounds and normals must be rebuilt because the vertices changed after the copy.
		this.blockMesh.RecalculateBounds();
		this.blockMesh.RecalculateNormals();

		// The helper cube is destroyed only after its triangle and UV arrays were copied into
		// blockMesh.
		Destroy(holder);
	}

	void GameScoreUpdated (int mScore)
	{
		// Each call with a score of 5 or more resets the count to 1 and recomputes the bonus, so
		// it never keeps adding up across calls.
		if (mScore >= 5)
		{
			this.gameContinueTotal = 1;
		}
		if (this.scoreTxt)
		{
			if (levelTarget > 0)
			{
				// In a level the label counts down the points still needed rather than showing the
				// score.
				this.scoreTxt.text = (levelTarget - ScoreManager.instance.Score).ToString();
				if (this.gameContinueTotal >= 1)
				{
					// Example with rate 3.8 and max 3: score 9 gives floor(4 / 3.8) = 1, so 2
					// continues; score 13 gives floor(8 / 3.8) = 2, so 3. With the default rate of
					// 10000 it stays at 1.
					int mNext = Mathf.FloorToInt((mScore - 5) / gameContinueTotalRate);
					if (mNext > 0)
					{
						this.gameContinueTotal += mNext;
					}
					if (this.gameContinueTotal > gameContinueTotalMax)
					{
						this.gameContinueTotal = gameContinueTotalMax;
					}
				}
			}
			else
			{
				this.scoreTxt.text = mScore.ToString();
			}

			if (gameMode > 0)
			{
				PlayerP2PNet.instance.GameP2PScoreUpdated(mScore);
			}

			// Reaching the target ends the game as a success; GameOver does nothing once
			// gameIsRunning has dropped below 1, so a repeat call has no effect.
			if (levelTarget > 0 && mScore >= levelTarget)
			{
				this.gameOverType = 1;
				StartCoroutine (GameOver());
			}
		}
	}

	/// <summary>
	/// Reads the world from PlayerPrefs and the level, highest level and play count from
	/// GlobalHelper.LevelDataRead, raises level to at least 1, and builds the seed from world,
	/// level and luckyHash.
	/// </summary>
	public void GameGetLevelData()
	{
		world = PlayerPrefs.GetInt("World");
		int[] mData = GlobalHelper.LevelDataRead(world);
		level = mData[0];
		levelMax = mData[1];
		levelMaxPlayTimes = mData[2];
		if (level < 1)
		{
			level = 1;
		}
		levelSeeds = string.Format ("world: {0}, level {1}, packId {2} ", world, level, GlobalGameHelper.luckyHash);
	}

	/// <summary>
	/// Because of the empty outer entries, more than 3 entries means at least two characters are
	/// unlocked; the player must also hold at least one coin unit.
	/// </summary>
	public bool GameContinueCanUseCoin()
	{
		if (stickIdArray.Length > 3 && GlobalHelper.GetCoins() >= GlobalGameHelper.coinUnit ())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A stored StickId of -1 means a random character each game; any other value is used as is.
	/// </summary>
	public int GameGetStickId()
	{
		stickId = PlayerPrefs.GetInt("StickId", 0);
		if (stickId == -1)
		{
			if (stickUnlocked != string.Empty)
			{
				// Fewer than three entries means no id sits between the commas, so the choice
				// falls back to character 0 and saves it.
				if (stickIdArray.Length < 3)
				{
					this.stickNowId = stickId = 0;
					PlayerPrefs.SetInt("StickId", 0);
					PlayerPrefs.Save();
				}
				else
				{
					// Walks the random array one slot per call; when the last slot has been used,
					// a new array is drawn from GlobalHelper.RandomGetArray with bounds 1 and
					// Length - 2, which keeps clear of the empty first and last entries.
					if (this.stickRandomId < 0 || this.stickRandomId >= stickRandomArray.Length -1)
					{
						this.stickRandomArray = GlobalHelper.RandomGetArray(1, this.stickIdArray.Length - 2, stickIdArray.Length - 2);
						this.stickRandomId = 0;
					}
					else
					{
						this.stickRandomId += 1;
					}
					stickNowId = Int32.Parse(this.stickIdArray[this.stickRandomArray[this.stickRandomId]]);
				}
			}
		}
		else
		{
			stickNowId = stickId;
		}

		return this.stickNowId;
	}

	#region DrawGameMap
	/// <summary>
	/// Wraps a model loaded from Resources, chosen by stickNowId written with two digits (id 7
	/// gives "07"), in the stick prefab under area 0. Area 0 must already exist, and its
	/// stickObject is set before GameDrawStickAction, which reads it.
	/// </summary>
	GameObject GameDrawOneStick()
	{
		GameObject mStickObject = GameObject.Instantiate(this.stickPrefab);
		GameObject mStickObject2 = GameObject.Instantiate(Resources.Load<GameObject>("3rd/Stick/Hamsto" + string.Format("{0:D2}", this.stickNowId)));
		mStickObject2.transform.SetParent(mStickObject.transform.GetChild(0), false);
		// Root motion is off so animations never move the transform; Update alone positions the
		// character.
		mStickObject2.GetComponent<Animator>().applyRootMotion = false;
		mStickObject.transform.SetParent(this.gameDrawAreaList[0].selfObject.transform, false);
		this.gameDrawAreaList[0].stickObject = mStickObject;

		GameDrawStickAction(3, 0);

		stickObject = mStickObject;
		stickObject.transform.localPosition = this.stickZeroPos;

		return mStickObject;
	}

	void GameDrawCameraPos(bool mIsUpdated = false)
	{
		// With the flag it follows the character's local x and z (z less 0.5) at height 6; without
		// it, it goes to the origin. With the flag but no character the camera stays put.
		Vector3 mPos = this.gameCameraMain.transform.position;
		if (mIsUpdated)
		{
			if (stickObject)
			{
				mPos.x = stickObject.transform.localPosition.x;
				mPos.y = 6;
				mPos.z = stickObject.transform.localPosition.z - 0.5f;
			}
		}
		else
		{
			mPos.x = 0;
			mPos.y = 6;
			mPos.z = 0;
		}

		this.gameCameraMain.transform.position = mPos;
	}

	public void GameDrawStickAction(int mId = 1, int mAreaId = 0)
	{
		// Ids 0 to 2 pick a fixed controller; anything above 2 becomes a random pick from index 3
		// to the last, since the integer Random.Range excludes its upper bound.
		if (mId > 2)
		{
			mId = UnityEngine.Random.Range (3, this.stickActions.Length);
		}
		this.gameDrawAreaList [mAreaId].stickObject.transform.GetChild (0).GetChild (0).GetComponent<Animator> ().runtimeAnimatorController = this.stickActions [mId];
	}

	public GameAreaInfo GameDrawArea(int mPosId = 0)
	{
		// Each area is a planet instance under groundParent, shifted 2 units in x per position id;
		// areaId equals its index in gameDrawAreaList.
		GameAreaInfo mInfo = new GameAreaInfo();
		GameObject mObject = GameObject.Instantiate(planetPrefab);
		mObject.transform.SetParent(this.groundParent.transform, false);
		Vector3 mPos = mObject.transform.localPosition;
		mPos.x += mPosId * 2;
		mObject.transform.localPosition = mPos;

		mInfo.selfObject = mObject;
		mInfo.areaId = this.gameDrawAreaList.Count;
		this.gameDrawAreaList.Add(mInfo);

		return mInfo;
	}

	/// <summary>
	/// Builds bridge block mBridgeId in an area one frame later, drawing platforms first. A drawing
	/// flag of 1 makes it skip; -1 is turned into 1, and the flag is 0 again at the end.
	/// </summary>
	public  IEnumerator GameDrawMap(Vector3 mBridgePos, int mBridgeId = 0, int mAreaId = 0)
	{
		yield return null;
		if (this.gameDrawAreaList[mAreaId].drawing == 1)
			yield break;

		if (this.gameDrawAreaList[mAreaId].drawing == -1)
		{
			this.gameDrawAreaList[mAreaId].drawing = 1;
		}
		// A bridge id already in the list has been built, so nothing is drawn twice.
		if (mBridgeId < this.gameDrawAreaList[mAreaId].birdgeList.Count)
		{
			yield break;
		}

		// Bridge n needs platforms n and n + 1; bridge 0 needs infos 0 and 1.
		while (this.gameDrawMapInfoList.Count < mBridgeId + 2)
		{
			this.GameDrawMapInfo();
		}

		// Bridge 0 starts a fresh map, so old bridges and ground are destroyed before platform 0
		// is drawn.
		if (mBridgeId == 0)
		{
			for (int i = 0; i < this.gameDrawAreaList[mAreaId].birdgeList.Count; i++)
			{
				if (this.gameDrawAreaList[mAreaId].birdgeList[i])
				{
					Destroy(this.gameDrawAreaList[mAreaId].birdgeList[i]);
				}	
			}
			this.gameDrawAreaList[mAreaId].birdgeList.Clear();
			for (int i = 0; i < this.gameDrawAreaList[mAreaId].groudList.Count; i++)
			{
				if (this.gameDrawAreaList[mAreaId].groudList[i])
				{
					Destroy(this.gameDrawAreaList[mAreaId].groudList[i]);
				}	
			}
			this.gameDrawAreaList[mAreaId].groudList.Clear();

			StartCoroutine (GameDrawMapGround(0, mAreaId));
		}

		// For multiplayer, the first platform ahead is not drawn unless PlayerP2PNet.gameStatus is
		// between 1 and 5.
		if (mBridgeId == 0 && this.gameMode > 0 && !(PlayerP2PNet.gameStatus >= 1 && PlayerP2PNet.gameStatus <= 5))
		{
			//Simple map for p2
		}
		else
		{
			//Full map for local game
			StartCoroutine (GameDrawMapGround(mBridgeId + 1, mAreaId));
		}

		// Vector3.zero stands for "use the platform's own position".
		if (mBridgePos == Vector3.zero)
		{
			mBridgePos = this.gameDrawMapInfoList[mBridgeId].pos;
		}

		mBridgePos.y = -0.5f;

		// Every block gets blockMesh, so its z scale stretches from the base; 0.5 is the starting
		// length that Update grows.
		GameObject mBlock = GameObject.Instantiate(mAreaId == 0 ? blockPrefab : blockPrefab2);
		mBlock.GetComponent<MeshFilter>().mesh = this.blockMesh;
		mBlock.transform.SetParent(this.gameDrawAreaList[mAreaId].selfObject.transform, false);
		mBlock.transform.localScale = new Vector3(1, 1, 0.5f);
		mBlock.transform.localPosition = mBridgePos;

		// The y angle of the next platform aims the block so it falls towards that platform.
		Vector3 mBlockAngle = this.gameDrawMapInfoList[mBridgeId + 1].angle;
		// Stood up at -90, which reads back as 270; the fall code turns it on toward 360.
		mBlockAngle.x = -90;
		mBlock.transform.localEulerAngles = mBlockAngle;

		this.gameDrawAreaList[mAreaId].birdgeList.Add(mBlock);

		// Only area 0 advances gameDrawMapId and returns the character to idle, which lets the
		// next press start growing.
		if (mAreaId == 0)
		{
			this.gameDrawMapId++;
			this.stickStatus = 0;
			this.GameDrawStickAction(3, 0);
		}

		// Children more than 40 units behind in local z are removed. Headings stay within 30
		// degrees of +z, so z always grows along the path; Destroy takes effect at frame end, so
		// indexing during the loop stays valid.
		for (int i = 0; i < this.gameDrawAreaList[mAreaId].selfObject.transform.childCount; i++)
		{
			Transform mNode = this.gameDrawAreaList[mAreaId].selfObject.transform.GetChild(i);
			if (mNode.localPosition.z < mBridgePos.z - 40)
			{
				GameObject.Destroy(mNode.gameObject);
			}
		}
		this.gameDrawAreaList[mAreaId].drawing = 0;
		yield return null;
	}

	/// <summary>
	/// Places platform mBridgeId a frame later at its map position, as a ground prefab whose z
	/// scale is width / groundBlockSize.
	/// </summary>
	IEnumerator GameDrawMapGround(int mBridgeId = 0, int mAreaId = 0)
	{
		yield return null;
		Vector3 mPos = this.gameDrawMapInfoList[mBridgeId].pos;
		{
			GameObject mBlock;
			if (mAreaId > -1)
			{
				mBlock = GameObject.Instantiate(mAreaId == 0? this.groundBlockPrefab : this.groundBlockPrefab2);
				mBlock.transform.localScale = new Vector3(1, 1, this.gameDrawMapInfoList[mBridgeId].width / this.groundBlockSize);
			}
			else
			{
				mBlock = GameObject.Instantiate(this.blockPrefab);
				mBlock.transform.localScale = new Vector3(this.groundBlockSize, this.groundBlockSize, this.gameDrawMapInfoList[mBridgeId].width);

				mPos.y = -0.75f;
			}
			
			mBlock.transform.SetParent(this.gameDrawAreaList[mAreaId].selfObject.transform, false);
			mBlock.transform.localPosition = mPos;
			this.gameDrawAreaList[mAreaId].groudList.Add(mBlock);
			// Every platform except the first starts at 10% size and bounces to full size over
			// 0.35 s with DOTween; in area 0 it also gets a stone.
			if (mBridgeId != 0)
			{
				Vector3 mEffectScale = mBlock.transform.localScale;
				mBlock.transform.localScale = mEffectScale * 0.1f;
				mBlock.transform.DOScale(mEffectScale, 0.35f).SetEase(Ease.OutBounce);
				if (mAreaId == 0)
				{
					StartCoroutine (GameDrawOneStone(mPos, 0));
				}
			}

			yield return null;
		}
	}

	/// <summary>
	/// Appends the next platform's data, taken from seeded hashes so it depends only on levelSeeds
	/// and the list count.
	/// </summary>
	void GameDrawMapInfo()
	{
		GameMapInfo mMapInfo = new GameMapInfo();
		int mGameDrawMapInfoCount = this.gameDrawMapInfoList.Count;
		float mGroundBlockSize = this.groundBlockScale;
		if (levelTarget == 0)
		{
			// Endless width shrinks by 0.025 per platform: count 10 gives 1.25, and from count 50
			// it stays at 0.25.
			mGroundBlockSize = 1.5f - mGameDrawMapInfoCount * 0.0125f * 2;
			if (mGroundBlockSize < 0.25f)
			{
				mGroundBlockSize = 0.25f;
			}
		}
		mMapInfo.width = mGroundBlockSize;

		// The first platform sits at the origin, at y 0.1 and the character's start z.
		if (mGameDrawMapInfoCount == 0)
		{
			Vector3 mPos = Vector3.zero;
			mPos.y = 0.1f;
			mPos.z = this.stickZeroPos.z;
			mMapInfo.pos = mPos;
		}
		else
		{
			float mSeedCode = 100000;
			float mBridgeMinL = (2.25f + mGroundBlockSize);
			float mBridgeMaxL = 9.0f;
			float mBridgeIncreaseL = mBridgeMaxL - mBridgeMinL;
			// The hash modulo (int)(100000 * range), divided by 100000, gives a length with five
			// decimals. With width 1.5: minimum 3.75, range 5.25, so lengths fall in [3.75, 9.0).
			float mBridgeLength = (long)GlobalHelper.RandomXXHashGetCode (this.levelSeeds + " MapInfo Length " + mGameDrawMapInfoCount.ToString ()) % (int)(mSeedCode * mBridgeIncreaseL) / mSeedCode + mBridgeMinL;

			// Gives an angle in [0, 60); below 30 it is negated, otherwise 30 is taken off, so the
			// heading lies within 30 degrees either side of straight ahead.
			float mBridgeAngle = (long)GlobalHelper.RandomXXHashGetCode (this.levelSeeds + " GameDrawArea Angle " + mGameDrawMapInfoCount.ToString ()) % (int)(mSeedCode * 60.0f) / mSeedCode;
			if (mBridgeAngle < 30)
			{
				mBridgeAngle *= -1;
			}
			else
			{
				mBridgeAngle -= 30;
			}


			Vector3 mAngle = Vector3.zero;
			mAngle.y = mBridgeAngle;

			Vector3 mBridgePos = this.gameDrawMapInfoList[mGameDrawMapInfoCount -1].pos;

			// Sine and cosine are stored because Update reuses them to place the character at the
			// block tip after a miss.
			mBridgeAngle = mBridgeAngle * Mathf.Deg2Rad;
			mMapInfo.sinf = Mathf.Sin(mBridgeAngle);
			mMapInfo.cosf = Mathf.Cos(mBridgeAngle);
			// Each platform is the previous one moved by the length along the heading; y is
			// copied, so every platform sits at 0.1.
			mBridgePos.x += mBridgeLength * mMapInfo.sinf;
			mBridgePos.z += mBridgeLength * mMapInfo.cosf;
			mMapInfo.pos = mBridgePos;
			mMapInfo.angle = mAngle;
			mMapInfo.length = mBridgeLength;
		}

		this.gameDrawMapInfoList.Add(mMapInfo);
	}

	/// <summary>
	/// One frame later, puts a stone prefab on the platform at height 0.5 in the given area.
	/// </summary>
	IEnumerator GameDrawOneStone(Vector3 mPos, int mAreaId = 0)
	{
		yield return null;
		mPos.y = 0.5f;
		GameObject mBlock = GameObject.Instantiate(this.stonePrefab);
		mBlock.transform.SetParent(this.gameDrawAreaList[mAreaId].selfObject.transform, false);
		mBlock.transform.localPosition = mPos;
		yield return null;
	}

	/// <summary>
	/// Plays the stone effect in the same parent at the same local position, removes the effect
	/// after 5 s and the stone at once.
	/// </summary>
	public void GameDrawDestoryStoneObject(BlockManager mManager)
	{
		if (mManager.gameObject)
		{
			ParticleSystem mEffect = GameObject.Instantiate(this.stoneEffectPrefab);
			mEffect.transform.SetParent(mManager.gameObject.transform.parent, false);
			mEffect.transform.localPosition = mManager.transform.localPosition;
			GameObject.Destroy(mEffect.gameObject, 5);
			GameObject.Destroy(mManager.gameObject);
		}
	}

	IEnumerator GameDrawMapLevel()
	{
		yield return null;
	}

	#endregion

	#region GameCoreFunction

	/// <summary>
	/// Runs only while no game is active. Order matters: the area exists before the character is
	/// parented to it, and the character before GameDrawMap sets its animation.
	/// </summary>
	public void GameStart()
	{
		if (MainController.instance.gameIsRunning < 1)
		{
			if (this.gameMode == 0)
			{
				GameGetLevelData();
			}

			MainController.instance.GamePrepareHide();
			MainController.instance.GamePrepareHide(0);
			MainController.instance.GamePrepareShow(2);

			MainController.instance.gameIsPrepared = 0;
			MainController.instance.gamePageId = -1;
			this.gameOverType = 0;

			// Local games pick a character each start; multiplayer keeps the previous one unless
			// the net status is 0 or this is the first start.
			if (this.gameMode == 0 || PlayerP2PNet.gameStatus == 0 || this.stickLastId < -1)
			{
				this.stickNowId = this.GameGetStickId();
			}
			this.stickLastId = this.stickNowId;

			ScoreManager.instance.Reset();

			bool mIsContinue = true;
			// Destroy waits until frame end, so the loop reaches every old child and the new area
			// made below is untouched.
			for (int i = 0; i < this.groundParent.transform.childCount; i++)
			{
				Destroy(this.groundParent.transform.GetChild(i).gameObject);
			}

			// World 0 and multiplayer are endless; only a local endless game gets a random
			// ten-decimal seed, so its layout changes each start.
			if (world == 0 || this.gameMode > 0)
			{
				this.levelTxt.text =" ";
				this.scoreTxt.text = "0";
				if (this.gameMode == 0)
				{
					this.levelSeeds = string.Format ("{0:F10}", UnityEngine.Random.Range (0, 9.0f));
				}

				levelTarget = 0;

				this.groundBlockScale = 1.0f;
			}
			else
			{
				this.levelTxt.text = string.Format("{0:D2}-{1:D2}", world, level);
				// The integer product is divided as a float: level 1 gives 5.5, floored to 5;
				// level 20 gives 5 + 3620 / 400 = 14.05, so 14; level 40 gives 21.
				levelTarget = Mathf.FloorToInt(5 + ((level) * (201 - level)) / 400.0f);
				this.scoreTxt.text = (levelTarget - ScoreManager.instance.Score).ToString();

				this.groundBlockScale = 1.5f - (level) * 0.0125f;
			}

			this.stickStatus = -1;
			this.gameDrawMapId = 0;

			this.gameDrawMapInfoList.Clear();

			for (int i = 0; i < this.gameDrawAreaList.Count; i++)
			{
				this.gameDrawAreaList[i] = null;
			}
			this.gameDrawAreaList.Clear();

			this.GameDrawArea(0);

			this.GameDrawOneStick();
			// The map coroutine waits a frame, so the camera call below sees the character at
			// stickZeroPos.
			StartCoroutine(this.GameDrawMap(Vector3.zero, 0, 0));
			this.GameDrawCameraPos(true);

			GlobalGameHelper.btnClicked = 5;
			this.hintBtn.gameObject.SetActive(true);
			this.AddHint(0);

			MainController.instance.gameIsRunning = 1;

			gameContinueTotal = 0;
			gameContinueTotalNow = 0;
			gameContinueTotalMax = 1;
			gameContinueTotalRate = 10000;
			if (levelTarget > 0)
			{
				// Example: level 40 (target 21) that is the highest level with 23 saved plays
				// gives max 1 + 0 + 2 = 3, and rate (21 * 0.6 - 5) / 2 = 3.8.
				gameContinueTotalMax = 1 + Mathf.FloorToInt(level / 100.0f);
				int mLastLevelPlayTimes = 0;
				// Plays count from the saved figure on the highest level, from this session's
				// back-to-back count on a replayed level, and from 0 on any other level; the
				// session count rises after the check.
				if (level == levelMax)
				{
					mLastLevelPlayTimes = levelMaxPlayTimes;
				}
				else if (level == gameContinueLastLevel)
				{
					mLastLevelPlayTimes = gameContinueLastLevelPlayTimes;
				}
				else
				{
					gameContinueLastLevelPlayTimes = 0;
				}
				gameContinueLastLevel = level;
				gameContinueLastLevelPlayTimes++;

				if (levelTarget >= 10)
				{
					gameContinueTotalMax += Mathf.FloorToInt(mLastLevelPlayTimes / 10.0f);
					if (gameContinueTotalMax > 1)
					{
						float mHalfTarget = levelTarget * 0.6f - 5;
						if (mHalfTarget < 0)
						{
							gameContinueTotalRate = 1;
						}
						else
						{
							gameContinueTotalRate = mHalfTarget / (gameContinueTotalMax - 1);
							if (gameContinueTotalRate < 1)
							{
								gameContinueTotalRate = 1;
							}
						}
					}

				}
			}

			// Each level start increases the saved play count and writes it back at once.
			if (mIsContinue && levelTarget > 0)
			{
				levelMaxPlayTimes++;
				GlobalHelper.LevelDataSet(world, level, levelMax, levelMaxPlayTimes);
			}

			// When ads are enabled, the banner shows only after more than 50 plays and when
			// playTimesNow is not -1.
			if (GlobalHelper.AdIsDisable() == 0)
			{
				if (GlobalHelper.playTimes > 50 && GlobalHelper.playTimesNow != -1)
				{
					GlobalHelper.AdShowBanner();
				}
				else
				{
					GlobalHelper.AdHideBanner();
				}
			}

			if (this.gameMode > 0)
			{
				MainController.instance.gameIsRunning = 1;
				MainController.instance.GamePrepareShow(11);
			}
			else
			{
				// Local games wait in state 2 for a first tap; new players, playTimesNow of -1 or
				// an open help also get help page 7.
				if (GlobalHelper.GetPlayTimes() < 6 || GlobalHelper.playTimesNow == -1 || helpIsShowing)
				{
					this.ShowHelp(0);
					this.helpFinger.gameObject.SetActive(false);
					MainController.instance.GamePrepareShow(7);
				}
				MainController.instance.gameIsRunning = 2;
			}
		}
	}

	/// <summary>
	/// Resumes after a failure as a continue: one continue is spent, the last block goes back to
	/// length 0.5 and standing at -90, the fall tween on the character is killed, and the character
	/// returns to the platform it stood on.
	/// </summary>
	public void GameRestart()
	{
		if (MainController.instance.gameIsRunning < 1)
		{
			gameContinueTotalNow++;

			MainController.instance.GamePrepareHide();
			MainController.instance.GamePrepareShow(0);
			MainController.instance.GamePrepareShow(2);

			MainController.instance.gameIsPrepared = 0;
			MainController.instance.gameIsRunning = 1;
			MainController.instance.gamePageId = -1;
			GlobalGameHelper.btnClicked = 5;

			GameObject mObject = this.gameDrawAreaList[0].birdgeList[this.gameDrawAreaList[0].birdgeList.Count - 1];
			Vector3 mScale = mObject.transform.localScale;
			mScale.z = 0.5f;
			mObject.transform.localScale = mScale;
			mScale = mObject.transform.localEulerAngles;
			mScale.x = -90;
			mObject.transform.localEulerAngles = mScale;
			mScale = Vector3.zero;
			mScale.y = 180;
			this.stickObject.transform.DOKill();
			this.stickObject.transform.localEulerAngles = mScale;
			this.stickObject.transform.localPosition = this.gameDrawMapInfoList[this.gameDrawMapId - 1].pos;
			this.GameDrawStickAction(3, 0);
			this.stickStatus = 0;
			this.GameDrawCameraPos(true);
			this.hintBtn.gameObject.SetActive(true);
			this.AddHint(0);

			if (GlobalHelper.AdIsDisable() == 0)
			{
				GlobalHelper.AdHideBanner();
			}

			if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType > 0 && MainController.instance.gameIsRunning == 1)
			{
				SoundManager.instance.ResumeMusic();
			}
		}
	}

	void GameHintBtnCheckTotal()
	{
		Image mHintImage = this.hintBtn.transform.Find ("Image").GetComponent<Image> ();
		// The button shows as available in world 0 below level 5 or whenever hints are stored;
		// GameHintBtnClick compares the loaded sprite to tell the states apart.
		if ((PlayerController.world == 0 && PlayerController.level < 5) || PlayerPrefs.GetInt ("HintTotal") > 0)
		{
			mHintImage.sprite = Resources.Load<Sprite> ("Selrelia/Images/Btn/SpeedFast");
		}
		else
		{
			mHintImage.sprite = Resources.Load<Sprite> ("Selrelia/Images/Btn/SpeedNormal");
		}
		GameHintBtnReset();
	}

	void GameHintBtnReset()
	{
		// Stops any fill or colour tween first, so a running power-up drain cannot overwrite the
		// reset.
		this.hintBtn.image.DOKill();
		Color mColor = Color.white;
		mColor.a = 0.2f;
		this.hintBtn.image.color = mColor;
		this.hintBtn.image.fillAmount = 1;
		this.hintBtn.enabled = true;
	}

	/// <summary>
	/// Shows the shield, fades it from yellow to clear and drains the button over
	/// gamePowerUpMaxTime, with BlockManager.itemStatus 1 throughout; the disabled button blocks a
	/// second power-up meanwhile.
	/// </summary>
	public IEnumerator GamePowerUp()
	{
		GameHintBtnCheckTotal();
		this.hintBtn.enabled = false;
		Transform mShield = this.stickObject.transform.Find("Status").GetChild(0);
		mShield.gameObject.SetActive(true);
		Material mMaterial = mShield.GetComponent<MeshRenderer>().material;
		mMaterial.color = Color.yellow;
		Color mEndColor = Color.yellow;
		mEndColor.a = 0;
		mMaterial.DOColor (mEndColor, gamePowerUpMaxTime);
		this.hintBtn.image.DOFillAmount (0, gamePowerUpMaxTime);
		this.stickObject.GetComponent<BlockManager> ().itemStatus = 1;

		GameObject mStickObject = this.stickObject;
		yield return new WaitForSeconds(gamePowerUpMaxTime);

		GameHintBtnReset();
		// A GameStart in the meantime makes a new character, so the old coroutine only clears the
		// shield on the character it began with.
		if (mStickObject == this.stickObject && mStickObject != null)
		{
			mShield.gameObject.SetActive(false);
			mStickObject.GetComponent<BlockManager>().itemStatus = 0;
		}
		yield return null;
	}

	/// <summary>
	/// AddHint(0) only refreshes the label and button; other amounts are saved, e.g. 3 stored with
	/// -1 shows and saves 2.
	/// </summary>
	public void AddHint(int mAddTotal)
	{
		int mHintTotal = PlayerPrefs.GetInt("HintTotal");
		this.hintTotalText.text = (mHintTotal += mAddTotal).ToString();
		if (mAddTotal != 0)
		{
			PlayerPrefs.SetInt("HintTotal", mHintTotal);
			PlayerPrefs.Save();
		}

		GameHintBtnCheckTotal();
	}

	// The hint button: while it shows a hint as available, it spends one (when the player has any)
	// and starts the power-up.
	public void GameHintBtnClick()
	{
		Image mHintImage = this.hintBtn.transform.Find ("Image").GetComponent<Image> ();
		if (this.hintBtn.enabled && mHintImage.sprite == Resources.Load<Sprite> ("Selrelia/Images/Btn/SpeedFast"))
		{
			// In world 0 below level 5 the power-up starts even with no stored hints, and none is
			// spent.
			if (PlayerPrefs.GetInt("HintTotal") > 0)
			{
				AddHint(-1);
			}
			StartCoroutine(GamePowerUp());
		}
	}

	public void ShowHelp(int mStep = 1)
	{
		helpIsShowing = true;
		if (mStep == 0)
		{
			helpStep = 0;
		}
		ShowHelpStep(mStep);
	}

	void ShowHelpStep(int mStep)
	{
		// -1 moves to the next step; any other value jumps to that step.
		if (mStep == -1)
		{
			this.helpStep++;
			mStep = this.helpStep;
		}
		else
		{
			this.helpStep = mStep;
		}
	}
	#endregion

	#region SaveData

	void GameSaveData()
	{
		if (MainController.instance.gameIsRunning > 0)
		{
		}
	}

	void GameSaveDataClear()
	{
		// Empties the save file, creating it if missing; File.WriteAllText throws on I/O errors.
		System.IO.File.WriteAllText(gameSaveDataPath, string.Empty);
	}

	#endregion

	public void GameOneTap()
	{
	}

	/// <summary>
	/// Releasing ends growth: status 2 makes Update tip the block over.
	/// </summary>
	void GameOneTapDown()
	{
		SoundManager.instance.PlaySound(SoundManager.instance.breakAudio);
		this.stickStatus = 2;
	}

	void Update()
	{
		// Restores the static reference if it was cleared.
		if (!instance)
		{
			instance = this;
		}
		// Works only in MainScene and once MainController exists.
		if (!MainController.instance || SceneManager.GetActiveScene().name != "MainScene")
			return;

		if (MainController.instance.gameIsRunning > 0)
		{
			if (Input.GetMouseButtonDown(0))
			{
				// The first tap in state 2 starts music (music type 1 only if none is playing),
				// while later waiting states resume it; both hide page 7 and fall through so the
				// same tap also starts growing.
				if (MainController.instance.gameIsRunning > 1)
				{
					if (MainController.instance.gameIsRunning == 2)
					{
						if(SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType > 0)
						{
							if (SoundManager.instance.soundMusicType == 1)
							{
								if(!SoundManager.instance.IsMusicOn())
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
					else
					{
						if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType > 0)
						{
							SoundManager.instance.ResumeMusic();
						}
					}
					MainController.instance.GamePrepareHide(7);

					MainController.instance.gameIsRunning = 1;
				}

				if (MainController.instance.gameIsRunning == 1)
				{
					if (this.gameMode == 0 || PlayerP2PNet.gameStatus == 1)
					{
						// Presses count only from idle, so taps during a fall or walk are ignored.
						if (this.stickStatus == 0)
						{
							SoundManager.instance.PlaySound(SoundManager.instance.tapAudio);
							this.stickStatus = 1;
							this.GameDrawStickAction(0, 0);

							this.stickTapSoundTimer = 0.0f;
						}
					}
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				if (MainController.instance.gameIsRunning == 1)
				{
					if (this.gameMode == 0 || PlayerP2PNet.gameStatus == 1)
					{
						if (this.stickStatus == 1)
						{
							GameOneTapDown();
						}
					}
				}
			}


			if (MainController.instance.gameIsRunning == 1)
			{
				if (this.gameMode == 0 || PlayerP2PNet.gameStatus == 1)
				{
					if (this.stickStatus > 0)
					{
						// Data for the platform being aimed at.
						GameMapInfo mMapInfo = this.gameDrawMapInfoList[this.gameDrawMapId];
						if (this.stickStatus == 1)
						{
							if (Input.GetMouseButton(0))
							{
								// The block grows 16 units per second and carries the character on
								// top at y = length - 0.5; at length 11 release is forced.
								GameObject mObject = this.gameDrawAreaList[0].birdgeList[this.gameDrawAreaList[0].birdgeList.Count - 1];
								Vector3 mScale = mObject.transform.localScale;
								mScale.z += Time.deltaTime * 16;
								mObject.transform.localScale = mScale;
								Vector3 mPos = this.stickObject.transform.localPosition;
								mPos.y = mScale.z - 0.5f;
								this.stickObject.transform.localPosition = mPos;

								if (mScale.z >= 11f)
								{
									GameOneTapDown();
								}
								else
								{
									this.stickTapSoundTimer += Time.deltaTime;
									if (this.stickTapSoundTimer >= 0.1f)
									{
										// Subtracting 0.1 keeps the leftover time, so sounds keep
										// a steady 0.1 s rhythm whatever the frame rate.
										this.stickTapSoundTimer -= 0.1f;
										SoundManager.instance.PlaySound(SoundManager.instance.tapAudio);
									}
								}
							}
						}
						else if (this.stickStatus == 2)
						{
							//tap down
							GameObject mObject = this.gameDrawAreaList[0].birdgeList[this.gameDrawAreaList[0].birdgeList.Count - 1];

							Vector3 mScale = mObject.transform.localScale;
							Vector3 mBridgePos = mObject.transform.localPosition;
							Vector3 mAngle = mObject.transform.localEulerAngles;
							// The -90 start reads back as 270; the block turns 180 degrees per
							// second, reaching 360 after 0.5 s.
							if (mAngle.x < 0)
							{
								mAngle.x += 360;
							}
							mAngle.x += Time.deltaTime * 90 * 2;
							if (mAngle.x >= 360f)
							{
								mAngle.x = 0;
								Vector3 mStickPos = mBridgePos;
								mStickPos.y = mMapInfo.pos.y;
								float mLength = mMapInfo.length;

								this.stickWalkTarget = mMapInfo.pos;
								this.stickWalkTarget.y = this.stickZeroPos.y;
								this.stickStatus = 3;
								this.stickWalkTimer = 0;

								GameMapInfo mLastMapInfo = this.gameDrawMapInfoList[this.gameDrawMapId - 1];
								// The landing band is length ± (width / 2 + 0.4): length 5 and
								// width 1 accept block lengths 4.1 to 5.9. Outside it the target
								// is the block tip plus 0.35 along the heading from the current
								// platform, and status 4 marks a fall.
								if (mScale.z > mLength + mMapInfo.width / 2 + 0.4f)
								{
									this.stickStatus = 4;
									this.stickWalkTarget.x = (mScale.z + 0.35f) * mMapInfo.sinf;
									this.stickWalkTarget.z = (mScale.z + 0.35f) * mMapInfo.cosf;
									this.stickWalkTarget += mLastMapInfo.pos;
								}
								else if (mScale.z < mLength - mMapInfo.width / 2 - 0.4f)
								{
									this.stickStatus = 4;
									this.stickWalkTarget.x = (mScale.z + 0.35f) * mMapInfo.sinf;
									this.stickWalkTarget.z = (mScale.z + 0.35f) * mMapInfo.cosf;
									this.stickWalkTarget +=   mLastMapInfo.pos;
								}
							}

							Vector3 mStickAngle = this.stickObject.transform.localEulerAngles;
							Vector3 mStickPos2 = this.stickObject.transform.localPosition;
							// The character spins at 2 * (180 + heading) degrees per second while
							// the block is below 315, then faces the heading; it sinks by twice
							// the block length per second, never below 0.
							if (mAngle.x < 315)
							{
								mStickAngle.y += Time.deltaTime * 2 * (180 + mMapInfo.angle.y);
							}
							else
							{
								mStickAngle.y = mMapInfo.angle.y;
							}

							mStickPos2.y -= mScale.z * Time.deltaTime * 2;
							if (mStickPos2.y < 0)
							{
								mStickPos2.y = 0;
							}

							// On the landing frame the walk begins: duration is distance / 10 and
							// the walking animation starts.
							if (mAngle.x == 0)
							{
								mStickAngle.y = mMapInfo.angle.y;
								mStickPos2.y = 0;
								this.stickWalkFrom = mStickPos2;
								this.stickWalkTimer = (this.stickWalkTarget - mStickPos2).magnitude / 10;
								this.GameDrawStickAction(1, 0);
							}

							this.stickObject.transform.localEulerAngles = mStickAngle;
							this.stickObject.transform.localPosition = mStickPos2;

							mObject.transform.localEulerAngles = mAngle;
						}
						else if (this.stickStatus == 3 || this.stickStatus == 4)
						{
							Vector3 mStickPos = this.stickObject.transform.localPosition;
							this.stickWalkTimer -= Time.deltaTime;
							if (this.stickWalkTimer <= 0)
							{
								mStickPos = this.stickWalkTarget;
								// A miss starts GameOver and drops the character 10 units over one
								// second; -4 stops further updates.
								if (this.stickStatus == 4)
								{
									StartCoroutine(GameOver());
									stickObject.transform.DOLocalMoveY(-10, 1.0f);
									this.stickStatus = -4;
								}
								else
								{
									ScoreManager.instance.AddScore(1);
									Vector3 mStickAngle = this.stickObject.transform.localEulerAngles;
									mStickAngle.y = 180;
									this.GameDrawStickAction(3, 0);
									this.stickObject.transform.DOLocalRotate(mStickAngle, 0.25f);

									// In a level, reaching the target leaves status -1 so no new
									// bridge is drawn; otherwise the next bridge is built from the
									// reached platform, and GameDrawMap sets status 0 only after
									// its frame delay, which blocks taps until then.
									if (levelTarget == 0)
									{
										this.stickStatus = 0;
									}
									else
									{
										if (ScoreManager.instance.Score >= levelTarget)
										{
											this.stickStatus = -1;
										}
										else
										{
											this.stickStatus = 0;
										}
									}

									if (this.stickStatus == 0)
									{
										SoundManager.instance.PlaySound(SoundManager.instance.scoreAudio);
										this.stickStatus = -1;
										StartCoroutine(GameDrawMap(mMapInfo.pos, this.gameDrawMapId, 0));
									}

								}
							}
							else
							{
								// The timer counts down from the walk duration, so the stick stands
								// timer * 10 units short of the target.
								mStickPos = this.stickWalkTarget - this.stickWalkTimer * 10 * (this.stickWalkTarget - this.stickWalkFrom).normalized;
							}
							this.stickObject.transform.localPosition = mStickPos;
							this.GameDrawCameraPos(true);
						}
					}
				}
			}
		}
		else if (MainController.instance.gameIsPrepared > 0)
		{
			if (Input.GetMouseButtonDown (0))
			{

			}
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
			{
			}
		}


		if (this.bgColorTime > 20)
		{
			this.bgColorTime = 0;
		}
	}
	#region GameOverFunction
	/// <summary>
	/// Only a nonzero type swaps the animation, picking a random controller from index 3 on the
	/// model under "Body".
	/// </summary>
	public void GameOverAnimate(int mType, GameObject mObject)
	{
		if (mObject)
		{
			if (mType != 0)
			{
				Animator mAnimator = mObject.transform.Find("Body").GetChild(0).GetComponent<Animator> ();
				mAnimator.runtimeAnimatorController = this.stickActions[UnityEngine.Random.Range (3, this.stickActions.Length)];
			}
		}
	}

	/// <summary>
	/// Setting gameIsRunning to -1 first means later calls in the same game do nothing. Success is
	/// either this player's target or, in multiplayer, the peer's game-over type 1.
	/// </summary>
	public IEnumerator GameOver()
	{
		if (MainController.instance.gameIsRunning > 0)
		{
			if (helpIsShowing)
			{
				helpIsShowing = false;
				MainController.instance.GamePrepareHide(7);
			}

			GameSaveDataClear();
			hintBtn.gameObject.SetActive(false);
			if (GlobalHelper.AdIsDisable() == 0 && GlobalHelper.GetPlayTimes() > 50)
			{
				GlobalHelper.AdShowBanner();
			}
			MainController.instance.gameIsPrepared = 0;
			MainController.instance.gameIsRunning = -1;
			if (this.gameOverType == 1 || (this.gameMode > 0 && PlayerP2PNet.instance.gameOverType == 1))
			{
				//Success
				this.GameOverAnimate(1, this.stickObject);

				SoundManager.instance.PlaySound(SoundManager.instance.gameOverSuccess, true);
			}
			else
			{
				SoundManager.instance.PlaySound(SoundManager.instance.gameOver, true);
				GameOverAnimate(0, this.stickObject);
			}

			// Only this player's success saves progress. Beating level 7 with highest level 7
			// makes 8 the highest, raises TotalLevel and saves play count 0; replaying level 7
			// with highest 12 carries the count over. Passing maxLevel wraps to level 1.
			if (this.gameOverType == 1)
			{
				int mTempLevel = level + 1;
				if (levelMax < mTempLevel)
				{
					levelMax = mTempLevel;
					int mTotalLevel = PlayerPrefs.GetInt("TotalLevel");
					mTotalLevel++;
					GlobalMarketHelper.SubmitScore(2, mTotalLevel);
					PlayerPrefs.SetInt("TotalLevel", mTotalLevel);
					PlayerPrefs.Save();
				}

				if (mTempLevel > GlobalGameHelper.maxLevel)
				{
					mTempLevel = 1;
				}
				GlobalHelper.LevelDataSet(world, mTempLevel, levelMax, (mTempLevel == levelMax ? 0 : levelMaxPlayTimes));
				GlobalGameHelper.GameDataBackUp(2);
				if (level > GlobalGameHelper.submitLevel)
				{
					GlobalMarketHelper.SubmitScore(1, level);
				}
				ParticleSystem mEffect = GameObject.Instantiate(this.gameOverEffectPrefab);
				mEffect.transform.SetParent(this.gameDrawAreaList[0].selfObject.transform.parent, false);
				mEffect.transform.localPosition = stickObject.transform.localPosition;
			}

			// A failure after more than 5 plays, with an earned continue unused and a video or
			// coins at hand, opens the continue page (2) after 1 s in local play, skipping the
			// normal game-over page.
			if (this.gameOverType == 0 && GlobalHelper.GetPlayTimes() > 5 && this.gameContinueTotal > this.gameContinueTotalNow)
			{
				if (GlobalHelper.AdVideoReady() || GameContinueCanUseCoin())
				{
					if (this.gameMode == 0)
					{
						if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType == 2)
						{
							SoundManager.instance.PauseMusic();
						}
						yield return new WaitForSeconds(1.0f);
						MainController.instance.GamePrepare(2);
						yield break;
					}
				}
			}
			if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType == 2)
			{
				SoundManager.instance.Stop();
			}

			if (this.gameMode > 0)
			{
				PlayerP2PNet.instance.GameOver ();
			}

			// Otherwise music stops, the net is told, and page 1 opens after 1.5 s, with page 11
			// as well in multiplayer.
			yield return new WaitForSeconds(1.5f);

			MainController.instance.GamePrepare(1);
			if (this.gameMode > 0)
			{
				MainController.instance.GamePrepareShow(11);
			}

		}
		else
		{
			yield return null;
		}

		yield return null;
	}
	#endregion
}
