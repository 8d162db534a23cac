/// <summary>
/// What a grid cell holds; a new MapPosition is Blank.
/// </summary>
public enum PositionType {
	Blank,
	ColorSource,
	ColorFill
}
