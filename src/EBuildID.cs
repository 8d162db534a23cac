/// <summary>
/// The app's editions, in the order of the MCP.appTypeVanity values "1" to "5" that BuildID maps.
/// </summary>
public enum EBuildID {
	ZP3050W,
	BUSINESS,
	SPORT,
	ZP30Y,
	ZP30J,
	ERROR_NOT_SET
}
