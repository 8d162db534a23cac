namespace Games.Synapse
{
	/// <summary>
	/// Marks a cell that the neuron may pass through (Cell.IsCrossable and Cross).
	/// </summary>
	public interface ICrossable
	{
	}
}
