namespace Games.MindStream {
	/// <summary>
	/// A level's rating; it stays undefined until classify has seen four plays.
	/// </summary>
	public enum LevelStatus {
		LEVEL_UNDEFINED,
		LEVEL_GOOD,
		LEVEL_AVERAGE,
		LEVEL_BAD
	}
}
