/// <summary>
/// Shapes of the grid's sources. Circle comes first and Pentagon last, so a loop from Circle up to
/// Pentagon covers every shape before Pentagon.
/// </summary>
public enum PositionShape {
	Circle,
	Hexagon,
	Square,
	Star,
	Pentagon,
	None
}
