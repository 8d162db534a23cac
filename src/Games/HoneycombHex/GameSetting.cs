namespace Games.HoneycombHex
{
	public static class GameSetting
	{
		/// <summary>The boundary type of the crystals whose reaching the alert line sounds the alarm: the playing ones.</summary>
		public const int SpaceAlert = BoundaryType.main;
	}
}
