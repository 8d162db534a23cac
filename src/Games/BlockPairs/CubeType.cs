namespace Games.BlockPairs {
	/// <summary>
	/// The picture on a cube, in the order the game manager lists them.
	/// </summary>
	public enum CubeType {
		BADMINTON,
		BAT,
		BICYCLE,
		BOWLINGPIN,
		BOXING,
		CRICKET,
		FOOTBALL,
		GOLF,
		HELMET,
		RUGBY,
		RUNNING,
		SPORTSHIRT,
		STOPWATCH,
		TENNIS,
		TRAINER,
		TROPHY,
		EIGHTBALL,
		BASKETBALL
	}
}
