using UnityEngine;

/// <summary>
/// Scrolls leftwards and, once past resetPositionX, jumps back to startPositionX less the overshoot,
/// so two copies spaced 17.8 units apart (half the jump) tile seamlessly.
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
            // Reset the background to start at the right side, keeping the overshoot
            transform.position += Vector3.right * (startPositionX - resetPositionX);
        }
    }
}
