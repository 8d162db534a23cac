/// <summary>
/// Get always returns NONE, so Is is true only for NONE.
/// </summary>
public class TestVariant {

	// ETestVariant SET HERE!!!
	public static ETestVariant Get() {
		return ETestVariant.NONE;
	}

	public static bool Is( ETestVariant eTestValue ) {
		return Get ().Equals ( eTestValue );
	}

}
