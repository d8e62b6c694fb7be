using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-type movement and firing for enemies; movement is applied through PhysicsObject velocity
/// every fixed step.
/// </summary>
public class EnemyBehaviour : MonoBehaviour
{
    public enum EnemyType
    {
        GreenScout,   // Formation-based group
        GreenBattler, // Moves left
        GreenBomber,  // Moves left
        RedBattler,   // Moves left
        YellowBattler,// Moves left
        PurpleBattler,// Chases player or moves left
        YellowScout,  // Formation-based group
        YellowBomber, // Moves left
        BlueBattler,  // Moves left
        RedBomber     // Mini-boss: stops at x = 5, moves vertically, fires bullets
    }

    public EnemyType enemyType; // Type of enemy (set in Inspector)
    public GameObject bulletPrefab; // Assign the bullet prefab in the Inspector
    public float baseSpeed = 3f; // Speed for left movement
    public float chaseSpeed = 4f; // Speed for chasing the player
    public float chaseTriggerDistance = 5f; // Distance threshold for PurpleBattler to start chasing
    /// <summary>
    /// Negative means the enemy has passed the player on the left; chasing stops once it falls more
    /// than 2 units behind.
    /// </summary>
    public float chaseGiveUpDistance = -2f; // Behind the player
    public float fireRate = 1f; // Time between bullets
    public float redBomberStopX = 5f; // X position where RedBomber stops moving left
    public float redBomberVerticalRange = 4f; // Maximum height the RedBomber can move
    public float redBomberBulletYOffset = 4f; // Maximum Y-axis offset for RedBomber's bullets

    private PhysicsObject physicsComponent;
    private Transform playerTransform;
    private float nextFireTime;

    private bool isChasing = false; // Track if the PurpleBattler is chasing the player
    private List<GameObject> yellowScoutGroup = new List<GameObject>(); // Store minions for YellowScout group
    private Vector2[] formationOffsets; // Formation offsets for YellowScout group
    private float scoutSpacing = 0.8f; // Space between ships in formation
    private bool isMovingVertically; // Track if the RedBomber has started moving vertically

    void Start()
    {
        InitializeComponents();
        FindPlayer();
        if (enemyType == EnemyType.YellowScout)
        {
            SpawnYellowScoutGroup();
        }
    }

    private void InitializeComponents()
    {
        physicsComponent = GetComponent<PhysicsObject>();
        if (physicsComponent == null)
        {
            // Add PhysicsObject automatically
            physicsComponent = gameObject.AddComponent<PhysicsObject>();
        }

        Health health = GetComponent<Health>();
        if (health == null)
        {
            // Add Health automatically
            health = gameObject.AddComponent<Health>();
        }

        // Set the Health component as an enemy
        health.isEnemy = true;
    }

    private void FindPlayer()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        playerTransform = player != null ? player.transform : null;
    }

    void FixedUpdate()
    {
        if (playerTransform == null)
        {
            // Retries the player lookup each step, so enemies keep moving left while no player
            // exists.
            FindPlayer();
            if (playerTransform == null)
            {
                MoveLeft();
                return;
            }
        }

        switch (enemyType)
        {
            case EnemyType.PurpleBattler:
                HandlePurpleBattlerMovement();
                break;
            case EnemyType.YellowScout:
                HandleYellowScoutMovement();
                break;
            case EnemyType.RedBomber:
                HandleRedBomberMovement();
                break;
            default:
                MoveLeft();
                break;
        }

        // Handle firing bullets for RedBattler or RedBomber
        if (enemyType == EnemyType.RedBattler || (enemyType == EnemyType.RedBomber && isMovingVertically))
        {
            TryFireBullet();
        }
    }

    private void MoveLeft()
    {
        physicsComponent.SetVelocity(Vector2.left * baseSpeed);
    }

    private void HandlePurpleBattlerMovement()
    {
        if (playerTransform != null)
        {
            float distanceAheadOfPlayer = transform.position.x - playerTransform.position.x;

            // Chasing starts when the enemy is within 5 units ahead or up to 2 behind, and stays
            // on after passing out of that band until it falls behind the give-up line.
            if (distanceAheadOfPlayer > chaseGiveUpDistance && distanceAheadOfPlayer < chaseTriggerDistance)
            {
                isChasing = true; // Start chasing
            }
            else if (distanceAheadOfPlayer <= chaseGiveUpDistance)
            {
                isChasing = false; // Give up chasing
            }

            if (isChasing)
            {
                Vector2 direction = (playerTransform.position - transform.position).normalized;
                physicsComponent.SetVelocity(direction * chaseSpeed);
            }
            else
            {
                MoveLeft(); // Move left if not chasing
            }
        }
        else
        {
            MoveLeft(); // Default behavior
        }
    }

    private void HandleYellowScoutMovement()
    {
        MoveLeft(); // Move entire group leftwards

        // Maintain relative formation
        for (int i = 0; i < yellowScoutGroup.Count; i++)
        {
            if (yellowScoutGroup[i] != null)
            {
                // Offsets are indexed the same as the group list, so SetFormation must run after
                // every minion is added.
                Vector3 targetPosition = transform.position + (Vector3)formationOffsets[i];
                // Lerp at rate 5 lets minions ease toward their slot instead of snapping;
                // destroyed minions are skipped.
                yellowScoutGroup[i].transform.position = Vector3.Lerp(yellowScoutGroup[i].transform.position, targetPosition, Time.deltaTime * 5f);
            }
        }
    }

    private float verticalMoveDirection = 1f; // Start by moving upwards

    private void HandleRedBomberMovement()
    {
        if (transform.position.x > redBomberStopX)
        {
            // Move left until reaching stop position
            physicsComponent.SetVelocity(Vector2.left * baseSpeed);
        }
        else
        {
            // Freeze X-axis movement and start vertical movement
            Vector2 velocity = physicsComponent.GetVelocity();
            velocity.x = 0;

            if (!isMovingVertically)
            {
                isMovingVertically = true;
                verticalMoveDirection = Random.value > 0.5f ? 1f : -1f; // Randomize initial direction
            }

            // Head away from the top or bottom boundary, back into the band if outside it
            float newVerticalPosition = transform.position.y + verticalMoveDirection * baseSpeed * Time.fixedDeltaTime;
            // The range is centred on y = 0: with range 4 the bomber sweeps between -2 and 2,
            // whatever its spawn height.
            if (newVerticalPosition > redBomberVerticalRange / 2)
            {
                verticalMoveDirection = -1f;
            }
            else if (newVerticalPosition < -redBomberVerticalRange / 2)
            {
                verticalMoveDirection = 1f;
            }

            // Move vertically
            velocity.y = verticalMoveDirection * baseSpeed;
            physicsComponent.SetVelocity(velocity);
        }
    }

    private void SpawnYellowScoutGroup()
    {
        // Integer Random.Range excludes the upper bound, giving 3 to 5 ships.
        int groupSize = Random.Range(3, 6); // Randomize group size between 3-5 ships
        for (int i = 0; i < groupSize; i++)
        {
            // Cloning this object copies its enemyType, so the type is switched right away to keep
            // clones from spawning groups of their own.
            GameObject newShip = Instantiate(gameObject, transform.position, Quaternion.identity);
            newShip.GetComponent<EnemyBehaviour>().enemyType = EnemyType.GreenScout; // Minions are green
            yellowScoutGroup.Add(newShip);
        }

        SetFormation(); // Arrange minions in formation
    }

    private void SetFormation()
    {
        formationOffsets = new Vector2[yellowScoutGroup.Count];
        int formationChoice = Random.Range(0, 3); // Random formation shape

        for (int i = 0; i < yellowScoutGroup.Count; i++)
        {
            switch (formationChoice)
            {
                case 0: // Line formation
                    formationOffsets[i] = new Vector2(-i * scoutSpacing, 0); // Ships move directly behind the lead
                    break;
                case 1: // Vertical line
                    // Centres the column on the leader: for 3 ships the y offsets are -0.8, 0 and
                    // 0.8.
                    formationOffsets[i] = new Vector2(-scoutSpacing, (i - (yellowScoutGroup.Count - 1) / 2f) * scoutSpacing);
                    break;
                case 2: // Diamond formation
                    float xOffset = -i * scoutSpacing * 0.5f; // Stagger further back
                    // Ships near the middle index sit highest, so for 5 ships the y offsets are
                    // -0.8, -0.4, 0, -0.4 and -0.8.
                    float yOffset = -Mathf.Abs(i - (yellowScoutGroup.Count - 1) / 2f) * scoutSpacing * 0.5f; // Symmetrical
                    formationOffsets[i] = new Vector2(xOffset, yOffset);
                    break;
            }
        }
    }

    private void TryFireBullet()
    {
        if (Time.time >= nextFireTime)
        {
            FireBullet();
            // fireRate is the gap between shots in seconds, not shots per second.
            nextFireTime = Time.time + fireRate;
        }
    }

    private void FireBullet()
    {
        Vector3 bulletSpawnPos = transform.position + Vector3.left * 0.5f; // Offset bullet spawn slightly left

        if (enemyType == EnemyType.RedBomber)
        {
            // Add random offset for RedBomber bullets
            float randomYOffset = Random.Range(-redBomberBulletYOffset, redBomberBulletYOffset);
            bulletSpawnPos += Vector3.up * randomYOffset;
        }

        GameObject bullet = Instantiate(bulletPrefab, bulletSpawnPos, Quaternion.identity);
        Bullet bulletComponent = bullet.GetComponent<Bullet>();
        if (bulletComponent != null)
        {
            bulletComponent.bulletTag = "Enemy"; // Set bullet to belong to the enemy
            // Flipping the sign makes Translate-driven bullets travel left.
            bulletComponent.bulletSpeed *= -1; // Reverse bullet direction
        }

        PhysicsObject physics = bullet.GetComponent<PhysicsObject>();
        if (physics != null)
        {
            // Abs keeps the velocity leftward however the speed sign was set.
            physics.SetVelocity(Vector2.left * Mathf.Abs(bulletComponent.bulletSpeed)); // Ensure bullets move leftward
        }
    }
}
