/*
 * Checks progress and the HUD: upgrade levels and what each one adds, wingman fire, the score and
 * the high score kept in PlayerPrefs across an Engine.Reset, hearts and the dash cooldown fill,
 * the dash-ready blink and the game-over screen.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProgressTests : GameTest
{
    [Fact]
    public void UpgradesClimbOneLevelAtATimeToTheLast()
    {
        Scene s = Scene.Build();
        Engine.Step();
        SpriteRenderer ship = s.player.GetComponent<SpriteRenderer>();
        Assert.Equal(1, s.upgradeManager.GetCurrentLevel());
        Assert.Equal("ShipLevel1", ship.sprite.name);

        s.upgradeManager.TriggerUpgrade();
        // Level 2 gives a fireRate of 0.399, and level 3 gives 0.3 together with the level-3
        // bullet prefab.
        Assert.Equal(0.399f, s.player.fireRate, 3);
        s.upgradeManager.TriggerUpgrade();
        Assert.Equal(0.3f, s.player.fireRate, 3);
        Assert.Equal(s.level3Bullet, s.player.bulletPrefab);
        s.upgradeManager.TriggerUpgrade();
        // Levels 4 and 5 each add one wingman, counted by its clone name.
        Assert.Single(Named("Wingman(Clone)"));
        s.upgradeManager.TriggerUpgrade();
        Assert.Equal(2, Named("Wingman(Clone)").Length);
        Assert.Equal("ShipLevel5", ship.sprite.name);

        Assert.Contains("already at max", Output(s.upgradeManager.TriggerUpgrade));
        Assert.Equal(5, s.upgradeManager.GetCurrentLevel());
    }

    [Fact]
    public void WingmenFireLevel1BulletsWithTheShip()
    {
        Scene s = Scene.Build();
        Engine.Step();
        // Three upgrades reach level 4. The ship then fires a level-3 bullet, while the single
        // wingman fires a plain Bullet at its own height.
        for (int i = 0; i < 3; i++)
        {
            s.upgradeManager.TriggerUpgrade();
        }
        Input.Press(KeyCode.Space);
        Engine.Step();

        Assert.Single(Named("Level3Bullet(Clone)"));
        Vector3 wingman = Named("Wingman(Clone)")[0].transform.position;
        Assert.Equal(wingman.y, Assert.Single(Named("Bullet(Clone)")).transform.position.y);
    }

    [Fact]
    public void AnEmptyUpgradeListIsAnError()
    {
        Scene s = Scene.Build();
        s.upgradeManager.upgradeLevels.Clear();
        // The error shows up in what the next Step prints, after the list has been emptied.
        Assert.Contains("Error: Invalid upgrade level!", Output(Engine.Step));
    }

    [Fact]
    public void ScoreAddsAndResetsAndTheHighScoreOutlivesARestart()
    {
        Scene s = Scene.Build();
        Engine.Step();
        s.scoreManager.AddScore(250);
        Assert.Equal("Score: 250", s.uiManager.scoreText.text);
        s.scoreManager.CheckAndUpdateHighScore();
        s.scoreManager.ResetScore();
        Assert.Equal("Score: 0", s.uiManager.scoreText.text);
        s.scoreManager.AddScore(100);
        s.scoreManager.CheckAndUpdateHighScore();
        // The high score keeps the larger of 250 and 100. Engine.Reset clears the scene but not
        // PlayerPrefs, so a rebuilt scene still reads 250.
        Assert.Equal(250, s.scoreManager.GetHighScore());

        Engine.Reset();
        Assert.Equal(250, Scene.Build().scoreManager.GetHighScore());
    }

    [Fact]
    public void HudShowsHeartsDashCooldownAndScore()
    {
        Scene s = Scene.Build();
        Engine.Step();
        s.playerHealth.TakeDamage(1);
        s.scoreManager.AddScore(300);
        Engine.Run(0.98f);

        // Losing 1 of 3 health leaves two full hearts and one empty heart.
        Assert.Equal(new[] { "FullHeart", "FullHeart", "EmptyHeart" }, s.uiManager.healthHearts.Select(h => h.sprite.name));
        // About 1 s into a 2 s cooldown that counts from time 0, the fill is 0.5.
        Assert.Equal(0.5f, s.uiManager.dashCooldownImage.fillAmount, 3);
        Assert.Equal("Score: 300", s.uiManager.scoreText.text);
    }

    [Fact]
    public void DashImageBlinksTwiceWithTheReadySoundOnce()
    {
        Scene s = Scene.Build();
        Image dash = s.uiManager.dashCooldownImage;
        string output = Output(() => Engine.Run(2));
        // At 2 s the cooldown has ended and the image is black. Each 0.1 s then flips the color,
        // and after a further second it rests on white.
        Assert.Equal(Color.black, dash.color);

        output += Output(() => Engine.Run(0.1f));
        Assert.Equal(Color.white, dash.color);
        output += Output(() => Engine.Run(0.1f));
        Assert.Equal(Color.black, dash.color);
        output += Output(() => Engine.Run(1));
        Assert.Equal(Color.white, dash.color);
        Assert.Single(output.Split('\n'), line => line.Contains("DashReady"));
    }

    [Fact]
    public void WreckageEndsTheGameOnceWithScoreAndHighScore()
    {
        Scene s = Scene.Build();
        Engine.Step();
        s.scoreManager.AddScore(400);
        s.playerHealth.TakeDamage(3);
        string output = Output(() => Engine.Run(0.5f));

        Assert.False(s.uiManager.uiContainer.activeSelf);
        Assert.True(s.gameOverManager.gameOverPanel.activeSelf);
        Assert.Equal("Score: 400", s.gameOverManager.finalScoreText.text);
        // The final score of 400 is also the high score, because PlayerPrefs start empty in each
        // test.
        Assert.Equal("High Score: 400", s.gameOverManager.highScoreText.text);
        Assert.Single(output.Split('\n'), line => line.StartsWith("Game over"));
        Assert.Equal(400, PlayerPrefs.GetInt("HighScore", 0));
    }
}
