using UnityEngine;

/// <summary>
/// Fades its sprite's alpha to zero over fadeDuration seconds, then destroys itself; Initialize
/// sets sprite and transform after spawning.
/// </summary>
public class Afterimage : MonoBehaviour
{
    public float fadeDuration = 0.5f; // Adjust fade speed in Inspector

    private SpriteRenderer spriteRenderer;
    private Color startColor;

    void Start()
    {
        // Find and store the sprite renderer
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer == null)
        {
            Debug.LogError("SpriteRenderer component not found on Afterimage object.");
            return;
        }

        // Store initial color information
        startColor = spriteRenderer.color;
    }

    void Update()
    {
        // Fade the sprite based on elapsed time
        if (spriteRenderer != null)
        {
            // Linear fade: from alpha 1 with fadeDuration 0.5, alpha drops 2 per second, so the
            // object is gone after about 0.5 s; a zero fadeDuration divides by zero.
            startColor.a -= Time.deltaTime / fadeDuration;
            spriteRenderer.color = startColor;

            // Destroy the image when fully transparent
            if (startColor.a <= 0f)
            {
                // Destroys the whole GameObject, not just this component.
                Destroy(gameObject);
            }
        }
    }

    // Method to set initial sprite and other properties
    public void Initialize(Sprite sprite, Vector3 position, Quaternion rotation, Vector3 scale)
    {
        // Find the spriteRenderer (if changes made later to spawned AfterImage object)
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer == null)
        {
            Debug.LogError("SpriteRenderer component not found on Afterimage object.");
            return;
        }

        // Set the passed sprite and transform properties
        spriteRenderer.sprite = sprite;
        transform.position = position;
        transform.rotation = rotation;
        transform.localScale = scale;
    }
}
