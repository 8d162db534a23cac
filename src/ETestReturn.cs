/// <summary>
/// Holds a single member, Error, which is therefore its default value.
/// </summary>
public enum ETestReturn {
	Error
}
