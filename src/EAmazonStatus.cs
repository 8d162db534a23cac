/// <summary>
/// Two states: INACTIVE is the default value (0), and ACTIVE is 1.
/// </summary>
public enum EAmazonStatus {
	INACTIVE,
	ACTIVE
}
