/*
 * Starts MCP.GetServerMessage as a coroutine in Start and again in ResetServerText.
 * callbackSuccess shows the ServerMessagePanel child and puts the received text on it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ServerMessage : MonoBehaviour
{
    TextMeshProUGUI messageText;

	void Start ()
    {
        // The callback uses messageText, so this lookup has to run before the coroutine starts.
        messageText = transform.Find("ServerMessagePanel").Find("Server Message").GetComponent<TextMeshProUGUI>();
        StartCoroutine(MCP.GetServerMessage(callbackSuccess));
    }

    public void ResetServerText()
    {
        StartCoroutine(MCP.GetServerMessage(callbackSuccess));
    }

    private void callbackSuccess(string message)
    {
        transform.Find("ServerMessagePanel").gameObject.SetActive(true);
        messageText.text = message;
    }

}
