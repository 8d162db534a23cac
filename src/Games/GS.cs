/// <summary>
/// The state of a game manager: playing, paused, or in the level editor.
/// </summary>
public enum GS {
	GamePlay,
	Pause,
	LevelEditor
}
