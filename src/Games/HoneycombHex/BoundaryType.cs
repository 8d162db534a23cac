namespace Games.HoneycombHex
{
	/// <summary>
	/// Values of Crystal.boundaryType. Playing crystals are main (0); every border is above 0, and the
	/// borders below searchBasic ride up with a new row.
	/// </summary>
	public static class BoundaryType
	{
		public const int main = 0;
		public const int lineGeneration = 1;
		public const int searchBasic = 2;
	}
}
