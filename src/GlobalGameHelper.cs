using UnityEngine;
using UnityEngine.UI;

// The game's settings, in the scene.
public class GlobalGameHelper : MonoBehaviour
{
	public static GlobalGameHelper instance;

	// The background colours; colorId picks the one in use.
	public Color[] colors;
	public static int colorId = 0;
	// The canvas size that the paged boards lay out against.
	public static float _uiWidth = 1024;
	public static float _uiHeight = 1820;
	// The level pack, part of each level's map seeds.
	public static string luckyHash = "1";
	// Frames left before a button takes another click.
	public static int btnClicked = 0;
	// The last level; a success past it wraps to level 1.
	public static int maxLevel = 100;
	// Levels above it are reported to the level leaderboard.
	public static int submitLevel = 0;
	// Where GlobalHelper.PopMsg shows its message.
	public Text popMsgText;

	void Awake()
	{
		instance = this;
	}

	// Coins that one continue costs.
	public static int coinUnit()
	{
		return 100;
	}

	// Writes the player's data to disk now (mType tells which event asked for it).
	public static void GameDataBackUp(int mType)
	{
		PlayerPrefs.Save();
	}
}
