// Holds the score of the run; each change is handed to ScoreUpdated.
public class ScoreManager
{
	public static ScoreManager instance = new ScoreManager();
	public static System.Action<int> ScoreUpdated;

	public int Score { get; private set; }

	public void Reset()
	{
		this.Score = 0;
		this.ScoreChanged();
	}

	public void AddScore(int mAdd)
	{
		this.Score += mAdd;
		this.ScoreChanged();
	}

	void ScoreChanged()
	{
		if (ScoreUpdated != null)
		{
			ScoreUpdated(this.Score);
		}
	}
}
