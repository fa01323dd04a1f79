using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Hashing;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// Helpers shared by the scripts: saved data, play counters, random numbers, ads, messages, screenshots.
public static class GlobalHelper
{
	// Above -1 a screenshot is asked for, at this many times the screen's size.
	public static int screenShotNeeded = -1;
	static int screenShotTotal = 0;
	static int popMsgTotal = 0;
	// Runs finished since the game started.
	public static int playTimesNow = 0;

	// Runs finished in all, kept in PlayerPrefs.
	public static int playTimes
	{
		get { return PlayerPrefs.GetInt("PlayTimes"); }
	}

	public static int GetPlayTimes()
	{
		return playTimes;
	}

	// Counts one finished run.
	public static void PlayTimesAdd()
	{
		PlayerPrefs.SetInt("PlayTimes", playTimes + 1);
		PlayerPrefs.Save();
		playTimesNow++;
	}

	public static List<GameObject> GameObjectListCopyOf(List<GameObject> mList)
	{
		return new List<GameObject>(mList);
	}

	// The level, the best level and the plays of the best level, of one world.
	public static int[] LevelDataRead(int mWorld)
	{
		string mKey = "LevelData" + mWorld.ToString();
		return new int[] { PlayerPrefs.GetInt(mKey + "Level"), PlayerPrefs.GetInt(mKey + "LevelMax"), PlayerPrefs.GetInt(mKey + "PlayTimes") };
	}

	public static void LevelDataSet(int mWorld, int mLevel, int mLevelMax, int mPlayTimes)
	{
		string mKey = "LevelData" + mWorld.ToString();
		PlayerPrefs.SetInt(mKey + "Level", mLevel);
		PlayerPrefs.SetInt(mKey + "LevelMax", mLevelMax);
		PlayerPrefs.SetInt(mKey + "PlayTimes", mPlayTimes);
		PlayerPrefs.Save();
	}

	public static int GetCoins()
	{
		return PlayerPrefs.GetInt("Coins");
	}

	// mTotal numbers of min..max (max included), each once, in a shuffled order.
	public static int[] RandomGetArray(int mMin, int mMax, int mTotal)
	{
		int[] mArray = new int[mMax - mMin + 1];
		for (int i = 0; i < mArray.Length; i++)
		{
			mArray[i] = mMin + i;
		}
		for (int i = mArray.Length - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			int mSwap = mArray[i];
			mArray[i] = mArray[j];
			mArray[j] = mSwap;
		}
		Array.Resize(ref mArray, Math.Min(mTotal, mArray.Length));
		return mArray;
	}

	// xxHash32 of the text's UTF-8 bytes: the same text gives the same code on every device.
	public static uint RandomXXHashGetCode(string mText)
	{
		return XxHash32.HashToUInt32(Encoding.UTF8.GetBytes(mText));
	}

	public static int AdIsDisable()
	{
		return AdService.adsRemovedPaid ? 1 : 0;
	}

	public static void AdShowBanner()
	{
		AdService.ShowBanner();
	}

	public static void AdHideBanner()
	{
		AdService.HideBanner();
	}

	public static bool AdVideoReady()
	{
		return AdService.videoReady;
	}

	// Shows a message to the player for 3 seconds.
	public static void PopMsg(string mMsg)
	{
		Text mText = GlobalGameHelper.instance.popMsgText;
		mText.text = mMsg;
		mText.gameObject.SetActive(true);
		int mMsgId = ++popMsgTotal;
		DOTween.To(delegate(float mPercent)
		{
		}, 0, 1, 3).OnComplete(delegate
		{
			if (mMsgId == popMsgTotal)
			{
				mText.gameObject.SetActive(false);
			}
		});
	}

	// Writes one screenshot file under persistentDataPath, then clears the request.
	public static IEnumerator ScreenShot()
	{
		int mSuperSize = screenShotNeeded;
		screenShotNeeded = -1;
		screenShotTotal++;
		string mPath = string.Format("{0}/ScreenShot_{1:yyyyMMdd_HHmmss}_{2}.png", Application.persistentDataPath, DateTime.Now, screenShotTotal);
		ScreenCapture.CaptureScreenshot(mPath, mSuperSize);
		yield return null;
	}
}
