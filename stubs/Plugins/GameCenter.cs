// Stand-in for the Game Center plugin's data types: plain achievement records, no service behind them.
public class GameCenterAchievement
{
	public string identifier;
	public bool completed;
	public float percentComplete;
}

public class GameCenterAchievementMetadata
{
	public string identifier;
	public string unachievedDescription;
}
