/*
 * Animates an Image's fill amount back and forth between 15% and 100%, pausing at each end, and
 * greys the image when a scene named Login_Screen is loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FillSpinner : MonoBehaviour
{
	private bool isFilling;

	private bool isChanging;

	private float changeTimer;

	private float fillSpeed = 100f;

	private float changeInterval = 0.5f;

	private float currentFill = 100f;

	private float fillMax = 100f;

	private float fillMin = 15f;

	private Image image;

	private void Start()
	{
		image = GetComponent<Image>();
		for (int i = 0; i < SceneManager.sceneCount; i++)
		{
			if (SceneManager.GetSceneAt(i).name == "Login_Screen")
			{
				GetComponent<Image>().color = ZingUpUtility.SetColorFromColorType(ZingUpUtility.ColorType.GreyDark);
			}
		}
	}

	private void Update()
	{
		// While changing, the fill stays still for 0.5 s and then the direction flips; for
		// example, shrinking from 100 to 15 at 100 per second takes 0.85 s before the pause.
		if (isChanging)
		{
			changeTimer += Time.deltaTime;
			if (changeTimer >= changeInterval)
			{
				isChanging = false;
				changeTimer = 0f;
				isFilling = !isFilling;
			}
		}
		else if (isFilling)
		{
			currentFill += fillSpeed * Time.deltaTime;
			if (currentFill >= fillMax)
			{
				isChanging = true;
			}
		}
		else
		{
			currentFill -= fillSpeed * Time.deltaTime;
			if (currentFill <= fillMin)
			{
				isChanging = true;
			}
		}
		image.fillAmount = currentFill / 100f;
	}
}
