using UnityEngine;

// The screen's pages. gamePages by page id (0 and 2 the run, 7 help, 11 the P2P panel);
// gamePreparePages by GamePrepare id (1 the finished run, 2 the continue offer).
public class MainController : MonoBehaviour
{
	public static MainController instance;

	// 0 not started, 1 running, 2 waiting for the first tap, -1 over.
	public int gameIsRunning = 0;
	public int gameIsPrepared = 0;
	public int gamePageId = -1;
	public GameObject[] gamePages;
	public GameObject[] gamePreparePages;

	void Awake()
	{
		instance = this;
	}

	public void GamePrepare(int mPageId)
	{
		if (mPageId == 1)
		{
			GlobalHelper.PlayTimesAdd();
		}
		this.gameIsPrepared = 1;
		this.gamePageId = mPageId;
		this.gamePreparePages[mPageId].SetActive(true);
	}

	public void GamePrepareShow(int mPageId)
	{
		this.gamePages[mPageId].SetActive(true);
	}

	public void GamePrepareHide()
	{
		foreach (GameObject mPage in this.gamePages)
		{
			if (mPage)
			{
				mPage.SetActive(false);
			}
		}
		foreach (GameObject mPage in this.gamePreparePages)
		{
			if (mPage)
			{
				mPage.SetActive(false);
			}
		}
	}

	public void GamePrepareHide(int mPageId)
	{
		this.gamePages[mPageId].SetActive(false);
	}
}
