/*
 * Builds the climb one screen-high segment at a time and later swaps single platforms for variants
 * that carry springs, rockets, shields or enemies. SpawnScreenSegment picks a segment type and
 * pulls platforms from the game manager's pool. It stacks them up the segment through
 * GetRandomPositionForPlatform and SetUpPlatform, then post-processes the segment to add broken
 * partners, enemies and powerups. Every platform's type is stored in a dictionary keyed by its
 * unique name, and TransformPlatform, the post-processing passes and the Add...NearPlayer methods
 * read that dictionary to decide what a platform may become. The current segment type and three
 * segment counters persist between calls until ResetPlatformSegmentSystem clears them for a new
 * run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// gameManager must be assigned before any spawning, because nearly every method goes through it
/// for pooled objects, points, the canvas, the player and the prefabs.
/// </summary>
public class DoodleJumpPlatformSegmentSystem : MonoBehaviour 
{
    #region ENUMS

    /// <summary>
    /// Each value has its own name prefix and its own attachments in SetUpPlatform. The stored
    /// value is what later passes compare against when deciding whether a platform can take an
    /// enemy or a powerup.
    /// </summary>
    public enum PlatformType { NORMAL, NORMAL_WITH_SPRING, MOVING, MOVING_WITH_SPRING, NORMAL_WITH_ROCKET, MOVING_WITH_ROCKET, 
                               NORMAL_WITH_STATIC_ENEMY, BROKEN, BROKEN_WITH_ROCKET, DISAPPEAR, EXPLODE, NORMAL_WITH_SHIELD, 
                               MOVING_WITH_SHIELD, BROKEN_WITH_SHIELD, NORMAL_WITH_MOVING_ENEMY, MOVING_WITH_MOVING_ENEMY,
                               DISAPPEAR_BROKEN, DISAPPEAR_BROKEN_WITH_ROCKET, DISAPPEAR_BROKEN_WITH_SHIELD }

    /// <summary>
    /// Applied to every platform made in SpawnScreenSegment's first loop. Only NORMAL and
    /// NORMAL_MOVING_MIXED segments get broken partners, and DISAPPEAR and EXPLODE segments skip
    /// the enemy and powerup passes entirely.
    /// </summary>
    public enum SegmentType { NORMAL, MOVING, NORMAL_MOVING_MIXED, DISAPPEAR, EXPLODE }

    #endregion

    #region PUBLIC VARIABLES

    /// <summary>
    /// Source of pooled platforms and enemies, the current points, the game canvas, the player
    /// transform and the spring, rocket and shield prefabs.
    /// </summary>
    public DoodleJumpGame gameManager;

    /// <summary>
    /// Used for every type except BROKEN, BROKEN_WITH_ROCKET and BROKEN_WITH_SHIELD, and restored
    /// by ResetPlatformSprite.
    /// </summary>
    public Sprite platformNormal;
    public Sprite platformBroken;

    /// <summary>
    /// Passed with the platform type to DoodleJumpColourUnit.GetColor to tint each platform's
    /// Image.
    /// </summary>
    public List<DoodleJumpColourUnit.PlatformColourData> platformColours;

    /// <summary>
    /// Searched in list order by both GetReferenceFromEnemyType overloads; the first entry whose
    /// type matches is used, so a second entry for the same type is never reached.
    /// </summary>
    public List<DoodleJumpEnemy.EnemyCollisionAndSpriteInfo> collisionAndSpriteReferences;

    #endregion

    #region PRIVATE VARIABLES

    /// <summary>
    /// Maps each platform's generated name to its type. It is the only record of a platform's type
    /// that other methods read back, so every platform set up here must pass through
    /// AddPlatformTypeReference.
    /// </summary>
    private Dictionary<string, PlatformType> platformTypesReferences;
    /// <summary>
    /// Kept across calls so that consecutive segments share one type until SpawnScreenSegment
    /// decides to choose again.
    /// </summary>
    private SegmentType segmentTypeForSegmentBlock;

    /// <summary>
    /// -1 means no segment has yet received a powerup, which lets the first eligible segment
    /// qualify without a gap check.
    /// </summary>
    private int previousSegmentNumberThatContainsPowerup = -1;
    /// <summary>
    /// -1 means no segment has yet received an enemy; it is only updated when at least one enemy
    /// was actually placed.
    /// </summary>
    private int previousSegmentNumberThatContainsEnemies = -1;
    /// <summary>
    /// Written only by GetSegmentTypeForLevel, so it records the level at which the current segment
    /// type was drawn.
    /// </summary>
    private int previousSegmentWhenSegmentChoiceMade = -1;

    #endregion
    
    #region MAIN

    /// <summary>
    /// Returns the spacing counters to their no-history value and forgets all stored platform
    /// types. Clear needs the dictionary to exist already, which happens on the first
    /// AddPlatformTypeReference or RemovePlatformTypeReference call.
    /// </summary>
    public void ResetPlatformSegmentSystem()
    {
        segmentTypeForSegmentBlock = SegmentType.NORMAL;

        previousSegmentNumberThatContainsPowerup = -1;
        previousSegmentNumberThatContainsEnemies = -1;
        previousSegmentWhenSegmentChoiceMade = -1;

        platformTypesReferences.Clear();
    }

    #endregion

    #region PLATFORM SEGMENTS

    private Vector3 GetRandomPositionForPlatform(int segmentLevel, int platformCurrentSpawnCount, int numberOfPlatformsInSegment, Rect playArea)
    {
        // Both bounds are shifted by +10, so with a width of 600 the x value falls between -290
        // and 310.
        float randomXPosition = Random.Range((-(playArea.width / 2) + 10), (playArea.width / 2) + 10);
        float randomYPosition;

        randomYPosition = (segmentLevel * playArea.height);
        // Fraction of the way up the segment for this platform; the first of five platforms gets
        // 0.2 and the last gets 1, so platforms never sit exactly on the segment's lower edge.
        float segment = (platformCurrentSpawnCount + 1) / (float)numberOfPlatformsInSegment;

        // Interpolates between the bottom and top of this segment's band. With height 1000, level
        // 2 and five platforms, the band runs from 1500 to 2500 and the first platform lands at
        // 1500 + 0.2 * 1000 = 1700.
        randomYPosition = Mathf.Lerp((-(playArea.height / 2) + (segmentLevel * playArea.height)), ((playArea.height / 2 ) + randomYPosition), segment);

        return new Vector3(randomXPosition, randomYPosition, 0);
    }

    public void SpawnScreenSegment(int minNumberOfPlatforms, int maxNumberOfPlatforms, int segmentLevel, Rect playArea)
    {
        // A new type is drawn on the first call or once the level is at least two past the last
        // draw. A type drawn at level 3 is reused at level 4 and replaced at level 5.
        if (previousSegmentWhenSegmentChoiceMade == -1 || (segmentLevel - previousSegmentWhenSegmentChoiceMade) >= 2)
        {
            segmentTypeForSegmentBlock = GetSegmentTypeForLevel(gameManager.GetPoints(), segmentLevel);
        }

        List<Transform> platformsSpawnedInThatSegment = new List<Transform>();

        // The integer overload of Random.Range excludes its upper bound, so with 4 and 7 a segment
        // gets 4, 5 or 6 platforms; equal bounds give exactly that number.
        int numberOfPlatformsInSegment = Random.Range(minNumberOfPlatforms, maxNumberOfPlatforms);
        int platformCurrentSpawnCount = 0;
        int enemyNormalOrMovingSpawnCount = 0;
        int powerupSpawnCount = 0;
        // Drawn once per segment and used as the cap for the enemy pass below.
        int enemyMaxNumber = GetEnemyMaxNumber();

        // The count advances on every pass whether or not the pool supplied a platform, so the
        // loop always ends after numberOfPlatformsInSegment passes.
        while (platformCurrentSpawnCount != numberOfPlatformsInSegment)
        {
            bool criteriaIsMet = true;

            Vector3 platformPosition = GetRandomPositionForPlatform(segmentLevel, platformCurrentSpawnCount, numberOfPlatformsInSegment, playArea);

            if (criteriaIsMet)
            {
                Transform newPlatform = gameManager.GetPlatformFromPool();

                if (newPlatform != null)
                {
                    switch (segmentTypeForSegmentBlock)
                    {
                        case SegmentType.NORMAL:
                            PlatformType normalPlatformType = PlatformType.NORMAL;

                            // Springs only become possible above level 5; below that every
                            // platform in these segments stays plain.
                            if (segmentLevel > 5)
                            {
                                normalPlatformType = SolriVioUtility.ObjectRandomChance<PlatformType>(new PlatformType[] { PlatformType.NORMAL, PlatformType.NORMAL_WITH_SPRING }, new float[] { 80f, 10f });
                            }
                            SetUpPlatform(newPlatform, normalPlatformType, platformPosition, segmentLevel, DoodleJumpEnemy.EnemyType.NOTHING);
                            break;
                        case SegmentType.MOVING:
                            PlatformType movingPlatformType = PlatformType.MOVING;

                            if (segmentLevel > 5)
                            {
                                movingPlatformType = SolriVioUtility.ObjectRandomChance<PlatformType>(new PlatformType[] { PlatformType.MOVING, PlatformType.MOVING_WITH_SPRING }, new float[] { 80f, 10f });
                            }
                            SetUpPlatform(newPlatform, movingPlatformType, platformPosition, segmentLevel, DoodleJumpEnemy.EnemyType.NOTHING);
                            break;
                        case SegmentType.NORMAL_MOVING_MIXED:
                            // First chooses between normal and moving, then, above level 5, lets
                            // that branch turn into its spring variant using the same weights as
                            // the pure segments.
                            PlatformType mixedPlatformType = SolriVioUtility.ObjectRandomChance<PlatformType>(new PlatformType[] { PlatformType.NORMAL, PlatformType.MOVING }, new float[] { 60f, 40f });

                            if (mixedPlatformType == PlatformType.NORMAL)
                            {
                                if (segmentLevel > 5)
                                {
                                    mixedPlatformType = SolriVioUtility.ObjectRandomChance<PlatformType>(new PlatformType[] { PlatformType.NORMAL, PlatformType.NORMAL_WITH_SPRING }, new float[] { 80f, 10f });
                                }
                            }
                            else if (mixedPlatformType == PlatformType.MOVING)
                            {
                                if (segmentLevel > 5)
                                {
                                    mixedPlatformType = SolriVioUtility.ObjectRandomChance<PlatformType>(new PlatformType[] { PlatformType.MOVING, PlatformType.MOVING_WITH_SPRING }, new float[] { 80f, 10f });
                                }
                            }

                            SetUpPlatform(newPlatform, mixedPlatformType, platformPosition, segmentLevel, DoodleJumpEnemy.EnemyType.NOTHING);
                            break;
						case SegmentType.DISAPPEAR:
							SetUpPlatform(newPlatform, PlatformType.DISAPPEAR, platformPosition, segmentLevel, DoodleJumpEnemy.EnemyType.NOTHING);
							break;
                        case SegmentType.EXPLODE:
                            SetUpPlatform(newPlatform, PlatformType.EXPLODE, platformPosition, segmentLevel, DoodleJumpEnemy.EnemyType.NOTHING);
                            break;
                    }
                }
                else
                {
                    Debug.LogError("CAN'T SELECT PLATFORM FROM POOL");
                }

                // This list holds only platforms from this loop, and the broken, enemy and powerup
                // passes below all work from it.
                platformsSpawnedInThatSegment.Add(newPlatform);
                platformCurrentSpawnCount++;
            }
        }

        // ========== ADD BROKEN PLATFORMS TO REPLACE NORMAL PLATFORMS IN SEGMENT ===================

        if (segmentTypeForSegmentBlock == SegmentType.NORMAL || segmentTypeForSegmentBlock == SegmentType.NORMAL_MOVING_MIXED)
        {
            // Integer Random.Range again, so the maximum returned by the game manager is never
            // reached; a range of 0 to 3 adds 0, 1 or 2 partners.
            int brokenPlatformsSpawnNumber = Random.Range(gameManager.GetMinNumberAdditionalBrokenPlatformsInSegment(), gameManager.GetMaxNumberAdditionalBrokenPlatformsInSegment());
            List<Transform> alreadyPicked = new List<Transform>();

            for (int i = 0; i < brokenPlatformsSpawnNumber; i++)
            {
                // Each call returns a platform not yet in alreadyPicked, or null once every
                // distinct platform in the segment has been tried.
                Transform brokenPlatformQualifier = PickPlatformForBrokenProcess(platformsSpawnedInThatSegment, alreadyPicked);

                if (brokenPlatformQualifier != null)
                {
                    // Matches only the name prefix given to PlatformType.NORMAL, so spring and
                    // moving platforms are skipped even when picked.
                    if(brokenPlatformQualifier.name.Contains("NormalPlatform"))
                    {
                        Vector3 brokenPlatformPosition = Vector3.zero;

                        // The partner sits 300 units toward the horizontal centre at the same
                        // height: a platform at x = -200 gets a partner at 100, one at 250 gets
                        // one at -50.
                        if (brokenPlatformQualifier.localPosition.x < 0)
                        {
                            brokenPlatformPosition.x = brokenPlatformQualifier.localPosition.x + 300f;
                        }
                        else
                        {
                            brokenPlatformPosition.x = brokenPlatformQualifier.localPosition.x - 300f;
                        }

                        brokenPlatformPosition.y = brokenPlatformQualifier.localPosition.y;

                        Transform brokenPlatform = gameManager.GetPlatformFromPool();
                        PlatformType brokenPlatformType = PlatformType.BROKEN;

                        if (brokenPlatform != null)
                        {
                            // Above 30000 points the partner is BROKEN; at or below, it is
                            // DISAPPEAR_BROKEN.
                            if (gameManager.GetPoints() > 30000)
                            {
                                brokenPlatformType = PlatformType.BROKEN;
                            }
                            else
                            {
                                brokenPlatformType = PlatformType.DISAPPEAR_BROKEN;
                            }

                            // The partner is not added to platformsSpawnedInThatSegment, so the
                            // enemy and powerup passes below never see it.
                            SetUpPlatform(brokenPlatform, brokenPlatformType, brokenPlatformPosition, segmentLevel, DoodleJumpEnemy.EnemyType.NOTHING);
                        }
                        else
                        {
                            Debug.LogError("CAN'T SELECT BROKEN PLATFORM FROM POOL");
                        }
                    }
                }
            }
        }

        // ========= POST PROCESS SEGMENT TO ADD ENEMIES AND POWERUPS ===============

        if (segmentTypeForSegmentBlock == SegmentType.NORMAL || segmentTypeForSegmentBlock == SegmentType.NORMAL_MOVING_MIXED || segmentTypeForSegmentBlock == SegmentType.MOVING)
        {
            // Enemies start only above level 8, and then only when more than eight levels have
            // passed since the last enemy segment: after an enemy at level 12, level 21 is the
            // next that can qualify.
            if (segmentLevel > 8)
			{
				if ((segmentLevel - previousSegmentNumberThatContainsEnemies) > 8 || previousSegmentNumberThatContainsEnemies == -1)
				{
					Debug.Log("SEGMENT LEVEL: " + segmentLevel + ", PREVIOUS ENEMY SEGMENT: " + previousSegmentNumberThatContainsEnemies);

					List<Transform> enemyQualifiers = new List<Transform>();

					foreach (Transform platformInSegment in platformsSpawnedInThatSegment)
					{
						PlatformType platformType = GetPlatformTypeWithNameReference(platformInSegment.name);

						// Only plain normal and moving platforms can hold an enemy, so spring
						// platforms are left out here.
						if (platformType == PlatformType.NORMAL || platformType == PlatformType.MOVING)
						{
							enemyQualifiers.Add(platformInSegment);
						}
					}

					// At most ten tries. Each try removes the tried platform, so the loop also
					// ends when qualifiers run out or the per-segment cap from GetEnemyMaxNumber
					// is reached.
					for (int i = 0; i < 10; i++)
					{
						if (enemyQualifiers.Count == 0 || enemyNormalOrMovingSpawnCount >= enemyMaxNumber)
							break;

						int randomEnemyChoice = Random.Range(0, enemyQualifiers.Count);
						Transform qualifiedPlatform = enemyQualifiers[randomEnemyChoice];
						PlatformType platformType = GetPlatformTypeWithNameReference(qualifiedPlatform.name);

						// A platform that fails the spacing check is still removed below, so it is
						// not tried again in this segment.
						if (ValidPlacement(qualifiedPlatform.localPosition))
						{
							PlatformType enemyPlatformType = platformType;

							switch (platformType)
							{
								case PlatformType.NORMAL:
									// A normal platform that passes the check always gets an
									// enemy, static or moving.
									enemyPlatformType = SolriVioUtility.ObjectRandomChance<PlatformType>(new PlatformType[] { PlatformType.NORMAL_WITH_STATIC_ENEMY, PlatformType.NORMAL_WITH_MOVING_ENEMY }, new float[] { 40f, 60f });
									break;
								case PlatformType.MOVING:
									// A moving platform can get an enemy only above 50000 points,
									// and even then may keep its type, in which case nothing is
									// placed.
									if (gameManager.GetPoints() > 50000)
									{
										enemyPlatformType = SolriVioUtility.ObjectRandomChance<PlatformType>(new PlatformType[] { platformType, PlatformType.MOVING_WITH_MOVING_ENEMY }, new float[] { 60f, 40f });
									}
									break;
							}

							// Only a real change counts toward the cap and replaces the platform
							// through TransformPlatform.
							if (enemyPlatformType != platformType)
							{
								enemyNormalOrMovingSpawnCount++;
								TransformPlatform(qualifiedPlatform, enemyPlatformType, DoodleJumpEnemy.EnemyType.NOTHING);
							}
						}

						enemyQualifiers.Remove(qualifiedPlatform);
					}

					// The spacing counter moves only when an enemy was placed, so an empty attempt
					// lets the very next level try again.
					if (enemyNormalOrMovingSpawnCount > 0)
					{
						previousSegmentNumberThatContainsEnemies = segmentLevel;
						Debug.Log("ENEMY SEGMENT LEVEL: " + segmentLevel);
					}
				}
            }

            if (segmentLevel > 8)
            {
                // Same scheme as enemies with a shorter gap: after a powerup at level 12, level 19
                // is the next that can qualify.
                if ((segmentLevel - previousSegmentNumberThatContainsPowerup) > 6 || previousSegmentNumberThatContainsPowerup == -1)
				{
					Debug.Log("SEGMENT LEVEL: " + segmentLevel + ", PREVIOUS POWERUP SEGMENT: " + previousSegmentNumberThatContainsPowerup);

					List<Transform> powerupQualifiers = new List<Transform>();

					foreach (Transform platformInSegment in platformsSpawnedInThatSegment)
					{
						PlatformType platformType = GetPlatformTypeWithNameReference(platformInSegment.name);

						// Spring and broken types qualify, but since only first-loop platforms are
						// in the list, in practice only spring platforms match.
						if (platformType == PlatformType.NORMAL_WITH_SPRING || platformType == PlatformType.MOVING_WITH_SPRING || platformType == PlatformType.BROKEN || platformType == PlatformType.DISAPPEAR_BROKEN)
						{
							powerupQualifiers.Add(platformInSegment);
						}
					}

					for (int i = 0; i < 10; i++)
					{
						// The check on powerupSpawnCount stops the loop after the first powerup,
						// so a segment never holds more than one.
						if (powerupQualifiers.Count == 0 || powerupSpawnCount > 0)
							break;

						int randomPowerupChoice = Random.Range(0, powerupQualifiers.Count);
						Transform qualifiedPlatform = powerupQualifiers[randomPowerupChoice];
						PlatformType platformType = GetPlatformTypeWithNameReference(qualifiedPlatform.name);

						if (ValidPlacement(qualifiedPlatform.localPosition))
						{
							PlatformType powerupType = platformType;

							switch (platformType)
							{
								case PlatformType.NORMAL_WITH_SPRING:
									// Each option keeps the base type as its first choice, so most
									// tries leave the spring in place and use up one of the ten
									// attempts.
									powerupType = SolriVioUtility.ObjectRandomChance<PlatformType>(new PlatformType[] { platformType, PlatformType.NORMAL_WITH_ROCKET, PlatformType.NORMAL_WITH_SHIELD }, new float[] { 90f, 5f, 5f });
									break;
								case PlatformType.MOVING_WITH_SPRING:
									powerupType = SolriVioUtility.ObjectRandomChance<PlatformType>(new PlatformType[] { platformType, PlatformType.MOVING_WITH_ROCKET, PlatformType.MOVING_WITH_SHIELD }, new float[] { 90f, 5f, 5f });
									break;
								case PlatformType.BROKEN:
									powerupType = SolriVioUtility.ObjectRandomChance<PlatformType>(new PlatformType[] { platformType, PlatformType.BROKEN_WITH_ROCKET, PlatformType.BROKEN_WITH_SHIELD }, new float[] { 95f, 2.5f, 2.5f });
									break;
								case PlatformType.DISAPPEAR_BROKEN:
									powerupType = SolriVioUtility.ObjectRandomChance<PlatformType>(new PlatformType[] { platformType, PlatformType.DISAPPEAR_BROKEN_WITH_ROCKET, PlatformType.DISAPPEAR_BROKEN_WITH_SHIELD }, new float[] { 95f, 2.5f, 2.5f });
									break;
							}

							// Only a changed type counts and is applied by rebuilding the platform
							// through TransformPlatform.
							if (powerupType != platformType)
							{
								powerupSpawnCount++;
								TransformPlatform(qualifiedPlatform, powerupType, DoodleJumpEnemy.EnemyType.NOTHING);
							}
						}

						powerupQualifiers.Remove(qualifiedPlatform);
					}

					if (powerupSpawnCount > 0)
					{
						// As with enemies, the counter advances only when a powerup was actually
						// placed.
						previousSegmentNumberThatContainsPowerup = segmentLevel;
						Debug.Log("POWERUP SEGMENT LEVEL: " + segmentLevel);
					}
				}
			}
        }
    }

    /// <summary>
    /// Places, names, equips, records, colours and finally activates a pooled platform. Every path
    /// that creates or replaces a platform goes through here, which keeps the type dictionary and
    /// the visuals in step.
    /// </summary>
    public void SetUpPlatform(Transform platformToBeSetup, PlatformType platformToBeSetupType, 
                              Vector3 newPosition, int segmentLevel, DoodleJumpEnemy.EnemyType type = DoodleJumpEnemy.EnemyType.NOTHING)
    {
        // Putting the platform just ahead of the player among the canvas's children makes it draw
        // behind the player.
        platformToBeSetup.SetParent(gameManager.gameCanvas.transform);
        platformToBeSetup.SetSiblingIndex(gameManager.player.transform.GetSiblingIndex() - 1);
        platformToBeSetup.localPosition = newPosition;
        platformToBeSetup.localScale = Vector3.one;

        switch (platformToBeSetupType)
        {
            case PlatformType.NORMAL:
                // Names follow Prefix~Segment<level>~<guid>. TransformPlatform parses the level
                // from the second field, and the GUID keeps every name unique for the dictionary
                // key.
                platformToBeSetup.name = "NormalPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();
				break;
            case PlatformType.NORMAL_WITH_SPRING:
                platformToBeSetup.name = "SpringPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();
                // The spring is a fresh instance, not pooled, parented to the platform and placed
                // 40 units left or right at random, 20 up.
                Transform newSpring = (Transform)Instantiate(gameManager.springPrefab);
                newSpring.SetParent(platformToBeSetup);
                newSpring.transform.localPosition = new Vector3(Random.Range(0,2) == 0 ? 40 : -40, 20, 0);
                newSpring.localScale = Vector3.one;
                newSpring.name = "Spring";
				break;
            case PlatformType.MOVING:
                platformToBeSetup.name = "MovingPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();

                // Moving behaviour comes from a component added here and configured with the game
                // manager.
                DoodleJumpPlatformMover newPlatformMover = platformToBeSetup.gameObject.AddComponent<DoodleJumpPlatformMover>();
                newPlatformMover.Setup(gameManager);
				break;
            case PlatformType.MOVING_WITH_SPRING:
                platformToBeSetup.name = "MovingSpringPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();

                DoodleJumpPlatformMover newPlatformMover2 = platformToBeSetup.gameObject.AddComponent<DoodleJumpPlatformMover>();
                newPlatformMover2.Setup(gameManager);

                Transform newSpring2 = (Transform)Instantiate(gameManager.springPrefab);
                newSpring2.SetParent(platformToBeSetup);
                newSpring2.transform.localPosition = new Vector3(Random.Range(0, 2) == 0 ? 40 : -40, 20, 0);
                newSpring2.localScale = Vector3.one;
                newSpring2.name = "Spring";
				break;
            case PlatformType.NORMAL_WITH_ROCKET:
                platformToBeSetup.name = "RocketPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();

                SpawnRocket(platformToBeSetup);
                break;
            case PlatformType.MOVING_WITH_ROCKET:
                platformToBeSetup.name = "MovingRocketPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();

                DoodleJumpPlatformMover newPlatformMover3 = platformToBeSetup.gameObject.AddComponent<DoodleJumpPlatformMover>();
                newPlatformMover3.Setup(gameManager);

                SpawnRocket(platformToBeSetup);
                break;
            case PlatformType.NORMAL_WITH_STATIC_ENEMY:
                platformToBeSetup.name = "EnemyPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();

                SpawnStaticEnemy(platformToBeSetup, type);
                break;
            case PlatformType.NORMAL_WITH_MOVING_ENEMY:
                platformToBeSetup.name = "MovingEnemyPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();

                // The moving enemy starts at the platform's own position and keeps a reference to
                // the platform.
                SpawnMovingEnemy(newPosition, platformToBeSetup, type);
                break;
            case PlatformType.MOVING_WITH_MOVING_ENEMY:
                platformToBeSetup.name = "MovingEnemyMovingPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();
                DoodleJumpPlatformMover newPlatformMover4 = platformToBeSetup.gameObject.AddComponent<DoodleJumpPlatformMover>();
                newPlatformMover4.Setup(gameManager);

                SpawnMovingEnemy(newPosition, platformToBeSetup, type);
                break;
            case PlatformType.BROKEN:
                platformToBeSetup.name = "BrokenPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();
                break;
            case PlatformType.BROKEN_WITH_ROCKET:
                platformToBeSetup.name = "BrokenWithRocketPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();

                SpawnRocket(platformToBeSetup);
                break;
            case PlatformType.DISAPPEAR:
                platformToBeSetup.name = "DisappearPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();
                break;
            case PlatformType.EXPLODE:
                platformToBeSetup.name = "ExplodePlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();
                // add script component
                DoodleJumpPlatformExploder newPlatformExploder = platformToBeSetup.gameObject.AddComponent<DoodleJumpPlatformExploder>();
                newPlatformExploder.Setup(gameManager);
                break;
            case PlatformType.NORMAL_WITH_SHIELD:
                platformToBeSetup.name = "ShieldPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();

                SpawnShield(platformToBeSetup);
                break;
            case PlatformType.MOVING_WITH_SHIELD:
                platformToBeSetup.name = "MovingShieldPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();

                DoodleJumpPlatformMover newPlatformMover5 = platformToBeSetup.gameObject.AddComponent<DoodleJumpPlatformMover>();
                newPlatformMover5.Setup(gameManager);

                SpawnShield(platformToBeSetup);
                break;
            case PlatformType.BROKEN_WITH_SHIELD:
                platformToBeSetup.name = "BrokenWithShieldPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();

                SpawnShield(platformToBeSetup);
                break;
            case PlatformType.DISAPPEAR_BROKEN_WITH_ROCKET:
                platformToBeSetup.name = "DisappearWithRocketPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();

                SpawnRocket(platformToBeSetup);
                break;
            case PlatformType.DISAPPEAR_BROKEN_WITH_SHIELD:
                platformToBeSetup.name = "DisappearWithRocketPlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();

                SpawnShield(platformToBeSetup);
                break;
            case PlatformType.DISAPPEAR_BROKEN:
                platformToBeSetup.name = "DisappearBrokenTypePlatform~Segment" + segmentLevel.ToString() + "~" + System.Guid.NewGuid().ToString();
                break;
        }

        // These steps run for every type, after the type-specific setup, so the stored type,
        // colour and sprite always match the type requested.
        AddPlatformTypeReference(platformToBeSetup.name, platformToBeSetupType);
        ColourPlatform(platformToBeSetup, DoodleJumpColourUnit.GetColor(platformToBeSetupType, platformColours, 1f));
        ApplyPlatformSprite(platformToBeSetup, platformToBeSetupType);
        platformToBeSetup.gameObject.SetActive(true);
    }

    private void TransformPlatform(Transform platformToTransform, PlatformType newPlatformType, DoodleJumpEnemy.EnemyType enemyType = DoodleJumpEnemy.EnemyType.NOTHING)
    {
        Vector3 platformPosition = platformToTransform.localPosition;
        // The level is read back from the name: "NormalPlatform~Segment12~..." splits to
        // "Segment12", which becomes 12.
        int segmentLevel = int.Parse(platformToTransform.name.Split('~')[1].Replace("Segment", string.Empty));

        // Position and level are read before the old platform is handed back, and the replacement
        // is then built from scratch at the same spot with the same level.
        gameManager.ResetPlatform(platformToTransform);

        Transform toBeTransformedPlatform = gameManager.GetPlatformFromPool();

        // With NOTHING the enemy argument is left at its default, which lets the spawn methods
        // pick a random enemy from their group.
        if(enemyType == DoodleJumpEnemy.EnemyType.NOTHING)
        {
            SetUpPlatform(toBeTransformedPlatform, newPlatformType, platformPosition, segmentLevel);
        }
        else
        {
            SetUpPlatform(toBeTransformedPlatform, newPlatformType, platformPosition, segmentLevel, enemyType);
        }
    }

    private bool ValidPlacement(Vector3 platformPosition)
    {
        // Counts used platforms within 25 units, measured in 2D, whose y is at or above the given
        // position.
        int placementIndex = 0;

        foreach (Transform usedPlatform in gameManager.GetUsedPlatforms())
        {
            if (Vector2.Distance(usedPlatform.localPosition, platformPosition) < 25f)
            {
                if(usedPlatform.localPosition.y >= platformPosition.y)
                {
                    placementIndex++;
                }
            }
        }

        // True only when that count is exactly one; a used platform at exactly this position
        // counts, since its distance is 0 and its y equal.
        return (placementIndex == 1);
    }

    public void ColourPlatform(Transform platformToBeColoured, Color colour)
    {
        // Needs a UnityEngine.UI.Image on the platform; without one GetComponent returns null and
        // the assignment throws.
        platformToBeColoured.GetComponent<UnityEngine.UI.Image>().color = colour;
    }

    public void ApplyPlatformSprite(Transform platformThatNeedsSprite, PlatformType type)
    {
        Sprite newSprite = platformNormal;

        // The disappearing broken variants keep the normal sprite; only these three types show the
        // broken one.
        if (type == PlatformType.BROKEN || type == PlatformType.BROKEN_WITH_ROCKET || type == PlatformType.BROKEN_WITH_SHIELD)
        {
            newSprite = platformBroken;
        }

        platformThatNeedsSprite.GetComponent<UnityEngine.UI.Image>().sprite = newSprite;
    }

    public void ResetPlatformSprite(Transform platformToBeReset)
    {
        // Puts back the sprite ApplyPlatformSprite uses for non-broken types.
        platformToBeReset.GetComponent<UnityEngine.UI.Image>().sprite = platformNormal;
    }

    private Transform PickPlatformForBrokenProcess(List<Transform> platformsSpawnedInThatSegment, List<Transform> alreadyPicked)
    {
        Transform pickedQualifier = null;

        bool pickStatus = false;

        bool noMorePick = false;

        // Keeps drawing at random until it finds an unpicked platform or everything has been
        // picked.
        while(!pickStatus && !noMorePick)
        {
            // Compares against distinct entries, so repeated references in the list cannot stop
            // the loop ending. An empty list returns null at once.
            if (alreadyPicked.Count == platformsSpawnedInThatSegment.Distinct().Count())
            {
                noMorePick = true;
            }
            else
            {
                // Draws may repeat already picked platforms; those draws are simply retried.
                Transform potentialBroken = platformsSpawnedInThatSegment[Random.Range(0, platformsSpawnedInThatSegment.Count)];

                if (!alreadyPicked.Contains(potentialBroken))
                {
                    pickStatus = true;
                    pickedQualifier = potentialBroken;
                    alreadyPicked.Add(pickedQualifier);
                }
            }
        }

        return pickedQualifier;
    }

    /// <summary>
    /// The enemy is placed at the platform and given the platform reference through Setup, but ends
    /// up parented beside the player rather than under the platform.
    /// </summary>
    public void SpawnStaticEnemy(Transform onPlatform, DoodleJumpEnemy.EnemyType enemyType)
    {
        Transform enemySpawn = gameManager.GetEnemyFromPool();

        if(enemySpawn != null)
        {
            // Parenting to the platform with a zero local position puts the enemy on the platform.
            // The second SetParent keeps that world position, which is the default for
            // Transform.SetParent.
            enemySpawn.SetParent(onPlatform);
            enemySpawn.transform.localPosition = new Vector3(0, 0, 0);
            enemySpawn.SetParent(gameManager.player.transform.parent);
            enemySpawn.localScale = Vector3.one;
            enemySpawn.name = "NormalEnemy";

            // NOTHING means a random static enemy: spider, troll or wolf.
            if (enemyType == DoodleJumpEnemy.EnemyType.NOTHING)
            {
                enemySpawn.GetComponent<DoodleJumpEnemy>().Setup(gameManager, 1, GetReferenceFromEnemyType(false), onPlatform);
            }
            else
            {
                enemySpawn.GetComponent<DoodleJumpEnemy>().Setup(gameManager, 1, GetReferenceFromEnemyType(enemyType), onPlatform);
            }

            enemySpawn.gameObject.SetActive(true);
        }
        else
        {
            Debug.LogError("CAN'T SELECT ENEMY FROM POOL");
        }
    }

    public void SpawnMovingEnemy(Vector3 startingEnemyPosition, Transform platformReference, DoodleJumpEnemy.EnemyType enemyType)
    {
        Transform enemySpawn = gameManager.GetEnemyFromPool();

        if (enemySpawn != null)
        {
            // Here the given position is applied as a local position in the player's parent's
            // space, with no platform parenting step.
            enemySpawn.SetParent(gameManager.player.transform.parent);
            enemySpawn.transform.localPosition = new Vector3(startingEnemyPosition.x, startingEnemyPosition.y, startingEnemyPosition.z);
            enemySpawn.localScale = Vector3.one;
            enemySpawn.name = "MovingEnemy";

            // NOTHING means a random moving enemy: wasp, bird or bat.
            if (enemyType == DoodleJumpEnemy.EnemyType.NOTHING)
            {
                enemySpawn.GetComponent<DoodleJumpEnemy>().Setup(gameManager, 1, GetReferenceFromEnemyType(true), platformReference);
            }
            else
            {
                enemySpawn.GetComponent<DoodleJumpEnemy>().Setup(gameManager, 1, GetReferenceFromEnemyType(enemyType), platformReference);
            }

            enemySpawn.gameObject.SetActive(true);
        }
        else
        {
            Debug.LogError("CAN'T SELECT PLATFORM FROM POOL");
        }
    } 

    public void SpawnRocket(Transform platformToBePlacedOn)
    {
        // Each rocket is a new instance, placed 70 units above the platform's origin as its child.
        Transform newRocket = (Transform)Instantiate(gameManager.rocketPrefab);
        newRocket.SetParent(platformToBePlacedOn);
        newRocket.transform.localPosition = new Vector3(0, 70, 0);
        newRocket.localScale = Vector3.one;
        newRocket.name = "Rocket";
    } 

    public void SpawnShield(Transform platformToBePlacedOn)
    {
        // Each shield is a new instance, placed 60 units above the platform's origin as its child.
        Transform newShield = (Transform)Instantiate(gameManager.shieldPrefab);
        newShield.SetParent(platformToBePlacedOn);
        newShield.transform.localPosition = new Vector3(0, 60, 0);
        newShield.localScale = Vector3.one;
        newShield.name = "Shield";
    } 

    public DoodleJumpEnemy.EnemyCollisionAndSpriteInfo GetReferenceFromEnemyType(bool moving)
    {
        // BOMB is only a starting value; both branches overwrite it.
        DoodleJumpEnemy.EnemyType enemyType = DoodleJumpEnemy.EnemyType.BOMB;

        if(!moving)
        {
            enemyType = SolriVioUtility.ObjectRandomChance<DoodleJumpEnemy.EnemyType>(new DoodleJumpEnemy.EnemyType[] { DoodleJumpEnemy.EnemyType.SPIDER, DoodleJumpEnemy.EnemyType.TROLL, DoodleJumpEnemy.EnemyType.WOLF }, new float[] { 33.3f, 33.3f, 33.4f });
        }
        else
        {
            enemyType = SolriVioUtility.ObjectRandomChance<DoodleJumpEnemy.EnemyType>(new DoodleJumpEnemy.EnemyType[] { DoodleJumpEnemy.EnemyType.WASP, DoodleJumpEnemy.EnemyType.BIRD, DoodleJumpEnemy.EnemyType.BAT }, new float[] { 33.3f, 33.3f, 33.4f });
        }

        DoodleJumpEnemy.EnemyCollisionAndSpriteInfo reference = null;

        // Besides returning the first matching entry, this records the entry's reference transform
        // position on it. The result is null if no entry has the chosen type.
        foreach (DoodleJumpEnemy.EnemyCollisionAndSpriteInfo info in collisionAndSpriteReferences)
        {
            if (info.type == enemyType)
            {
                reference = info;
                info.SetPlacementPositionInfo(info.referenceTransform.localPosition);
                break;
            }
        }

        return reference;
    }

    /// <summary>
    /// Same lookup for a caller-chosen type, also refreshing placement info and returning null when
    /// nothing matches.
    /// </summary>
    public DoodleJumpEnemy.EnemyCollisionAndSpriteInfo GetReferenceFromEnemyType(DoodleJumpEnemy.EnemyType enemyType)
    {
        DoodleJumpEnemy.EnemyCollisionAndSpriteInfo reference = null;

        foreach (DoodleJumpEnemy.EnemyCollisionAndSpriteInfo info in collisionAndSpriteReferences)
        {
            if (info.type == enemyType)
            {
                reference = info;
                info.SetPlacementPositionInfo(info.referenceTransform.localPosition);
                break;
            }
        }

        return reference;
    }

    private int GetEnemyMaxNumber()
    {
        // Above 30000 points a segment may hold two enemies, with weights 75 for one and 25 for
        // two; otherwise the cap is always one.
        if (gameManager.GetPoints() > 30000)
        {
            return SolriVioUtility.ObjectRandomChance<int>(new int[] { 1,2 }, new float[] { 75f, 25f });
        }

        return 1;
    }

    public void AddEnemyNearPlayer(DoodleJumpEnemy.EnemyType enemyType)
    {
        Transform pickedPlatform = null;

        // The type only selects the group. NOTHING is passed on, so the spawned enemy is a random
        // member of the static or moving group, not necessarily the requested one.
        if (enemyType == DoodleJumpEnemy.EnemyType.TROLL || enemyType == DoodleJumpEnemy.EnemyType.SPIDER || enemyType == DoodleJumpEnemy.EnemyType.WOLF)
        {
            // Static enemies need a plain normal platform; the game manager is asked for one of
            // that type with 800 as the distance.
            pickedPlatform = gameManager.GetPlatformNearAbovePlayerWithDistance(new PlatformType[] { PlatformType.NORMAL }, 800f);

            if (pickedPlatform != null)
            {
                TransformPlatform(pickedPlatform, PlatformType.NORMAL_WITH_STATIC_ENEMY, DoodleJumpEnemy.EnemyType.NOTHING);
            }
        }
        else
        {
            pickedPlatform = gameManager.GetPlatformNearAbovePlayerWithDistance(new PlatformType[] { PlatformType.NORMAL, PlatformType.MOVING }, 800f);

            if (pickedPlatform != null)
            {
                // The new type keeps the platform's movement: normal becomes normal with a moving
                // enemy, moving becomes moving with a moving enemy.
                switch (GetPlatformTypeWithNameReference(pickedPlatform.name))
                {
                    case PlatformType.NORMAL:
                        TransformPlatform(pickedPlatform, PlatformType.NORMAL_WITH_MOVING_ENEMY, DoodleJumpEnemy.EnemyType.NOTHING);
                        break;
                    case PlatformType.MOVING:
                        TransformPlatform(pickedPlatform, PlatformType.MOVING_WITH_MOVING_ENEMY, DoodleJumpEnemy.EnemyType.NOTHING);
                        break;
                }
            }
        }
    }

    public void AddRocketNearPlayer()
    {
        // Any of these six types can take a rocket. If none is found within 800, nothing happens.
        Transform pickedPlatform = gameManager.GetPlatformNearAbovePlayerWithDistance(new PlatformType[] { PlatformType.NORMAL, PlatformType.NORMAL_WITH_SPRING, PlatformType.MOVING, PlatformType.MOVING_WITH_SPRING, PlatformType.BROKEN, PlatformType.DISAPPEAR_BROKEN }, 800f);

        if (pickedPlatform != null)
        {
            PlatformType takenPlatformType = GetPlatformTypeWithNameReference(pickedPlatform.name);

            switch(takenPlatformType)
            {
                case PlatformType.NORMAL:
                case PlatformType.NORMAL_WITH_SPRING:
                    // The replacement is built without a spring, so a spring platform loses its
                    // spring when it gains the rocket.
                    TransformPlatform(pickedPlatform, PlatformType.NORMAL_WITH_ROCKET, DoodleJumpEnemy.EnemyType.NOTHING);
                    break;
                case PlatformType.MOVING:
                case PlatformType.MOVING_WITH_SPRING:
                    TransformPlatform(pickedPlatform, PlatformType.MOVING_WITH_ROCKET, DoodleJumpEnemy.EnemyType.NOTHING);
                    break;
                case PlatformType.BROKEN:
                    TransformPlatform(pickedPlatform, PlatformType.BROKEN_WITH_ROCKET, DoodleJumpEnemy.EnemyType.NOTHING);
                    break;
                case PlatformType.DISAPPEAR_BROKEN:
                    TransformPlatform(pickedPlatform, PlatformType.DISAPPEAR_BROKEN_WITH_ROCKET, DoodleJumpEnemy.EnemyType.NOTHING);
                    break;
            }
        }
    }

    public void AddShieldNearPlayer()
    {
        Transform pickedPlatform = gameManager.GetPlatformNearAbovePlayerWithDistance(new PlatformType[] { PlatformType.NORMAL, PlatformType.NORMAL_WITH_SPRING, PlatformType.MOVING, PlatformType.MOVING_WITH_SPRING, PlatformType.BROKEN, PlatformType.DISAPPEAR_BROKEN }, 800f);

        if (pickedPlatform != null)
        {
            PlatformType takenPlatformType = GetPlatformTypeWithNameReference(pickedPlatform.name);

            switch (takenPlatformType)
            {
                case PlatformType.NORMAL:
                case PlatformType.NORMAL_WITH_SPRING:
                    // As with rockets, the spring is dropped and movement or broken state is kept
                    // in the new shield type.
                    TransformPlatform(pickedPlatform, PlatformType.NORMAL_WITH_SHIELD, DoodleJumpEnemy.EnemyType.NOTHING);
                    break;
                case PlatformType.MOVING:
                case PlatformType.MOVING_WITH_SPRING:
                    TransformPlatform(pickedPlatform, PlatformType.MOVING_WITH_SHIELD, DoodleJumpEnemy.EnemyType.NOTHING);
                    break;
                case PlatformType.BROKEN:
                    TransformPlatform(pickedPlatform, PlatformType.BROKEN_WITH_SHIELD, DoodleJumpEnemy.EnemyType.NOTHING);
                    break;
                case PlatformType.DISAPPEAR_BROKEN:
                    TransformPlatform(pickedPlatform, PlatformType.DISAPPEAR_BROKEN_WITH_SHIELD, DoodleJumpEnemy.EnemyType.NOTHING);
                    break;
            }
        }
    }


    #endregion

    public void AddPlatformTypeReference(string name, PlatformType type)
    {
        // The dictionary is created on first use here and in RemovePlatformTypeReference.
        if (platformTypesReferences == null)
            platformTypesReferences = new Dictionary<string, PlatformType>();

        // Dictionary.Add throws on a key already present, so names must be unique; the GUID in
        // every generated name provides that.
        platformTypesReferences.Add(name, type);
    }

    public void RemovePlatformTypeReference(string name)
    {
        if (platformTypesReferences == null)
            platformTypesReferences = new Dictionary<string, PlatformType>();

        // Removing a name that was never added does nothing.
        platformTypesReferences.Remove(name);
    }

    public PlatformType GetPlatformTypeWithNameReference(string nameReference)
    {
        PlatformType platformType = PlatformType.NORMAL;

        // The indexer throws KeyNotFoundException for a name that was never recorded, so the
        // NORMAL starting value is never what an unknown name yields.
        platformType = platformTypesReferences[nameReference];

        return platformType;
    }

    // ======================================= LOGIC ASSOCIATED PLATFORM TYPES ======================================

    private SegmentType GetSegmentTypeForLevel(int gamePoints, int segmentLevel)
    {
        // Recording the level here is what makes SpawnScreenSegment keep this type for the
        // following level before drawing again.
        previousSegmentWhenSegmentChoiceMade = segmentLevel;

        // Points are split into bands, below 3000, 3000 to 10000, then steps of 10000 up to 80000
        // and above. Each band passes its own weights for the five segment types, with moving,
        // disappear and explode weights rising at higher points.
        if(gamePoints >= 0 && gamePoints < 3000)
        {
            return SegmentType.NORMAL;
        }
        else if (gamePoints >= 3000 && gamePoints < 10000)
        {
            // At this band disappear and explode segments carry weight 0 and are never offered.
            return SolriVioUtility.ObjectRandomChance<SegmentType>(new SegmentType[] { SegmentType.NORMAL, SegmentType.NORMAL_MOVING_MIXED, SegmentType.MOVING, SegmentType.DISAPPEAR, SegmentType.EXPLODE }, new float[] { 60, 30f, 10f, 0, 0 });
        }
        else if (gamePoints >= 10000 && gamePoints < 20000)
        {
            return SolriVioUtility.ObjectRandomChance<SegmentType>(new SegmentType[] { SegmentType.NORMAL, SegmentType.NORMAL_MOVING_MIXED, SegmentType.MOVING, SegmentType.DISAPPEAR, SegmentType.EXPLODE }, new float[] { 40f, 20f, 35f, 5f, 0f });
        }
        else if (gamePoints >= 20000 && gamePoints < 30000)
        {
            return SolriVioUtility.ObjectRandomChance<SegmentType>(new SegmentType[] { SegmentType.NORMAL, SegmentType.NORMAL_MOVING_MIXED, SegmentType.MOVING, SegmentType.DISAPPEAR, SegmentType.EXPLODE }, new float[] { 40f, 20f, 30f, 10f, 0f });
        }
        else if (gamePoints >= 30000 && gamePoints < 40000)
        {
            return SolriVioUtility.ObjectRandomChance<SegmentType> (new SegmentType[] { SegmentType.NORMAL, SegmentType.NORMAL_MOVING_MIXED, SegmentType.MOVING, SegmentType.DISAPPEAR, SegmentType.EXPLODE }, new float[] { 25f, 15f, 45f, 10f, 5f });
        }
        else if (gamePoints >= 40000 && gamePoints < 50000)
        {
            return SolriVioUtility.ObjectRandomChance<SegmentType>(new SegmentType[] { SegmentType.NORMAL, SegmentType.NORMAL_MOVING_MIXED, SegmentType.MOVING, SegmentType.DISAPPEAR, SegmentType.EXPLODE }, new float[] { 10f, 10f, 55f, 15f, 10f });
        }
        else if (gamePoints >= 50000 && gamePoints < 60000)
        {
            return SolriVioUtility.ObjectRandomChance<SegmentType>(new SegmentType[] { SegmentType.NORMAL, SegmentType.NORMAL_MOVING_MIXED, SegmentType.MOVING, SegmentType.DISAPPEAR, SegmentType.EXPLODE }, new float[] { 10f, 0f, 50f, 20f, 20f });
        }
        else if (gamePoints >= 60000 && gamePoints < 70000)
        {
            return SolriVioUtility.ObjectRandomChance<SegmentType>(new SegmentType[] { SegmentType.NORMAL, SegmentType.NORMAL_MOVING_MIXED, SegmentType.MOVING, SegmentType.DISAPPEAR, SegmentType.EXPLODE }, new float[] { 5f, 5f, 60f, 20f, 20f });
        }
        else if (gamePoints >= 70000 && gamePoints < 80000)
        {
            return SolriVioUtility.ObjectRandomChance<SegmentType>(new SegmentType[] { SegmentType.NORMAL, SegmentType.NORMAL_MOVING_MIXED, SegmentType.MOVING, SegmentType.DISAPPEAR, SegmentType.EXPLODE }, new float[] { 5f, 0f, 45f, 25f, 25f });
        }
        else if (gamePoints >= 80000)
        {
            return SolriVioUtility.ObjectRandomChance<SegmentType>(new SegmentType[] { SegmentType.NORMAL, SegmentType.NORMAL_MOVING_MIXED, SegmentType.MOVING, SegmentType.DISAPPEAR, SegmentType.EXPLODE }, new float[] { 10, 5f, 45f, 20f, 20f });
        }

        // Reached only for negative points, which get plain normal segments.
        return SegmentType.NORMAL;
    }
}
