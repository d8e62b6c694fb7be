/*
 * Checks the player ship: a whole run through Program.Main, movement and firing, the dash with its
 * cooldown and afterimage, temporary boosts and the wreck, all driven through Input and the Engine
 * clock.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    [Fact]
    public void PlayRunsTheLevelAndPrintsWhatHappened()
    {
        // The summary line must show a positive score and a high score of 0, because GameTest
        // clears PlayerPrefs before each test.
        string output = Output(() => Program.Main(new[] { "10" }));

        Assert.Contains("destroyed", output);
        Assert.Matches(@"Score [1-9]\d*, high score 0, player health \d, upgrade level \d, enemies left \d+", output);
    }

    [Fact]
    public void ShipMovesWithTheAxesAndFiresEveryFireRate()
    {
        Scene s = Scene.Build();
        Input.SetAxis("Horizontal", 1);
        Input.Press(KeyCode.Space);
        Engine.Run(1);

        // From x = -6 at moveSpeed 5, one second brings the ship to about -1. A fireRate of 0.3
        // gives shots near 0.02, 0.32, 0.62 and 0.92 s, which makes 4 bullets.
        Assert.InRange(s.player.transform.position.x, -1.2f, -1f);
        Assert.Equal(4, Named("Bullet(Clone)").Length);
        Assert.All(All<Bullet>(), b => Assert.Equal(20, b.GetComponent<Rigidbody2D>().linearVelocity.x));
    }

    [Fact]
    public void DashWaitsForTheCooldownAndLeavesAnAfterimage()
    {
        Scene s = Scene.Build();
        Input.SetAxis("Vertical", 1);
        Engine.Run(1.9f);
        Input.Press(KeyCode.LeftShift);
        Engine.Step();
        // At 1.92 s the dash is refused and lastDashTime stays 0, while at 2.02 s it goes through,
        // so the cooldown ends between the two.
        Assert.Equal(0, s.player.lastDashTime);
        Input.Release(KeyCode.LeftShift);
        Engine.Run(0.1f);

        float y = s.player.transform.position.y + 0.1f; // After this frame's move
        Input.Press(KeyCode.LeftShift);
        Engine.Step();

        Assert.Equal(Time.time, s.player.lastDashTime);
        // The dash moves the ship 3 along the held vertical axis, and the afterimage is left where
        // the ship stood before it.
        Assert.Equal(y + 3, s.player.transform.position.y, 3);
        Assert.Equal(y, Assert.Single(All<Afterimage>()).transform.position.y, 3);
    }

    [Fact]
    public void BoostShortensFireRateAndRaisesSpeedUntilItsTimeIsUp()
    {
        Scene s = Scene.Build();
        Engine.Step();
        // The arguments are (1, 1.5, 2): 0.3 / 1.5 = 0.2 and 5 × 2 = 10, and both must still hold
        // after 0.98 s and be gone one Step later, when the boost has run 1 s.
        s.player.ApplyTemporaryBoost(1, 1.5f, 2);
        Assert.Equal(0.2f, s.player.fireRate, 3);
        Assert.Equal(10, s.player.moveSpeed);

        Engine.Run(0.98f);
        Assert.Equal(10, s.player.moveSpeed);
        Engine.Step();
        Assert.Equal(0.3f, s.player.fireRate, 3);
        Assert.Equal(5, s.player.moveSpeed);
    }

    [Fact]
    public void WreckNeitherMovesNorFires()
    {
        Scene s = Scene.Build();
        Engine.Step();
        s.playerHealth.TakeDamage(3);
        Input.SetAxis("Horizontal", 1);
        Input.Press(KeyCode.Space);
        Engine.Run(0.5f);

        // A wreck stays at its start x of -6 even with the axis held.
        Assert.Equal(-6, s.player.transform.position.x);
        Assert.Empty(All<Bullet>());
    }

    [Fact]
    public void AfterimageTakesTheShipsSpriteAndFadesOut()
    {
        Scene s = Scene.Build();
        Engine.Run(2);
        Input.Press(KeyCode.LeftShift);
        Engine.Step();
        SpriteRenderer afterimage = Assert.Single(All<Afterimage>()).GetComponent<SpriteRenderer>();
        Assert.Equal(s.player.GetComponent<SpriteRenderer>().sprite, afterimage.sprite);

        Engine.Run(0.2f);
        Assert.Equal(0.6f, afterimage.color.a, 2);
        Engine.Run(0.3f);
        // The afterimage must be gone about half a second after the dash.
        Assert.True(afterimage == null);
    }
}
