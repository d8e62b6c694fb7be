using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the game-over panel with the final score and the high score, once the player is wreckage.
/// </summary>
public class GameOverManager : MonoBehaviour
{
    public GameObject gameOverPanel; // Left inactive in the scene
    public Text finalScoreText; // Shows the final score
    public Text highScoreText; // Shows the high score

    private bool isShown = false;

    // UIManager calls this every frame once the player is wreckage; only the first call acts.
    public void ShowGameOverScreen()
    {
        if (isShown)
        {
            return;
        }
        isShown = true;

        ScoreManager scoreManager = ScoreManager.Instance;
        scoreManager.CheckAndUpdateHighScore();
        gameOverPanel.SetActive(true);
        finalScoreText.text = "Score: " + scoreManager.GetScore().ToString();
        highScoreText.text = "High Score: " + scoreManager.GetHighScore().ToString();
        Debug.Log($"Game over. {finalScoreText.text}, {highScoreText.text}");
    }
}
