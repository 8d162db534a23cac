/// <summary>
/// Settings shared by the HexConnect game and its level editor.
/// </summary>
public class HexConnectGameSettings
{
	/// <summary>The hex types that carry a topper: type 1 is the battery, type 2 a light.</summary>
	public enum HexType
	{
		Power = 1,
		Light = 2
	}
}
