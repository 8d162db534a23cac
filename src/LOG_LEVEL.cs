/// <summary>
/// Levels for MCP.Log; they are ints, as most callers pass the level as a literal.
/// </summary>
public static class LOG_LEVEL {
	public const int e_info = 1;
}
