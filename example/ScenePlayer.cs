// Runs the scene's frames at a fixed step and carries out a player's typed commands:
//   wait S | down | up | hold S | drag X Y S | key NAME | click Component.Method [args] |
//   type FIELD TEXT | show | quit
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns typed commands into input and fixed-step frames. Most commands end with at least one Frame
/// so the engine sees the change; click, show and quit run none.
/// </summary>
public sealed class ScenePlayer
{
	/// <summary>
	/// One frame is 1/60 s, so "wait 1" runs 60 frames.
	/// </summary>
	public const float Step = 1f / 60f;
	// Paced frames keep to the clock, so that players in other processes keep up.
	public bool pace;
	public bool quit;
	/// <summary>
	/// With nextFrame, this gives the wall-clock deadline of the next frame, in seconds since this
	/// player was made.
	/// </summary>
	readonly Stopwatch clock = Stopwatch.StartNew();
	double nextFrame;

	public void Frame()
	{
		// The engine always advances by Step, so game time is the same whether or not frames are
		// paced.
		EngineHost.Frame(Step);
		if (!pace) return;
		// The deadline moves one step but never stays more than one second behind the clock. At 10
		// s elapsed with the deadline at 5 s, it jumps to 9 s, so frames run unpaced for about one
		// second of catch-up instead of five.
		nextFrame = Math.Max(nextFrame + Step, clock.Elapsed.TotalSeconds - 1);
		double mEarly = nextFrame - clock.Elapsed.TotalSeconds;
		if (mEarly > 0) Thread.Sleep(TimeSpan.FromSeconds(mEarly));
	}

	public void Wait(float seconds)
	{
		// Rounded to whole frames, at least one: wait 0.1 gives 6 frames, and wait 0 or 0.005
		// gives 1.
		for (int i = Math.Max(1, (int)Math.Round(seconds / Step)); i > 0; i--) Frame();
	}

	public void Run(string line)
	{
		string[] mWords = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines whose first word starts with '#' do nothing.
		if (mWords.Length == 0 || mWords[0].StartsWith("#")) return;
		// Parsed with the invariant culture, so "0.5" works whatever the machine's locale. A
		// missing word throws IndexOutOfRangeException, which the caller prints.
		Func<int, float> mNumber = i => float.Parse(mWords[i], CultureInfo.InvariantCulture);
		switch (mWords[0])
		{
			case "wait": Wait(mNumber(1)); break;
			case "down": EngineHost.SetMouse(true); Frame(); break;
			case "up": EngineHost.SetMouse(false); Frame(); break;
			// "hold 1" keeps the button down for 60 frames, then releases it and runs one more
			// frame so the release is seen.
			case "hold":
				EngineHost.SetMouse(true);
				Wait(mNumber(1));
				EngineHost.SetMouse(false);
				Frame();
				break;
			case "drag":
				EngineHost.SetMouse(true);
				// Same rounding as Wait; the axes are set again before every frame of the drag.
				for (int i = Math.Max(1, (int)Math.Round(mNumber(3) / Step)); i > 0; i--)
				{
					EngineHost.SetAxes(mNumber(1), mNumber(2));
					Frame();
				}
				EngineHost.SetMouse(false);
				Frame();
				break;
			// Enum.Parse here is case-sensitive, so the name must match the KeyCode member
			// exactly, as in "key Escape".
			case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), mWords[1])); Frame(); break;
			case "click": Click(mWords); break;
			case "type":
				InputField mField = MainScene.fields[mWords[1]];
				// Split into at most three parts so the text keeps its inner spaces: "type
				// privateGameUserName ab cd" sets "ab cd". With no text, the field is emptied.
				string[] mTyped = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
				mField.text = mTyped.Length > 2 ? mTyped[2] : string.Empty;
				// Fires onEndEdit with the new text, as the field does when editing ends.
				mField.onEndEdit.Invoke(mField.text);
				Frame();
				break;
			case "show": MainScene.output.Write(Show()); break;
			case "quit": quit = true; break;
			// The caller catches this and prints its message.
			default: throw new ArgumentException("unknown command: " + line);
		}
	}

	// A UI button's handler on the scene's component, as the scene's buttons call them.
	static void Click(string[] mWords)
	{
		string[] mName = mWords[1].Split('.');
		Component mScript = MainScene.scripts[mName[0]];
		// Matched by name and argument count only. With no match, mMethod is null and the next
		// line throws.
		MethodInfo mMethod = Array.Find(mScript.GetType().GetMethods(), m => m.Name == mName[1] && m.GetParameters().Length == mWords.Length - 2);
		ParameterInfo[] mParameters = mMethod.GetParameters();
		object[] mArgs = new object[mParameters.Length];
		// Each word is converted to its parameter's type, so "click LuckyP2PNet.GameQuitRoom 1"
		// passes the int 1.
		for (int i = 0; i < mArgs.Length; i++) mArgs[i] = Convert.ChangeType(mWords[i + 2], mParameters[i].ParameterType, CultureInfo.InvariantCulture);
		// Exceptions from the handler arrive wrapped in TargetInvocationException; the caller
		// prints the inner message.
		mMethod.Invoke(mScript, mArgs);
	}

	// What the screen shows.
	public static string Show()
	{
		StringBuilder mText = new StringBuilder();
		mText.AppendFormat(CultureInfo.InvariantCulture, "-- at {0:F2} s --\npages:", Time.time);
		MainController mMain = MainController.instance;
		// Active pages by name in slot order, then the prepare pages; null slots are skipped.
		for (int i = 0; i < mMain.gamePages.Length; i++)
		{
			if (mMain.gamePages[i] && mMain.gamePages[i].activeInHierarchy) mText.Append(" " + mMain.gamePages[i].name);
		}
		foreach (GameObject mPage in mMain.gamePreparePages)
		{
			if (mPage && mPage.activeInHierarchy) mText.Append(" " + mPage.name);
		}
		mText.Append("\n");
		foreach (Text t in MainScene.texts)
		{
			// Only active, non-blank texts are printed, with line breaks shown as " / ".
			if (t.gameObject.activeInHierarchy && t.text.Trim().Length > 0) mText.AppendFormat("{0}: {1}\n", t.name, t.text.Replace("\n", " / "));
		}
		PlayerController mPlayer = PlayerController.instance;
		mText.AppendFormat("score: {0}, music: {1}\n", ScoreManager.instance.Score, SoundManager.instance.IsMusicOn() ? SoundManager.instance.musicSource.clip.name : "off");
		// The bridge line needs a stick, a first area and at least one bridge in it. The last
		// bridge's z scale is printed as its length.
		if (mPlayer.stickObject && mPlayer.gameDrawAreaList.Count > 0 && mPlayer.gameDrawAreaList[0].birdgeList.Count > 0)
		{
			Transform mBridge = mPlayer.gameDrawAreaList[0].birdgeList[mPlayer.gameDrawAreaList[0].birdgeList.Count - 1].transform;
			mText.AppendFormat("stick: at {0}, status {1}{5}; bridge: at {2}, length {3:F2}, angles {4}\n", mPlayer.stickObject.transform.localPosition,
				mPlayer.stickStatus, mBridge.localPosition, mBridge.localScale.z, mBridge.localEulerAngles,
				mPlayer.stickObject.transform.Find("Status").GetChild(0).gameObject.activeSelf ? ", shield on" : string.Empty);
		}
		// Only a sprite named "SpeedFast" counts as a hint on offer.
		Sprite mHint = mPlayer.hintBtn.transform.Find("Image").GetComponent<Image>().sprite;
		mText.AppendFormat("hint button: {0}, {1}\n", mPlayer.hintBtn.gameObject.activeInHierarchy ? "shown" : "hidden",
			mHint && mHint.name == "SpeedFast" ? "offers a hint (SpeedFast)" : "no hint (" + (mHint ? mHint.name : "no image") + ")");
		// The platform the stick aims at: the one after the bridges built so far.
		int mNext = mPlayer.gameDrawAreaList.Count > 0 ? mPlayer.gameDrawAreaList[0].birdgeList.Count : -1;
		// With 2 bridges built, mNext is 2 and gameDrawMapInfoList[2] is printed. Without areas it
		// is -1 and the line is skipped, as it is when stickStatus is negative.
		if (mPlayer.stickStatus >= 0 && mNext >= 0 && mNext < mPlayer.gameDrawMapInfoList.Count)
		{
			GameMapInfo mInfo = mPlayer.gameDrawMapInfoList[mNext];
			mText.AppendFormat("next platform: at {0}, width {1:F2}, gap {2:F2}\n", mInfo.pos, mInfo.width, mInfo.length);
		}
		LuckyP2PNet mNet = LuckyP2PNet.instance;
		// Players are listed only when gameMode is above 0, in clientInfos order. The clientSelfId
		// entry is marked "(me)" and gets no stick line.
		if (mPlayer.gameMode > 0)
		{
			for (int i = 0; i < mNet.clientInfos.Count; i++)
			{
				PlayerP2PNetGameClientInfo mInfo = mNet.clientInfos[i];
				mText.AppendFormat("player {0}{1}: {2}, score {3}, status {4}", i, i == mNet.clientSelfId ? " (me)" : string.Empty, mInfo.GetUserName(), mInfo.score, mInfo.status);
				if (i != mNet.clientSelfId && mInfo.stickObject)
				{
					mText.AppendFormat("; stick: at {0}, angles {1}", mInfo.stickObject.transform.localPosition, mInfo.stickObject.transform.localEulerAngles);
				}
				mText.Append("\n");
			}
		}
		return mText.ToString();
	}
}
