/*
 * Controls one pooled enemy. Setup copies size, collider, sprite and placement from a reference
 * entry, picks a movement pattern by type, and randomises the direction and circle phase. While HP
 * is above zero, Update moves the enemy and keeps its draw order relative to a platform or the
 * player; the enemy goes back to the game through ResetEnemy once it is 500 units below the player
 * or two seconds after death. A bullet entering its trigger calls Hit, and reaching zero HP runs
 * DieTrigger, which turns the enemy into a falling, spinning physics body. Reset clears this state
 * so the object can be set up again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DoodleJumpEnemy : MonoBehaviour
{
    [Serializable]
    public class EnemyCollisionAndSpriteInfo
    {
        public EnemyType type;
        public Transform referenceTransform;
        public Sprite enemySprite;
        public Sprite enemyDeathSprite;

        /// <summary>
        /// Offset added to the enemy's local position in Setup. It must be set through
        /// SetPlacementPositionInfo before the entry is passed in.
        /// </summary>
        private Vector3 placementPositionInfo;

        public Vector3 GetPlacementPositionInfo()
        {
            return placementPositionInfo;
        }

        public void SetPlacementPositionInfo(Vector3 info)
        {
            placementPositionInfo = info;
        }
    }

    public enum EnemyMovementType
    {
        STATIC = 0,
        MOVING_SIDE_TO_SIDE = 1,
        MOVING_IN_A_CIRCLE = 2,
    }

    public enum EnemyType
    {
        NOTHING = 0,
        BOMB = 1,
        TROLL = 2,
        SPIDER = 3,
        WOLF = 4,
        WASP = 5,
        BIRD = 6,
        BAT = 7,
    }

    public EnemyType enemyType;

    public EnemyMovementType enemyMovementType;

    private DoodleJumpGame gameManager;

    /// <summary>
    /// Movement runs only while this is above zero. DieTrigger and Reset force it to zero.
    /// </summary>
    private int HP;

    /// <summary>
    /// +1 moves right and -1 moves left; the sign flips at the play area edges.
    /// </summary>
    private int direction;

    private float angleForCircle;

    private Vector3 startPositionForCircle;

    private float dieTimer;

    private Sprite enemyDeathSprite;

    private bool applyJumpOnCollision;

    private bool triggeredDeath;

    private Transform platformReferenceForSiblingIndex;

    /// <summary>
    /// With a null enemyInfo, only HP, movement type, direction and circle data change, and the
    /// switch uses the enemyType already on the component.
    /// </summary>
    public void Setup(DoodleJumpGame game, int hitPoints, EnemyCollisionAndSpriteInfo enemyInfo, Transform platformReference)
    {
        gameManager = game;
        HP = hitPoints;

        if (enemyInfo != null)
        {
            enemyType = enemyInfo.type;

            //Copy reference transform size.
            gameObject.GetComponent<RectTransform>().sizeDelta = enemyInfo.referenceTransform.GetComponent<RectTransform>().sizeDelta;
            // The placement offset is added to the object's current position, so that position
            // must be set before Setup.
            Vector3 placementPos = enemyInfo.GetPlacementPositionInfo();
            transform.localPosition = new Vector3(transform.localPosition.x + placementPos.x, transform.localPosition.y + placementPos.y, transform.localPosition.z);

            //Copy reference box collider.
            GetComponent<BoxCollider2D>().size = enemyInfo.referenceTransform.GetComponent<BoxCollider2D>().size;
            GetComponent<BoxCollider2D>().offset = enemyInfo.referenceTransform.GetComponent<BoxCollider2D>().offset;

            //Set image.
            GetComponent<Image>().sprite = enemyInfo.enemySprite;

            //Set Death Sprite.
            enemyDeathSprite = enemyInfo.enemyDeathSprite;

            platformReferenceForSiblingIndex = platformReference;
        }

        // Ground types stay still. Flying types circle with a 1-in-4 chance, since Range(0,4)
        // returns 0 to 3, and otherwise sweep side to side. NOTHING matches no case and keeps the
        // current movement type.
        switch (enemyType)
        {
            case EnemyType.BOMB:
            case EnemyType.TROLL:
            case EnemyType.SPIDER:
            case EnemyType.WOLF:
                enemyMovementType = EnemyMovementType.STATIC;
                break;
            case EnemyType.WASP:
            case EnemyType.BIRD:
            case EnemyType.BAT:
                if (UnityEngine.Random.Range(0, 4) == 0)
                {
                    enemyMovementType = EnemyMovementType.MOVING_IN_A_CIRCLE;
                }
                else
                {
                    enemyMovementType = EnemyMovementType.MOVING_SIDE_TO_SIDE;
                }
                break;
        }

        direction = 1;

        // Range(0, 2) returns 0 or 1, so the starting direction is +1 or -1 with even odds.
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            direction = direction * (-1);
        }

        // A whole number from 0 to 359, used as radians by Sin and Cos, so it only sets a random
        // starting phase.
        angleForCircle = UnityEngine.Random.Range(0, 360);
        // Captured after the placement offset, so the circle is centred on the final placed
        // position.
        startPositionForCircle = transform.localPosition;
    }

    public void Reset()
    {
        // Returns pooled state to defaults and undoes DieTrigger: a kinematic body with no
        // velocity, upright rotation and an enabled collider. Setup must run again before the
        // enemy moves.
        HP = 0;
        direction = 0;
        startPositionForCircle = Vector3.zero;
        angleForCircle = 0;
        dieTimer = 0;
        applyJumpOnCollision = false;
        triggeredDeath = false;
        enemyMovementType = EnemyMovementType.STATIC;
        transform.GetComponent<Rigidbody2D>().isKinematic = true;
        transform.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        transform.GetComponent<Rigidbody2D>().angularVelocity = 0f;
        transform.GetComponent<Rigidbody2D>().gravityScale = 1f;
        transform.localRotation = Quaternion.identity;
        transform.GetComponent<BoxCollider2D>().enabled = true;
    }

    private void Update()
    {
        if (gameManager != null && !gameManager.paused)
        {
            if (HP > 0)
            {
                if (platformReferenceForSiblingIndex != null)
                {
                    // Placing the enemy right after its platform in the UI hierarchy draws it just
                    // above that platform.
                    transform.SetSiblingIndex(platformReferenceForSiblingIndex.GetSiblingIndex() + 1);
                }

                if(enemyMovementType == EnemyMovementType.MOVING_SIDE_TO_SIDE)
                {
                    // Turns around within 10 units of either edge of a play area centred on x = 0.
                    // For example, with width 800 it flips at x > 390 when moving right or x <
                    // -390 when moving left.
                    if ((transform.localPosition.x > gameManager.GetPlayAreaRect().width / 2 - 10 &&
                    direction == 1) ||
                    (transform.localPosition.x < -gameManager.GetPlayAreaRect().width / 2 + 10 &&
                    direction == -1))
                    {
                        direction = direction * (-1);
                    }

                    if (direction > 0)
                    {
                        // Horizontal speed is 150 units per second. The vertical bob of 0.6 ×
                        // sin(3t) is added to the position each frame.
                        transform.localPosition = new Vector3(transform.localPosition.x + Time.smoothDeltaTime
                        * 150, transform.localPosition.y + 0.6f * Mathf.Sin(3 * Time.time), transform.localPosition.z);
                        // The sprite is mirrored while moving right and uses normal scale while
                        // moving left.
                        transform.localScale = new Vector3(-1, 1, 1);
                    }
                    else
                    {
                        transform.localPosition = new Vector3(transform.localPosition.x - Time.smoothDeltaTime
                        * 150, transform.localPosition.y + 0.6f * Mathf.Sin(3 * Time.time), transform.localPosition.z);
                        transform.localScale = Vector3.one;
                    }
                }
                else if(enemyMovementType == EnemyMovementType.MOVING_IN_A_CIRCLE)
                {
                    // Drawn just behind the player. The angle advances one radian per second
                    // around a circle of radius 125 about the start position. The position is set
                    // absolutely, so the circle does not drift.
                    transform.SetSiblingIndex(gameManager.player.transform.GetSiblingIndex() - 1);
                    angleForCircle += Time.deltaTime;
                    Vector2 pos = new Vector2(Mathf.Sin(angleForCircle), Mathf.Cos(angleForCircle)) * 125;
                    transform.localPosition = new Vector3(startPositionForCircle.x + pos.x, startPositionForCircle.y + pos.y, startPositionForCircle.z);
                }
            }

            // This runs even after death, so a falling enemy is also recycled once it is more than
            // 500 local units below the player.
            if (gameManager.player.transform.localPosition.y - transform.localPosition.y > 500)
            {
                if (gameManager.player.transform.localPosition.y > transform.localPosition.y)
                {
                    gameManager.ResetEnemy(transform);
                }
            }

            if (triggeredDeath)
            {
                // dieTimer counts down the two seconds set by DieTrigger. triggeredDeath is
                // cleared before the reset, so the handover happens once.
                if (dieTimer > 0)
                {
                    dieTimer = dieTimer - Time.smoothDeltaTime;
                }
                else
                {
                    triggeredDeath = false;
                    gameManager.ResetEnemy(transform);
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Bullets are recognised by object name, so a bullet must be named exactly "Bullet". It
        // goes back to the game before damage is applied.
        if (collision.transform.name == "Bullet")
        {
            gameManager.ResetBullet(collision.transform);

            Hit();
        }
    }

    public void Hit()
    {
        // Each hit removes one HP, and death happens only on reaching exactly zero. For example,
        // HP 2 needs two hits: the hit sound plays on the first and the death blast sound on the
        // second.
        HP--;

        if (HP == 0)
        {
            gameManager.PlayEnemyDeathLaserBlastSound();
            DieTrigger(false);
        }
        else
        {
            gameManager.PlayPlayerEnemyHitSound();
        }
    }

    public void DieTrigger(bool fromJump)
    {
        // Zeroing HP stops movement in Update. Disabling the collider stops further hits. The body
        // then becomes dynamic with gravity scale 25 and a torque, so it spins and drops until
        // dieTimer runs out.
        HP = 0;
        GetComponent<Image>().sprite = enemyDeathSprite;
        transform.GetComponent<BoxCollider2D>().enabled = false;
        transform.GetComponent<Rigidbody2D>().isKinematic = false;
        transform.GetComponent<Rigidbody2D>().gravityScale = 25f;
        transform.GetComponent<Rigidbody2D>().AddTorque(350f, ForceMode2D.Force);
        triggeredDeath = true;
        dieTimer = 2f;
    }

    public int GetHP()
    {
        return HP;
    }

    public bool ShouldApplyJumpOnCollision()
    {
        // The flag is only changed by the setter below and by Reset.
        return applyJumpOnCollision;
    }

    public void SetApplyJumpOnCollision(bool value)
    {
        applyJumpOnCollision = value;
    }
}
