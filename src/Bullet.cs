using UnityEngine;

/// <summary>
/// Projectile that damages and pushes whatever it hits; level 3 bullets move by translation and
/// survive hits, others move by physics velocity and die on contact.
/// </summary>
public class Bullet : MonoBehaviour
{
    public float lifetime = 4f; // Lifetime of the bullet
    public float bulletSpeed = 20f; // Bullet speed
    public string bulletTag = "Player"; // Tag to identify bullet source
    public float bulletForce = 10f; // Force applied on collision
    public int damage = 1; // Damage amount
    public bool isLevel3Bullet = false; // Flag to differentiate bullet types

    private PhysicsObject physicsObject; // Component to control physics
    private float creationTime;

    void Start()
    {
        creationTime = Time.time; // Track time of creation
        InitializePhysics(); // Set up physics properties
        // The tag is applied at Start, so a bulletTag set by the spawner right after Instantiate
        // still takes effect.
        gameObject.tag = bulletTag; // Set the bullet's tag
    }

    void Update()
    {
        // Handle lifetime to automatically destroy the bullet
        if (Time.time - creationTime >= lifetime)
        {
            Destroy(gameObject);
        }

        // Handle movement based on bullet type
        if (isLevel3Bullet)
        {
            // Moves along local right, so a negative bulletSpeed flies left.
            transform.Translate(Vector3.right * bulletSpeed * Time.deltaTime);
        }
    }

    private void InitializePhysics()
    {
        physicsObject = GetComponent<PhysicsObject>();
        if (physicsObject == null)
        {
            // Automatically add a PhysicsObject component if not present
            physicsObject = gameObject.AddComponent<PhysicsObject>();
        }

        // Kinematic level 3 bullets are moved only by the Translate in Update.
        physicsObject.isKinematic = isLevel3Bullet; // Set kinematic for level 3 bullets
        if (!isLevel3Bullet)
        {
            physicsObject.SetVelocity(transform.right * bulletSpeed); // Set velocity for other levels
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Check if the collided object has a Health component
        Health health = collision.gameObject.GetComponent<Health>();
        if (health != null)
        {
            health.TakeDamage(damage); // Deal damage
            Debug.Log($"Bullet hit {collision.gameObject.name}. Damage dealt: {damage}");
        }

        // Apply additional force, if the object has a Rigidbody2D
        Rigidbody2D rb = collision.gameObject.GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            // Pushes the target directly away from the bullet's centre; the impulse is the same
            // size whatever the damage.
            Vector2 forceDirection = (collision.transform.position - transform.position).normalized;
            rb.AddForce(forceDirection * bulletForce, ForceMode2D.Impulse);
        }

        // Destroy bullet unless it is configured to persist through collisions
        if (!isLevel3Bullet)
        {
            Destroy(gameObject);
        }
    }
}
