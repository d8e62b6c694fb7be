using UnityEngine;

/// <summary>
/// Scrolls leftwards and jumps back to startPositionX once past resetPositionX, so two copies
/// spaced 35.6 units apart tile seamlessly.
/// </summary>
public class BackgroundScroller : MonoBehaviour
{
    public float scrollSpeed = 2f;
    public float resetPositionX = -17.8f;  // Position where the background resets
    public float startPositionX = 17.8f;  // Position where the background restarts

    void Update()
    {
        // Move the background to the left
        transform.position += Vector3.left * scrollSpeed * Time.deltaTime;

        // Check if the background has moved completely off-screen
        if (transform.position.x <= resetPositionX)
        {
            // Reset the background to start at the right side
            transform.position = new Vector3(startPositionX, transform.position.y, transform.position.z);
        }
    }
}
