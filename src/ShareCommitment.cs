/*
 * Opens a share link built from an app-type-specific URL template. ZING_NAME becomes the user's
 * first name, and ZING_PERCENT becomes commitmentDone followed by a URL-encoded percent sign.
 */
using UnityEngine;

public class ShareCommitment : MonoBehaviour
{
    public void ShareWeeklyCommitment()
    {
        string urlBase = MCP.GetAppLinkByID("facebookShareCommitmentURL" + MCP.appType);
        if (urlBase != "NOT_SET_YET")
        {
            Application.OpenURL(GetShareCommitmentLinkForUser(urlBase));
        }
    }

    private string GetShareCommitmentLinkForUser(string urlBase)
    {
        string url = urlBase.Replace("ZING_NAME", MCP.userInfo.firstName).Replace("ZING_PERCENT", MCP.commitmentDone.ToString() + "%25");
        return url;
    }
}
