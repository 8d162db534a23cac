/// <summary>
/// Always reports inactive.
/// </summary>
public class TestStatus {

	// TEST STATUS SET HERE!!!
	public static ETestStatus Get() {
		return ETestStatus.INACTIVE;
	}

	public static bool Is( ETestStatus eTestValue ) {
		return Get ().Equals ( eTestValue );
	}

}
