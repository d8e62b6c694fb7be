/*
 * Collectible core that changes the player when touched. Start caches the first PlayerController
 * found and turns this object into a gravity-free trigger, adding a Rigidbody2D or
 * CircleCollider2D when one is missing. When a "Player"-tagged collider touches it, the item plays
 * a sound for its core type, applies that type's effect, then destroys itself. Red boosts firing
 * and movement for a time through the player, green restores health, and blue asks the scene's
 * UpgradeManager for an upgrade.
 */
using System.Collections;
using UnityEngine;

public class CoreItem : MonoBehaviour
{
    [SerializeField] private CoreType coreType; // Enum to specify core type
    private PlayerController player;
    private AudioManager audioManager;

    // Red Core Settings
    [Header("Red Core Settings")]
    [SerializeField] private float durationInSeconds = 10f; // How long fire rate and speed boost last
    [SerializeField] private float fireRateMultiplier = 1.5f; // Fire rate boost multiplier
    [SerializeField] private float moveSpeedMultiplier = 1.2f; // Move speed boost multiplier

    // Green Core Settings
    [Header("Green Core Settings")]
    [SerializeField] private int healAmount = 1; // Number of hearts to restore

    public enum CoreType
    {
        Red,
        Green,
        Blue
    }

    void Start()
    {
        // Looked up only once. If no player exists yet, the red and green effects later do
        // nothing, though their sounds still play.
        player = FindFirstObjectByType<PlayerController>();

        // Ensure the item is not affected by gravity or other physics forces
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (rb == null)
        {
            rb = gameObject.AddComponent<Rigidbody2D>();
        }
        rb.gravityScale = 0; // Disable gravity
        rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous; // Improve collision detection

        // Ensure the Collider2D is set to isTrigger
        Collider2D col = GetComponent<Collider2D>();
        if (col == null)
        {
            col = gameObject.AddComponent<CircleCollider2D>();
        }
        // Trigger mode lets the player pass through the item while still raising OnTriggerEnter2D.
        col.isTrigger = true;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            ApplyEffect();
            Destroy(gameObject); // Destroy the core after pickup
        }
    }

    void ApplyEffect()
    {
        switch (coreType)
        {
            case CoreType.Red:
                AudioManager.Instance.PlaySoundEffect("RedCore");
                ApplyRedCoreEffect();
                break;
            case CoreType.Green:
                AudioManager.Instance.PlaySoundEffect("GreenCore");
                ApplyGreenCoreEffect();
                break;
            case CoreType.Blue:
                AudioManager.Instance.PlaySoundEffect("Upgrade");
                ApplyBlueCoreEffect();
                break;
        }
    }

    void ApplyRedCoreEffect()
    {
        if (player != null)
        {
            player.ApplyTemporaryBoost(durationInSeconds, fireRateMultiplier, moveSpeedMultiplier);
        }
    }

    void ApplyGreenCoreEffect()
    {
        if (player != null)
        {
            Health health = player.GetComponent<Health>();
            if (health != null)
            {
                health.RestoreHealth(healAmount);
            }
        }
    }
    void ApplyBlueCoreEffect()
    {
        // Searched for at pickup time rather than cached, so an UpgradeManager added after this
        // item starts is still found.
        UpgradeManager manager = FindFirstObjectByType<UpgradeManager>();

        if (manager != null)
        {
            manager.TriggerUpgrade();
        }
        else
        {
            Debug.LogWarning("UpgradeManager not found in the scene.");
        }
    }

    /// <summary>
    /// Saves the player's current values, divides fireRate and multiplies moveSpeed, waits
    /// durationInSeconds, then writes the saved values back. For example, fireRate 0.6 and
    /// moveSpeed 5 become 0.4 and 6 for ten seconds.
    /// </summary>
    IEnumerator ApplyTemporaryBoost()
    {
        if (player != null)
        {
            float originalFireRate = player.fireRate;
            float originalMoveSpeed = player.moveSpeed;

            player.fireRate /= fireRateMultiplier;
            player.moveSpeed *= moveSpeedMultiplier;

            yield return new WaitForSeconds(durationInSeconds);

            player.fireRate = originalFireRate;
            player.moveSpeed = originalMoveSpeed;
        }
    }
}
