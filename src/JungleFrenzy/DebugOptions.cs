/*
 * Provides a debug panel for tuning live values on GameManager, GenerateLevel, PlayerController
 * and the static ChanceToDisable. Update copies every value into its label each frame, so a change
 * appears on the next frame. Button-driven methods add _value × step and clamp the result to a
 * fixed range, while slider-driven ones copy the slider value directly. ToggleDebugOptions pauses
 * the game and freezes animations while the panel is open.
 */
using UnityEngine;

using UnityEngine.UI;
using TMPro;
namespace JungleFrenzy
{
	public class DebugOptions : MonoBehaviour
	{
		public GameManager				manager;
		public GenerateLevel			genLevel;
		public PlayerController			player;

		public GameObject				debugPanel;
		public GameObject				debugKeysPanel;

		public Toggle					invincibilityToggle;
		public Slider					catchUpPosSlider;
		public Slider					showFlowerChanceSlider;
		public Toggle					forceSegmentToggle;
		public Slider					forceSegmentNumberSlider;

		public TextMeshProUGUI			maxLivesLabel;
		public TextMeshProUGUI			distBetweenSignsLabel;
		public TextMeshProUGUI			pointsPerPickupLabel;
		public TextMeshProUGUI			minMoveSpeedLabel;
		public TextMeshProUGUI			maxMoveSpeedLabel;
		public TextMeshProUGUI			speedIncreaseAmountLabel;
		public TextMeshProUGUI			distVanityMultiplierLabel;
		public TextMeshProUGUI			jumpStrengthLabel;
		public TextMeshProUGUI			catchUpSpeedLabel;
		public TextMeshProUGUI			catchUpPosLabel;
		public TextMeshProUGUI			stopRunningDistLabel;
		public TextMeshProUGUI			showFlowerChanceLabel;
		public TextMeshProUGUI			forceSegmentNumberLabel;

		/// <summary>
		/// Mirrors the panel state and drives manager.paused.
		/// </summary>
		bool							debugOptionsOpen;

		/// <summary>
		/// Limits applied by the Modify methods below, each as step, minimum and maximum.
		/// </summary>
		const int minLives						= 1;
		const int maxLives						= 10;

		const float distanceBetweenSignsStep	= 100;
		const float minDistBetweenSigns			= 100;
		const float maxDistBetweenSigns			= 2000;

		const int pointsPerPickupStep			= 10;
		const int minPointsPerPickup			= 10;
		const int maxPointsPerPickup			= 1000;

		/// <summary>
		/// The minimum and maximum speeds are clamped separately, and neither method compares one
		/// with the other.
		/// </summary>
		const float minMoveSpeedStep			= 0.5f;
		const float minMinMoveSpeed				= 0.5f;
		const float maxMinMoveSpeed				= 20.0f;
		const float maxMoveSpeedStep			= 0.5f;

		const float minMaxMoveSpeed				= 0.5f;
		const float maxMaxMoveSpeed				= 20.0f;

		const float speedIncreaseAmountStep		= 0.05f;
		const float minSpeedIncreaseAmount		= 0.05f;
		const float maxSpeedIncreaseAmount		= 2.0f;

		const float distVanityMultiplierStep	= 1.0f;
		const float minDistVanityMultiplier		= 1.0f;
		const float maxDistVanityMultiplier		= 10.0f;

		const float jumpStrengthStep			= 10;
		const float minJumpStrength				= 50;
		const float maxJumpStrength				= 500;

		const float catchUpSpeedStep			= 0.1f;
		const float minCatchUpSpeed				= 0f;
		const float maxCatchUpSpeed				= 2f;

		const float stopRunningDistStep			= 0.25f;
		const float minStopRunningDist			= 0;
		const float maxStopRunningDist			= 10;

		void Update()
		{
			maxLivesLabel.text					= manager.maxLives.ToString();
			distBetweenSignsLabel.text			= genLevel.signpostDist.ToString();
			pointsPerPickupLabel.text			= player.pickupScore.ToString();
			minMoveSpeedLabel.text				= genLevel.minMoveSpeed.ToString();
			maxMoveSpeedLabel.text				= genLevel.maxMoveSpeed.ToString();
			speedIncreaseAmountLabel.text		= genLevel.xDistChangeMoveSpeed.ToString();
			distVanityMultiplierLabel.text		= manager.distToVanityMultiplier.ToString();
			jumpStrengthLabel.text				= player.jumpStrength.ToString();
			catchUpSpeedLabel.text				= player.catchUpSpeed.ToString();
			catchUpPosLabel.text				= player.catchUpXPos.ToString();
			stopRunningDistLabel.text			= player.rayDist.ToString();
			showFlowerChanceLabel.text			= ChanceToDisable.staticPercentToEnable.ToString();
			// The stored number is 0-based and shown 1-based, matching ModifyForceSegmentNumber's
			// minus 1.
			forceSegmentNumberLabel.text		= (genLevel.debugForceSegmentNumber + 1).ToString();

			// With the maximum set to the segment count, the top slider value maps to the last
			// prefab index.
			forceSegmentNumberSlider.maxValue = genLevel.platformSegmentPrefabs.Count;
		}

		public void ToggleDebugOptions()
		{
			debugOptionsOpen = !debugOptionsOpen;

			// Opening pauses the game, and each toggle below receives the opposite flag, so
			// animations stop while the panel is open.
			manager.paused = debugOptionsOpen;

			genLevel.ToggleObstacleMovement(!debugOptionsOpen);
			genLevel.ToggleCollectableAnims(!debugOptionsOpen);
			genLevel.ToggleWaterAnim(!debugOptionsOpen);
			genLevel.TogglePlayerVisualMovement(!debugOptionsOpen);
			genLevel.ToggleSignParticleMovement(!debugOptionsOpen);
			manager.ToggleBackgroundAnim(!debugOptionsOpen);

			debugPanel.SetActive(debugOptionsOpen);

			// The text is found by a fixed child-index path, so reordering the panel's children
			// changes which text gets it.
			debugPanel.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = manager.maxLives.ToString();
		}

		public void ModifyMaxLives(int _value)
		{
			// For example, a maximum of 10 plus 1 gives 11, which is clamped to 10.
			int newVal = manager.maxLives + _value;

			manager.maxLives = Mathf.Clamp(newVal, minLives, maxLives);
			// Current lives are refilled to the new maximum on every change.
			manager.lives = manager.maxLives;
		}

		public void ToggleInvincibility()
		{
			player.debugForceInvincible = invincibilityToggle.isOn;
		}

		public void ModifyDistanceBetweenSigns(int _value)
		{
			// For example, 1950 plus one step of 100 gives 2050, which is clamped to 2000.
			float newVal = genLevel.signpostDist + (_value * distanceBetweenSignsStep);

			genLevel.signpostDist = Mathf.Clamp(newVal, minDistBetweenSigns, maxDistBetweenSigns);
		}

		public void ModifyPointsPerPickup(int _value)
		{
			// For example, 20 plus -2 steps of 10 gives 0, which is clamped to 10.
			int newVal = player.pickupScore + (_value * pointsPerPickupStep);

			player.pickupScore = Mathf.Clamp(newVal, minPointsPerPickup, maxPointsPerPickup);
		}

		public void ModifyMinMoveSpeed(int _value)
		{
			float newVal = genLevel.minMoveSpeed + (_value * minMoveSpeedStep);

			genLevel.minMoveSpeed = Mathf.Clamp(newVal, minMinMoveSpeed, maxMinMoveSpeed);
		}

		public void ModifyMaxMoveSpeed(int _value)
		{
			float newVal = genLevel.maxMoveSpeed + (_value * maxMoveSpeedStep);

			genLevel.maxMoveSpeed = Mathf.Clamp(newVal, minMaxMoveSpeed, maxMaxMoveSpeed);
		}

		public void ModifySpeedIncreaseAmount(int _value)
		{
			float newVal = genLevel.xDistChangeMoveSpeed + (_value * speedIncreaseAmountStep);

			genLevel.xDistChangeMoveSpeed = Mathf.Clamp(newVal, minSpeedIncreaseAmount, maxSpeedIncreaseAmount);
		}

		public void ModifyDistVanityMultiplier(int _value)
		{
			float newVal = manager.distToVanityMultiplier + (_value * distVanityMultiplierStep);

			manager.distToVanityMultiplier = Mathf.Clamp(newVal, minDistVanityMultiplier, maxDistVanityMultiplier);
		}

		public void ModifyJumpStrength(int _value)
		{
			float newVal = player.jumpStrength + (_value * jumpStrengthStep);

			player.jumpStrength = Mathf.Clamp(newVal, minJumpStrength, maxJumpStrength);
		}

		public void ModifyCatchUpSpeed(int _value)
		{
			float newVal = player.catchUpSpeed + (_value * catchUpSpeedStep);

			player.catchUpSpeed = Mathf.Clamp(newVal, minCatchUpSpeed, maxCatchUpSpeed);
		}

		public void ModifyCatchUpPosition()
		{
			// Slider values are copied without clamping, so the slider's own range is the only
			// limit.
			player.catchUpXPos = catchUpPosSlider.value;
		}

		public void ModifyStopRunningDist(int _value)
		{
			float newVal = player.rayDist + (_value * stopRunningDistStep);

			// For example, 0.25 with -2 steps of 0.25 gives -0.25, which is clamped to 0.
			player.rayDist = Mathf.Clamp(newVal, minStopRunningDist, maxStopRunningDist);
		}

		public void ModifyShowFlowerChance()
		{
			ChanceToDisable.staticPercentToEnable = showFlowerChanceSlider.value;
		}

		public void ToggleForceSegment()
		{
			genLevel.debugForceSegment = forceSegmentToggle.isOn;
		}

		public void ModifyForceSegmentNumber()
		{
			// The cast truncates the slider value before 1 is subtracted, so a value of 3 selects
			// index 2.
			genLevel.debugForceSegmentNumber = (int)forceSegmentNumberSlider.value - 1;
		}

		public void ToggleDebugKeysPanel(bool _enabled)
		{
			debugKeysPanel.SetActive(_enabled);
		}
	}
}
