/// <summary>
/// Colours of the grid's sources and paths. Blue to Brown run in the order of MSGrid.AllColors, so
/// a loop from Blue up to Brown covers every colour before Brown.
/// </summary>
public enum PositionColor {
	Blue,
	Green,
	Red,
	Yellow,
	Magenta,
	Gray,
	Black,
	Cyan,
	Orange,
	Purple,
	Brown,
	White,
	None,
	Undefined
}
