using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Decides on enemy death whether to spawn a core and launches it in a random direction.
/// </summary>
public class DropItemManager : MonoBehaviour
{
    [System.Serializable]
    public class ItemDrop
    {
        public GameObject itemPrefab; // Prefab for the dropped item
        public float dropChance; // Drop chance for this item
    }

    [SerializeField] private ItemDrop redCorePrefab;
    [SerializeField] private ItemDrop greenCorePrefab;
    [SerializeField] private ItemDrop blueCorePrefab; // Blue Core prefab

    [SerializeField] private float baseDropChance = 0.1f; // Base drop probability for regular enemies
    [SerializeField] private float minDropSpeed = 0.5f; // Minimum speed for dropped items
    [SerializeField] private float maxDropSpeed = 2.0f; // Maximum speed for dropped items

    private Dictionary<EnemyBehaviour.EnemyType, float> enemyRarityMultiplier;

    public DropItemManager()
    {
        // Built in the constructor rather than Awake; every enemy type must be listed, because
        // DropItem indexes the dictionary directly.
        enemyRarityMultiplier = new Dictionary<EnemyBehaviour.EnemyType, float>
        {
            { EnemyBehaviour.EnemyType.GreenScout, 1f },        // Common enemy
            { EnemyBehaviour.EnemyType.GreenBattler, 1.2f },    // Slightly rarer
            { EnemyBehaviour.EnemyType.GreenBomber, 1.5f },     // Increased rarity
            { EnemyBehaviour.EnemyType.YellowBattler, 2f },     // Moderate rarity
            { EnemyBehaviour.EnemyType.YellowScout, 2f },       // Same as YellowBattler
            { EnemyBehaviour.EnemyType.YellowBomber, 2.5f },    // Slightly rarer
            { EnemyBehaviour.EnemyType.RedBattler, 3f },        // High rarity
            { EnemyBehaviour.EnemyType.PurpleBattler, 3f },     // Same as RedBattler
            { EnemyBehaviour.EnemyType.BlueBattler, 3.5f },     // Special: handled separately
            { EnemyBehaviour.EnemyType.RedBomber, 5f }          // Mini-boss: very rare
        };
    }

    public void DropItem(EnemyBehaviour.EnemyType enemyType, Vector3 position)
    {
        // BlueBattler always drops a blue core, skipping the random roll.
        if (enemyType == EnemyBehaviour.EnemyType.BlueBattler)
        {
            // Special case: Blue Core drops from Blue Battler
            SpawnItem(blueCorePrefab.itemPrefab, position);
            return;
        }

        // With base 0.1, a GreenScout drops 10 percent of the time and a RedBomber 50 percent; a
        // multiplier of 10 or more would make drops certain.
        float adjustedDropChance = baseDropChance * enemyRarityMultiplier[enemyType];

        if (Random.value < adjustedDropChance)
        {
            // Decide between Red and Green Core
            if (ShouldDropGreenCore())
            {
                SpawnItem(greenCorePrefab.itemPrefab, position);
            }
            else
            {
                SpawnItem(redCorePrefab.itemPrefab, position);
            }
        }
    }

    private bool ShouldDropGreenCore()
    {
        // Find the player's Health component
        PlayerController player = FindFirstObjectByType<PlayerController>();
        if (player != null)
        {
            Health playerHealth = player.GetComponent<Health>();
            if (playerHealth != null && playerHealth.currentHealth < playerHealth.maxHealth)
            {
                // Calculate the percentage of missing health
                float healthPercentage = (float)playerHealth.currentHealth / playerHealth.maxHealth;
                float missingHealthPercentage = 1f - healthPercentage;

                // Drop Green Core only if the player is missing health
                return Random.value < missingHealthPercentage;
            }
        }

        // If the player has full health or the Player is not found, or the Player component is not found, do not drop Green Core
        return false;
    }

    private void SpawnItem(GameObject itemPrefab, Vector3 position)
    {
        if (itemPrefab == null)
        {
            Debug.LogError("Attempted to spawn item, but itemPrefab is null!");
            return;
        }

        GameObject spawnedItem = Instantiate(itemPrefab, position, Quaternion.identity);

        Rigidbody2D rb = spawnedItem.GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            // Disable gravity
            rb.gravityScale = 0;

            // Generate random velocity
            Vector2 randomDirection = Random.insideUnitCircle.normalized; // Random direction
            // Random.Range on floats includes both ends, so speed falls between 0.5 and 2.0 by
            // default.
            float randomSpeed = Random.Range(minDropSpeed, maxDropSpeed); // Random speed within range

            // Apply the random velocity
            rb.linearVelocity = randomDirection * randomSpeed;

            // Spin is in degrees per second.
            rb.angularVelocity = Random.Range(-90f, 90f); // Random spin
        }
        else
        {
            Debug.LogWarning("Rigidbody2D component not found on spawned item. Adding one.");
            // Automatically add Rigidbody2D and configure it
            rb = spawnedItem.AddComponent<Rigidbody2D>();
            rb.gravityScale = 0; // Disable gravity

            // Generate random velocity
            Vector2 randomDirection = Random.insideUnitCircle.normalized;
            float randomSpeed = Random.Range(minDropSpeed, maxDropSpeed);

            // Apply random velocity
            rb.linearVelocity = randomDirection * randomSpeed;

            rb.angularVelocity = Random.Range(-90f, 90f); // Random spin
        }

        // Ensure the spawned item has a Collider2D component
        if (spawnedItem.GetComponent<Collider2D>() == null)
        {
            Debug.LogWarning("Collider2D component not found on spawned item. Adding a CircleCollider2D.");
            // Added collider is not a trigger here; CoreItem.Start makes it one.
            spawnedItem.AddComponent<CircleCollider2D>();
        }
    }
}
