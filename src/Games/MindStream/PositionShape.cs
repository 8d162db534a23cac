/// <summary>
/// Shapes of the grid's sources. Circle comes first and None last, after Pentagon, so a loop from
/// Circle up to None, as GameGrid's, covers every shape.
/// </summary>
public enum PositionShape {
	Circle,
	Hexagon,
	Square,
	Star,
	Pentagon,
	None
}
