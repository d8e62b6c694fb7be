using UnityEngine;
using System.Collections.Generic;

public class UpgradeManager : MonoBehaviour
{
    public PlayerController player;             // Reference to the player
    public List<UpgradeLevel> upgradeLevels;   // List of upgrades for each level
    public GameObject wingmanPrefab;           // Wingman prefab
    public Vector2[] wingmanPositions = { new Vector2(-0.5f, -0.2f), new Vector2(0.5f, -0.2f) }; // Relative positions

    /// <summary>
    /// 1-based: level n uses upgradeLevels[n - 1].
    /// </summary>
    private int currentLevel = 1;              // Start at level 1
    private float originalFireRate;            // Store the player's base fire rate
    private List<GameObject> wingmen = new List<GameObject>(); // Track all wingman instances
    public int GetCurrentLevel()
    {
        return currentLevel;
    }
    private void Start()
    {
        if (player == null)
        {
            player = FindFirstObjectByType<PlayerController>();
        }
        if (player == null)
        {
            Debug.LogError("PlayerController not found!");
            return;
        }

        // Captured before the first upgrade, so level 2 scales the base rate and level 3 can
        // restore it without compounding.
        originalFireRate = player.fireRate; // Store the original fire rate
        ApplyUpgrade(currentLevel);
    }

    public void TriggerUpgrade()
    {
        // Stops at upgradeLevels.Count, the highest level that can be applied.
        if (currentLevel < upgradeLevels.Count)
        {
            currentLevel++;
            ApplyUpgrade(currentLevel);
        }
        else
        {
            Debug.Log("Player is already at max upgrade level!");
        }
    }

    private void ApplyUpgrade(int level)
    {
        // With an empty upgradeLevels, even the starting level 1 lands here.
        if (level <= 0 || level > upgradeLevels.Count)
        {
            Debug.LogError("Invalid upgrade level!");
            return;
        }

        UpgradeLevel upgrade = upgradeLevels[level - 1];

        // Update player's sprite and bullet prefab
        SpriteRenderer playerSprite = player.GetComponent<SpriteRenderer>();
        if (playerSprite != null)
        {
            playerSprite.sprite = upgrade.playerSprite;
        }
        player.bulletPrefab = upgrade.bulletPrefab;

        // Handle wingmen logic
        UpdateWingmen(upgrade.hasWingmen);

        // Adjust fire rate based on level
        AdjustFireRate(level);
    }

    private void AdjustFireRate(int level)
    {
        // Only levels 2 and 3 change the rate; other levels keep the previous value. With a base
        // of 0.3, level 2 gives 0.399.
        switch (level)
        {
            case 2:
                player.fireRate = originalFireRate * 1.33f; // Level 2: Fire rate decreased by 33%
                Debug.Log($"Fire rate reduced to {player.fireRate}");
                break;

            case 3:
                player.fireRate = originalFireRate; // Level 3: Restore to original fire rate
                Debug.Log($"Fire rate restored to {player.fireRate}");
                break;
        }
    }

    private void UpdateWingmen(bool hasWingmen)
    {
        // Determine the number of wingmen required: none without the level's flag, two from level 5
        int requiredWingmen = !hasWingmen ? 0 : (currentLevel >= 5 ? 2 : 1);

        // Spawn wingmen if the count is less than required
        while (wingmen.Count < requiredWingmen)
        {
            GameObject newWingman = Instantiate(wingmanPrefab, player.transform);
            // The slot follows the current count, so wingmanPositions needs at least two entries.
            newWingman.transform.localPosition = wingmanPositions[wingmen.Count];
            newWingman.transform.localRotation = Quaternion.identity;
            newWingman.transform.localScale = new Vector3(0.5f, 0.5f, 1); // Smaller scale
            wingmen.Add(newWingman);
        }

        // Remove excess wingmen if the count exceeds the required number
        while (wingmen.Count > requiredWingmen)
        {
            // Removes from the end so the remaining wingmen keep their slots.
            GameObject wingmanToRemove = wingmen[wingmen.Count - 1];
            wingmen.RemoveAt(wingmen.Count - 1);
            Destroy(wingmanToRemove);
        }
    }

    // Wingmen firing bullets
    public void FireWingmanBullets()
    {
        foreach (var wingman in wingmen)
        {
            // Every wingman fires the level-1 bullet prefab, whatever the current level.
            GameObject bullet = Instantiate(upgradeLevels[0].bulletPrefab, wingman.transform.position, Quaternion.identity);
            Rigidbody2D bulletRb = bullet.GetComponent<Rigidbody2D>();
            if (bulletRb != null)
            {
                bulletRb.linearVelocity = Vector2.right * player.bulletSpeed; // Horizontal velocity
            }
        }
    }

    [System.Serializable]
    public class UpgradeLevel
    {
        public Sprite playerSprite;         // Updated sprite for the player
        public GameObject bulletPrefab;     // Updated bullet prefab
        public bool hasWingmen;             // Whether the player has wingmen
    }
}
