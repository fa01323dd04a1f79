/*
 * Checks two scrolling boards and a transform tween from the loaded scene. Each test calls Load,
 * drives input through player commands and waits, then reads the script's fields and the text
 * gathered in output. The board tests compare the sorted names of listPanels, so they check which
 * pages exist, not the order they were added in. The tween test sets its targets before any frame
 * runs, then checks each channel halfway and at the end.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardTests : SceneTest
{
	/// <summary>
	/// Names are sorted as strings, which matches page order only while every index is a single
	/// digit, as "0" to "4" are here.
	/// </summary>
	static string[] Pages(System.Collections.Generic.List<GameObject> panels)
	{
		return panels.Select(p => p.name).OrderBy(n => n).ToArray();
	}

	[Fact]
	public void TheVerticalBoardBuildsThePagesAroundTheViewAsItGlides()
	{
		Load();
		LuckyPanelMaker mBoard = (LuckyPanelMaker)MainScene.scripts["LuckyPanelMaker"];
		player.Wait(0.1f);
		Assert.Equal(new[] { "0", "1", "2" }, Pages(mBoard.listPanels));
		Assert.Contains("board Y: page 2 drawn", output.ToString());
		player.Run("drag 0 1 0.8");
		player.Wait(1);
		float mY = mBoard.scrollPanel.GetComponent<RectTransform>().anchoredPosition.y;
		Assert.InRange(mY, 2500, 2700);
		Assert.Equal(new[] { "0", "1", "2", "3", "4" }, Pages(mBoard.listPanels));
		Assert.Contains("board Y: page 4 drawn", output.ToString());
		player.Run("drag 0 -1 0.8");
		player.Wait(1);
		Assert.Equal(new[] { "0", "1", "2" }, Pages(mBoard.listPanels));
		player.Run("click LuckyPanelMaker.DrawPanelClear");
		player.Frame();
		Assert.Empty(mBoard.listPanels);
		Assert.Equal(0, mBoard.scrollPanel.transform.childCount);
		Assert.Equal(0, mBoard.scrollBgPanel.transform.childCount);
	}

	[Fact]
	public void TheHorizontalBoardSnapsToTheNearestPageOnRelease()
	{
		Load();
		LuckyPanelMakerX mBoard = (LuckyPanelMakerX)MainScene.scripts["LuckyPanelMakerX"];
		player.Run("drag 1 0 0.5");
		player.Wait(1);
		Assert.Equal(2000f, mBoard.scrollPanel.GetComponent<RectTransform>().anchoredPosition.x);
		Assert.Contains("board X: stopped at page 2 of 5", output.ToString());
		Assert.Equal(new[] { "0", "1", "2", "3", "4" }, Pages(mBoard.listPanels));
	}

	[Fact]
	public void TheTransformTweenEasesEachChannelToItsTarget()
	{
		Load();
		LuckyTransformTween mTween = new GameObject("Tweened", typeof(LuckyTransformTween)).GetComponent<LuckyTransformTween>();
		Transform mTransform = mTween.transform;
		mTransform.localEulerAngles = new Vector3(0, 10, 0);
		// The targets are set in the frame the tween is added, before its first frame.
		mTween.SetTargetLocalPos(new Vector3(0, 0, 10), 1);
		// From 10 to 350 the short way is back through 0.
		mTween.SetTargetLocalAngle(new Vector3(0, 350, 0), 1);
		player.Wait(0.5f);
		// Half of a 1 second tween from z 0 to 10 should be 5; the precision argument 1 compares
		// to one decimal place.
		Assert.Equal(5f, mTransform.localPosition.z, 1);
		// Halfway along the 20 degree short path from 10 down to -10 (350) is 0, which eulerAngles
		// may read back as just under 360, hence the check on both sides.
		Assert.True(mTransform.localEulerAngles.y < 1 || mTransform.localEulerAngles.y > 359, "angle " + mTransform.localEulerAngles);
		mTween.ProgressComplete();
		player.Frame();
		// Assert.Equal on vectors goes through Vector3.Equals, so it passes within the 1e-5
		// tolerance and does not need exact floats.
		Assert.Equal(new Vector3(0, 0, 10), mTransform.localPosition);
		Assert.Equal(350f, mTransform.localEulerAngles.y, 2);
		mTween.SetTargetPos(new Vector3(4, 0, 0), 1);
		mTween.SetTargetAngle(new Vector3(0, 0, 90), 1);
		mTween.SetTargetScale(new Vector3(2, 2, 2), 1);
		player.Wait(1);
		Assert.True(Vector3.Distance(new Vector3(4, 0, 0), mTransform.position) < 0.01f, "position " + mTransform.position);
		Assert.True(Vector3.Distance(new Vector3(0, 0, 90), mTransform.eulerAngles) < 0.01f, "angles " + mTransform.eulerAngles);
		Assert.Equal(new Vector3(2, 2, 2), mTransform.localScale);
	}
}
