using System.Collections;
using UnityEngine;

/// <summary>
/// The Player-tagged ship: moves with the Horizontal and Vertical axes, fires while Space is held,
/// with its wingmen, and dashes on Left Shift, leaving an afterimage. A wreck neither moves nor fires.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public float moveSpeed = 5f; // Movement speed in units per second
    public float fireRate = 0.3f; // Time between shots
    public GameObject bulletPrefab; // Set by UpgradeManager for each level
    public float bulletSpeed = 20f; // Speed of the player's bullets
    public float dashCooldown = 2f; // Time between dashes
    public float dashDistance = 3f; // Length of the dash jump
    public GameObject afterimagePrefab; // Left where a dash starts
    [HideInInspector]
    public float lastDashTime; // Time of the last dash

    private Rigidbody2D rb;
    private Health health;
    private SpriteRenderer spriteRenderer;
    private UpgradeManager upgradeManager;
    private float nextFireTime;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        health = GetComponent<Health>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        upgradeManager = FindFirstObjectByType<UpgradeManager>();
    }

    void Update()
    {
        if (health.isWreckage)
        {
            rb.linearVelocity = Vector2.zero;
            return;
        }

        // Setting the velocity each frame also cancels the push of a hit.
        Vector2 movement = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        rb.linearVelocity = movement * moveSpeed;

        if (Input.GetKey(KeyCode.Space) && Time.time >= nextFireTime)
        {
            Fire();
            nextFireTime = Time.time + fireRate;
        }

        if (Input.GetKeyDown(KeyCode.LeftShift) && Time.time - lastDashTime >= dashCooldown)
        {
            Dash(movement);
        }
    }

    private void Fire()
    {
        Vector3 bulletSpawnPos = transform.position + Vector3.right * 0.5f; // Just ahead of the ship
        GameObject bullet = Instantiate(bulletPrefab, bulletSpawnPos, Quaternion.identity);
        Bullet bulletComponent = bullet.GetComponent<Bullet>();
        if (bulletComponent != null)
        {
            bulletComponent.bulletSpeed = bulletSpeed;
        }

        if (upgradeManager != null)
        {
            upgradeManager.FireWingmanBullets();
        }
    }

    private void Dash(Vector2 movement)
    {
        GameObject afterimage = Instantiate(afterimagePrefab);
        afterimage.GetComponent<Afterimage>().Initialize(spriteRenderer.sprite, transform.position, transform.rotation, transform.localScale);

        transform.position += (Vector3)(movement.normalized * dashDistance);
        lastDashTime = Time.time;
    }

    public void ApplyTemporaryBoost(float duration, float fireRateMultiplier, float moveSpeedMultiplier)
    {
        // Runs on the player, so it outlasts the core that gave it.
        StartCoroutine(TemporaryBoost(duration, fireRateMultiplier, moveSpeedMultiplier));
    }

    private IEnumerator TemporaryBoost(float duration, float fireRateMultiplier, float moveSpeedMultiplier)
    {
        float originalFireRate = fireRate;
        float originalMoveSpeed = moveSpeed;

        // Dividing the time between shots raises the shot rate.
        fireRate /= fireRateMultiplier;
        moveSpeed *= moveSpeedMultiplier;

        yield return new WaitForSeconds(duration);

        fireRate = originalFireRate;
        moveSpeed = originalMoveSpeed;
    }
}
