/// <summary>
/// Holds a single member, NONE, which is therefore its default value.
/// </summary>
public enum ETestVariant {
	NONE
}
