/// <summary>
/// A game that runs inside GameBase: GameBase reads its title, instructions and levels, and drives
/// its start, restart, level changes and end.
/// </summary>
public interface IGame
{
	string GetGameTitle();
	string GetGameInstruction();
	string GetGameDatabase();
	int GetDifficulty();
	System.Collections.Generic.List<string> GetDifficultyLabels();
	int GetLevelNumber();
	int GetNumberOfLevels();
	int GetNumberOfLevels(int difficulty);
	int GetScore();
	void ChangeDifficulty(int difficulty);
	void ChangeLevel(int level);
	void StartGame();
	void Restart();
	void NextLevel();
	void LevelComplete();
	void GoToMenu();
	void CleanUp();
}
