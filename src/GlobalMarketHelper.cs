using UnityEngine;

// The game's leaderboards.
public static class GlobalMarketHelper
{
	// 1 the best level, 2 the levels passed in all.
	static string[] boardIds = new string[] { string.Empty, "board_level", "board_total_level" };

	// Reports a score; it fails quietly when the player is not signed in.
	public static void SubmitScore(int mBoard, int mScore)
	{
		Social.ReportScore(mScore, boardIds[mBoard], delegate(bool mSuccess)
		{
			if (!mSuccess)
			{
				Debug.Log("Score not reported to " + boardIds[mBoard]);
			}
		});
	}
}
