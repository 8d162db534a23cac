/*
 * Defines three Direction values, with UNDEFINED listed first.
 */
namespace Games.MindStream {
	public enum Direction {
		/// <summary>
		/// Value zero, so an unset Direction reads as UNDEFINED.
		/// </summary>
		UNDEFINED,
		LEFT_RIGHT,
		TOP_BOTTOM
	}
}
