/*
 * Plays single-player runs with no network. Tests set PlayerPrefs before Load to pick the world,
 * the play count, coins and unlocked sticks, then drive input through the player's commands and
 * the SceneTest helpers Hit, Miss and Drop. They check the score text, which pages are shown and
 * the level data saved afterwards. Stick status 0 means ready for a new bridge, 3 means a hit that
 * lasts through the walk, and 4 means a miss.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RunTests : SceneTest
{
	[Fact]
	public void EndlessRunScoresAHitAndEndsOnAMiss()
	{
		Load();
		player.Run("click PlayerController.GameStart");
		Hit();
		Assert.Equal("1", Game.scoreTxt.text);
		Miss();
		Until(() => Shown("GameOverPage"));
		// A finished run counts as one play.
		Assert.Equal(1, GlobalHelper.GetPlayTimes());
	}

	[Fact]
	public void AHitWalksFromItsPlatformToTheNextOverABridgeThatPointsAtIt()
	{
		Load();
		player.Run("click PlayerController.GameStart");
		Until(() => Game.stickStatus == 0);
		// Next is the platform at the index equal to the bridge count, which is the one past the
		// bridge about to be dropped.
		GameMapInfo mFrom = Game.gameDrawMapInfoList[0], mTo = Next;
		Drop(mTo.length);
		Until(() => Game.stickStatus == 3);
		Transform mBridge = Game.gameDrawAreaList[0].birdgeList[0].transform;
		Vector3 mAngles = mBridge.localEulerAngles;
		// Once it falls, the bridge lies flat, with its x and z angles near zero.
		Assert.True(mAngles.x < 0.5f && mAngles.z < 0.5f, "bridge angles " + mAngles);
		Assert.True(Vector3.Dot(mBridge.localRotation * Vector3.forward, mTo.pos - mFrom.pos) > 0, "the bridge points away");
		// One frame after the hit, the walk has only just begun at the source platform.
		player.Frame();
		Vector3 mStick = Game.stickObject.transform.localPosition;
		Assert.True(Vector3.Distance(new Vector3(mFrom.pos.x, 0, mFrom.pos.z), mStick) < 0.5f, "the walk starts at " + mStick);
		Until(() => Game.stickStatus != 3);
		mStick = Game.stickObject.transform.localPosition;
		Assert.True(Vector3.Distance(new Vector3(mTo.pos.x, 0, mTo.pos.z), mStick) < 0.01f, "the walk ends at " + mStick);
	}

	// The bridge hits within half the platform's width plus 0.4 of the gap.
	[Theory]
	[InlineData(0.35f, true)]
	[InlineData(0.45f, false)]
	[InlineData(-0.45f, false)]
	public void ABridgeHitsOnlyWithinThePlatformsReach(float beyondEdge, bool hit)
	{
		Load();
		player.Run("click PlayerController.GameStart");
		Until(() => Game.stickStatus == 0);
		GameMapInfo mTo = Next;
		player.Run("down");
		Transform mBridge = Game.gameDrawAreaList[0].birdgeList[0].transform;
		// For a positive offset this is the far edge and for a negative one the near edge. With
		// length 5 and width 2: 0.35 gives 6.35 (hit), 0.45 gives 6.45 (miss), and -0.45 gives
		// 3.55 (miss).
		float mEdge = mTo.length + System.Math.Sign(beyondEdge) * mTo.width / 2;
		// Set between press and release, so the release uses this length rather than the time
		// held.
		mBridge.localScale = new Vector3(1, 1, mEdge + beyondEdge);
		player.Run("up");
		Until(() => Game.stickStatus == 3 || Game.stickStatus == 4);
		Assert.Equal(hit ? 3 : 4, Game.stickStatus);
	}

	[Fact]
	public void LevelRunCountsDownToItsTargetAndSavesTheNextLevel()
	{
		// World 1 plays levels: the text shows 01-01 and the score counts down from the target of
		// 5.
		PlayerPrefs.SetInt("World", 1);
		Load();
		player.Run("click PlayerController.GameStart");
		Assert.Equal("01-01", Game.levelTxt.text);
		Assert.Equal("5", Game.scoreTxt.text);
		for (int i = 0; i < 5; i++) Hit();
		Assert.Equal("0", Game.scoreTxt.text);
		Until(() => Shown("GameOverPage"));
		// After five hits reach the target, the saved data for world 1 moves on to level 2.
		Assert.Equal(new[] { 2, 2, 0 }, GlobalHelper.LevelDataRead(1));
	}

	[Fact]
	public void ASuccessAtTheLastLevelWrapsToLevelOne()
	{
		PlayerPrefs.SetInt("World", 2);
		GlobalHelper.LevelDataSet(2, GlobalGameHelper.maxLevel, GlobalGameHelper.maxLevel, 0);
		Load();
		player.Run("click PlayerController.GameStart");
		Assert.Equal(30, PlayerController.levelTarget);
		// 30 − 29 leaves 1 shown, so a single hit finishes the last level.
		ScoreManager.instance.AddScore(29);
		Assert.Equal("1", Game.scoreTxt.text);
		Hit();
		Until(() => Shown("GameOverPage"));
		Assert.Equal(new[] { 1, 101, 1 }, GlobalHelper.LevelDataRead(2));
	}

	[Fact]
	public void AContinuePutsTheStickBackOnTheLastPlatform()
	{
		// A play count of 6 keeps the help page away, as HelpStopsAfterTheFirstRuns checks.
		PlayerPrefs.SetInt("PlayTimes", 6);
		Load();
		player.Run("click PlayerController.GameStart");
		Hit();
		// One hit plus 4 makes the score 5 before the miss, the same score the coin test reaches.
		ScoreManager.instance.AddScore(4);
		GameMapInfo mLast = Game.gameDrawMapInfoList[1];
		Miss();
		Until(() => Shown("ContinuePage"));
		Assert.False(Shown("GameOverPage"));
		player.Run("click PlayerController.GameRestart");
		Assert.Equal(0, Game.stickStatus);
		Assert.Equal(mLast.pos, Game.stickObject.transform.localPosition);
		Transform mBridge = Game.gameDrawAreaList[0].birdgeList[1].transform;
		// The missed bridge is reset to point up again with length 0.5, the same 0.5 Drop
		// subtracts.
		Assert.Equal(270f, mBridge.localEulerAngles.x, 2);
		Assert.Equal(0.5f, mBridge.localScale.z);
		Hit();
		// The continue keeps the score: 5 plus this hit makes 6.
		Assert.Equal(6, ScoreManager.instance.Score);
		// The one continue is spent: the next miss ends the run.
		Miss();
		Until(() => Shown("GameOverPage"));
		Assert.False(Shown("ContinuePage"));
	}

	// Without an ad video, a continue costs coins, and only a player with two sticks may pay.
	[Theory]
	[InlineData(",0,3,", true)]
	[InlineData(",0,", false)]
	public void WithoutAVideoTheContinueNeedsCoinsAndASecondStick(string sticks, bool offered)
	{
		AdService.videoReady = false;
		PlayerPrefs.SetInt("PlayTimes", 6);
		// Exactly one coin unit, so only the count of unlocked sticks decides whether the continue
		// is offered.
		PlayerPrefs.SetInt("Coins", GlobalGameHelper.coinUnit());
		PlayerPrefs.SetString("StickUnlocked", sticks);
		Load();
		player.Run("click PlayerController.GameStart");
		ScoreManager.instance.AddScore(5);
		Miss();
		Until(() => Shown("ContinuePage") || Shown("GameOverPage"));
		Assert.Equal(offered, Shown("ContinuePage"));
	}

	// A new player in world 0 has the hint free in the first levels; the button is back in the next
	// run, where a saved hint is spent.
	[Fact]
	public void AHintStartsTheShieldThatBreaksTheNextStoneInEachRun()
	{
		Load();
		player.Run("click PlayerController.GameStart");
		Assert.Equal("0", Game.hintTotalText.text);
		Until(() => Game.stickStatus == 0);
		player.Run("click PlayerController.GameHintBtnClick");
		// The hint was free, so the saved count stays at 0.
		Assert.Equal(0, PlayerPrefs.GetInt("HintTotal"));
		Transform mShield = Game.stickObject.transform.Find("Status/Shield");
		Assert.True(mShield.gameObject.activeSelf);
		Assert.Equal(1, Game.stickObject.GetComponent<BlockManager>().itemStatus);
		Assert.False(Game.hintBtn.enabled);
		Transform mArea = Game.gameDrawAreaList[0].selfObject.transform;
		Until(() => mArea.Find("Stone(Clone)") != null);
		Transform mStone = mArea.Find("Stone(Clone)");
		Hit();
		// Unity's null check turns true once the stone is destroyed by the shielded hit.
		Until(() => !mStone);
		Assert.NotNull(mArea.Find("StoneEffect(Clone)"));
		// The button refills over time and stays disabled until it is full.
		Assert.True(Game.hintBtn.image.fillAmount < 1);
		player.Wait(10);
		Assert.False(mShield.gameObject.activeSelf);
		Assert.Equal(0, Game.stickObject.GetComponent<BlockManager>().itemStatus);
		Assert.Equal(1f, Game.hintBtn.image.fillAmount);
		Miss();
		Assert.False(Game.hintBtn.gameObject.activeSelf);
		player.Run("click PlayerController.AddHint 1");
		player.Run("click PlayerController.GameStart");
		Assert.True(Game.hintBtn.gameObject.activeSelf);
		Until(() => Game.stickStatus == 0);
		player.Run("click PlayerController.GameHintBtnClick");
		Assert.Equal("0", Game.hintTotalText.text);
		Assert.Equal(0, PlayerPrefs.GetInt("HintTotal"));
		Assert.True(Game.stickObject.transform.Find("Status/Shield").gameObject.activeSelf);
	}

	[Fact]
	public void EarlyRunsShowHelpAndPlayTheChosenSkinWithMusic()
	{
		// -1 with sticks 3 and 5 unlocked means the skin is drawn from those two.
		PlayerPrefs.SetInt("StickId", -1);
		PlayerPrefs.SetString("StickUnlocked", ",3,5,");
		Load();
		player.Run("click PlayerController.GameStart");
		Assert.True(Shown("HelpPage"));
		string mSkin = Game.stickObject.transform.Find("Body").GetChild(0).name;
		Assert.Contains(mSkin, new[] { "Hamsto03(Clone)", "Hamsto05(Clone)" });
		Until(() => Game.stickStatus == 0);
		player.Run("down");
		// The first press hides the help page and starts the begin music.
		Assert.False(Shown("HelpPage"));
		Assert.True(SoundManager.instance.IsMusicOn());
		Assert.Equal("BeginMusic", SoundManager.instance.musicSource.clip.name);
		// Releases the press, so no hold is left running when the test ends.
		player.Run("up");
	}

	[Fact]
	public void HelpStopsAfterTheFirstRuns()
	{
		PlayerPrefs.SetInt("PlayTimes", 6);
		Load();
		player.Run("click PlayerController.GameStart");
		Assert.False(Shown("HelpPage"));
	}

	[Fact]
	public void Keypad1WritesOneScreenshot()
	{
		Load();
		player.Run("key Keypad1");
		player.Frame();
		string[] mFiles = Directory.GetFiles(Application.persistentDataPath, "*.png");
		// The data folder is new for each test, so exactly one image file is there.
		Assert.Single(mFiles);
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(mFiles[0])[0..4]);
		// Once the file is written, the request flag returns to -1.
		Assert.Equal(-1, GlobalHelper.screenShotNeeded);
	}
}
