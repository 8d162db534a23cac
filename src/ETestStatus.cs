/// <summary>
/// Holds a single member, INACTIVE, which is therefore its default value.
/// </summary>
public enum ETestStatus {
	INACTIVE
}
