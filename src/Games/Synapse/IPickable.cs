namespace Games.Synapse
{
	/// <summary>
	/// Marks a cell that the neuron picks up as it passes (Cell.PickUp).
	/// </summary>
	public interface IPickable
	{
	}
}
