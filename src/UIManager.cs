/*
 * Updates the in-game HUD each frame from the player's Health and PlayerController and from the
 * ScoreManager singleton. It draws the hearts, a dash cooldown fill that blinks twice when ready,
 * and a score label. References are looked up once in Start. When Health reports wreckage, Update
 * hides the UI container and asks GameOverManager to show its screen instead of refreshing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIManager : MonoBehaviour
{
    [Header("Health Display")]
    public Image[] healthHearts;
    public Sprite fullHeart;
    public Sprite emptyHeart;

    [Header("Dash Cooldown")]
    public Image dashCooldownImage;
    private bool isDashReady = false;
    private bool isBlinking = false;

    [Header("Score Display")]
    public Text scoreText;

    [Header("UI Container")]
    public GameObject uiContainer;

    private PlayerController playerController;
    private Health playerHealth;
    private ScoreManager scoreManager;
    private GameOverManager gameOverManager;

    private void Start()
    {
        playerController = FindFirstObjectByType<PlayerController>();
        playerHealth = playerController != null ? playerController.GetComponent<Health>() : null;
        scoreManager = ScoreManager.Instance;
        gameOverManager = FindFirstObjectByType<GameOverManager>();

        if (playerController == null || playerHealth == null || scoreManager == null || gameOverManager == null)
        {
            Debug.LogError("UIManager: Required components not found!");
        }
    }

    private void Update()
    {
        if (playerHealth.isWreckage)
        {
            DisableUI();
            gameOverManager.ShowGameOverScreen();
            // Returning skips the HUD refresh, so the hearts, dash fill and score stay as last
            // drawn.
            return;
        }

        UpdateHealthDisplay();
        UpdateDashCooldown();
        UpdateScoreDisplay();
    }

    private void UpdateHealthDisplay()
    {
        for (int i = 0; i < healthHearts.Length; i++)
        {
            // Hearts with an index below currentHealth show full: with 3 hearts and currentHealth
            // 2, indices 0 and 1 are full and index 2 is empty.
            if (i < playerHealth.currentHealth)
            {
                healthHearts[i].sprite = fullHeart;
            }
            else
            {
                healthHearts[i].sprite = emptyHeart;
            }
        }
    }

    private void UpdateDashCooldown()
    {
        // This is the fraction of the cooldown elapsed since the last dash. For example,
        // lastDashTime 10, dashCooldown 2 and Time.time 11 give 0.5; values above 1 are clamped
        // only for the fill.
        float cooldownPercentage = (Time.time - playerController.lastDashTime) / playerController.dashCooldown;
        dashCooldownImage.fillAmount = Mathf.Clamp01(cooldownPercentage);

        // isDashReady makes the blink start once per ready transition, not on every frame while
        // the cooldown stays full.
        if (cooldownPercentage >= 1f && !isDashReady)
        {
            isDashReady = true;
            if (!isBlinking)
            {
                StartCoroutine(BlinkTwice());
            }
        }
        else if (cooldownPercentage < 1f)
        {
            // Clearing isBlinking here lets the next ready transition start a new blink.
            isDashReady = false;
            isBlinking = false;
            dashCooldownImage.color = Color.white; // Reset color
        }
    }

    private IEnumerator BlinkTwice()
{
    isBlinking = true;

    // Play the "ready" sound effect
    AudioManager.Instance.PlaySoundEffect("DashReady");

    // Each of the two cycles spends 0.1 s black and 0.1 s white, so the blink takes about 0.4 s.
    float blinkDuration = 0.1f; // Time for each blink state
    Color blinkColor = Color.black; // Color for the blink
    Color originalColor = Color.white; // Original color of the cooldown image

    // Blink twice
    for (int i = 0; i < 2; i++)
    {
        dashCooldownImage.color = blinkColor;
        yield return new WaitForSeconds(blinkDuration);
        dashCooldownImage.color = originalColor;
        yield return new WaitForSeconds(blinkDuration);
    }

    isBlinking = false;
}

    private void UpdateScoreDisplay()
    {
        scoreText.text = "Score: " + scoreManager.GetScore().ToString();
    }

    private void DisableUI()
{
    if (uiContainer != null)
    {
        uiContainer.SetActive(false); // Disable the entire UI container
    }
    else
    {
        Debug.LogWarning("UIManager: UI Container not assigned. Unable to disable UI.");
    }
}
}
