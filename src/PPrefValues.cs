/// <summary>
/// Builds preference key names for Insight data, appending the current user's guid when
/// MCP.userInfo exists so each user gets separate keys.
/// </summary>
public static class PPrefValues
{
	private static string pprefInsightAssessmentNum = "ppInsightAssessmentNumber";
	private static string pprefInsightJson = "ppInsightJson";

	public static string getPPInsightAssessmentNum()
	{
		if (MCP.userInfo != null)
		{
			return pprefInsightAssessmentNum + MCP.userInfo.guid;
		}
		return pprefInsightAssessmentNum; 
	}
		
	public static string getPPInsightJson()
	{
		if (MCP.userInfo != null)
		{
			return pprefInsightJson + MCP.userInfo.guid;
		}
		return pprefInsightJson; 
	}
}
