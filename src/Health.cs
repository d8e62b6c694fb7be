using UnityEngine;

/// <summary>
/// Hit points of a ship. At zero an enemy scores its points, may drop a core and is destroyed,
/// while the player becomes wreckage, which UIManager turns into game over.
/// </summary>
public class Health : MonoBehaviour
{
    public int maxHealth = 3; // One heart each on the HUD
    public int currentHealth; // Set to maxHealth at Awake
    public bool isEnemy = false; // Set by EnemyBehaviour
    public bool isWreckage = false; // True once the player is destroyed
    public int points = 100; // Score an enemy is worth

    void Awake()
    {
        currentHealth = maxHealth;
    }

    public void TakeDamage(int damage)
    {
        // A wreck, or an enemy already destroyed this frame, takes no more damage.
        if (isWreckage || currentHealth <= 0)
        {
            return;
        }

        currentHealth = Mathf.Max(currentHealth - damage, 0);
        if (currentHealth > 0)
        {
            return;
        }

        if (isEnemy)
        {
            ScoreManager.Instance.AddScore(points);
            DropItemManager dropItemManager = FindFirstObjectByType<DropItemManager>();
            if (dropItemManager != null)
            {
                dropItemManager.DropItem(GetComponent<EnemyBehaviour>().enemyType, transform.position);
            }
            Debug.Log($"{gameObject.name} destroyed");
            Destroy(gameObject);
        }
        else
        {
            isWreckage = true;
            Debug.Log($"{gameObject.name} is wreckage");
        }
    }

    public void RestoreHealth(int amount)
    {
        currentHealth = Mathf.Min(currentHealth + amount, maxHealth);
    }
}
