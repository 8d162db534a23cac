namespace Games.HoneycombHex
{
	/// <summary>
	/// Marks a smart bomb that acts when clicked (ClickAction).
	/// </summary>
	public interface IClickable
	{
	}
}
