/*
 * Holds inspector references to a title label, dropdown and input field.
 */
using TMPro;
using UnityEngine;

public class GoalPanel : MonoBehaviour
{
	public TextMeshProUGUI title;

	public TMP_Dropdown dropdown;

	public TMP_InputField inputField;

	private void Start()
	{
	}
}
