namespace Games.HoneycombHex
{
	/// <summary>
	/// Marks a smart bomb that is dragged onto a crystal (PickUp, Drag, Release).
	/// </summary>
	public interface IDraggable
	{
	}
}
