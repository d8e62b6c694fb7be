using UnityEngine;

/// <summary>
/// Thin wrapper over the object's Rigidbody2D, which it adds when missing; Bullet and
/// EnemyBehaviour move through it.
/// </summary>
public class PhysicsObject : MonoBehaviour
{
    private Rigidbody2D rb;

    public bool isKinematic
    {
        get { return rb.isKinematic; }
        set { rb.isKinematic = value; }
    }

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        if (rb == null)
        {
            rb = gameObject.AddComponent<Rigidbody2D>();
        }
    }

    public void SetVelocity(Vector2 velocity)
    {
        rb.linearVelocity = velocity;
    }

    public Vector2 GetVelocity()
    {
        return rb.linearVelocity;
    }
}
