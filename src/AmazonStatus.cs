/// <summary>
/// Get always returns INACTIVE, so Is is true only for INACTIVE.
/// </summary>
public class AmazonStatus {

	public static EAmazonStatus Get() {
		return EAmazonStatus.INACTIVE;
	}

	public static bool Is( EAmazonStatus eAmazonValue ) {
		return Get ().Equals ( eAmazonValue );
	}

}
