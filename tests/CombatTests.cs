/*
 * Checks combat: bullet hits and lifetimes, enemy and player health, scoring and drops, the moves
 * and fire of each enemy type, and cores. Each test builds a Scene from enemy types and start
 * positions, then advances the static Engine with Step or Run(seconds), presses keys through Input
 * and reads the result from the scene's fields and components. All and Named from GameTest go
 * through FindObjectsOfType, so they count only components of active objects, in the order that
 * call returns them. Time.deltaTime is a fixed 0.02, which makes the distances and times below
 * exact sums of frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static EnemyBehaviour.EnemyType;

public class CombatTests : GameTest
{
    private static Health HealthOf(Scene s, int enemy)
    {
        return s.enemies[enemy].GetComponent<Health>();
    }

    [Fact]
    public void BulletDamagesAndPushesItsTargetThenDies()
    {
        Scene s = Scene.Build((GreenBattler, new Vector2(-4, 0)));
        Input.Press(KeyCode.Space);
        // Steps until the first hit lands, however long the bullet takes to get there; one hit
        // takes the enemy from 3 to 2.
        while (HealthOf(s, 0).currentHealth == 3)
        {
            Engine.Step();
        }

        Assert.Equal(2, HealthOf(s, 0).currentHealth);
        // The expected 7 is the enemy's own leftward -3 plus a push of +10 from the hit.
        Assert.Equal(-3 + 10, s.enemies[0].GetComponent<Rigidbody2D>().linearVelocity.x, 3);
        Engine.Step();
        // One more Step is enough for the spent bullet to be gone, so the hit ends it instead of
        // letting it fly on.
        Assert.Empty(All<Bullet>());
    }

    [Fact]
    public void Level3BulletFliesByTranslationThroughItsTargets()
    {
        Scene s = Scene.Build((GreenBattler, new Vector2(-3, 0)), (GreenBattler, new Vector2(-1.5f, 0)));
        // Several tests Step once before calling game methods directly, so that the components
        // have run their first frame.
        Engine.Step();
        s.upgradeManager.TriggerUpgrade();
        s.upgradeManager.TriggerUpgrade();
        Input.Press(KeyCode.Space);
        // Pressing for one Step and then releasing fires exactly one shot.
        Engine.Step();
        Input.Release(KeyCode.Space);
        Engine.Run(0.2f);

        // The two targets stand 1.5 apart, and each loses exactly one health, so the level-3
        // bullet passes through the first instead of stopping there.
        Assert.All(new[] { 0, 1 }, i => Assert.Equal(2, HealthOf(s, i).currentHealth));
        Bullet bullet = Assert.Single(All<Bullet>());
        Assert.True(bullet.isLevel3Bullet);
        // Zero velocity on its body shows that the bullet moves by Translate, not by physics.
        Assert.Equal(0, bullet.GetComponent<Rigidbody2D>().linearVelocity.x);
    }

    [Fact]
    public void BulletVanishesAfterItsLifetime()
    {
        Scene.Build();
        Input.Press(KeyCode.Space);
        Engine.Step();
        Input.Release(KeyCode.Space);
        // The shot from the first Step has lived 0.02 + 3.98 = 4 s here and still exists; the two
        // further frames of Run(0.04) must remove it.
        Engine.Run(3.98f);
        Assert.Single(All<Bullet>());
        Engine.Run(0.04f);
        Assert.Empty(All<Bullet>());
    }

    [Fact]
    public void EnemyAtZeroScoresDropsAndIsDestroyed()
    {
        Scene s = Scene.Build((BlueBattler, new Vector2(5, 0)));
        Engine.Step();
        // Damage of 5 and then 1: only the second hit must finish the BlueBattler, and the
        // following Step completes its destruction.
        HealthOf(s, 0).TakeDamage(5);
        HealthOf(s, 0).TakeDamage(1);
        Engine.Step();

        // Assert.True with == is needed because only the overloaded operator makes a destroyed
        // object equal to null; Assert.Null compares the plain reference and would fail.
        Assert.True(s.enemies[0] == null);
        Assert.Equal(100, s.scoreManager.GetScore());
        Assert.Single(Named("BlueCore(Clone)"));
    }

    [Fact]
    public void PlayerHealsUpToMaxAndTurnsToAWreckThatTakesNoMoreDamage()
    {
        Scene s = Scene.Build();
        Engine.Step();
        s.playerHealth.TakeDamage(2);
        // From 3, damage of 2 leaves 1, and restoring 5 stops at the maximum of 3.
        s.playerHealth.RestoreHealth(5);
        Assert.Equal(3, s.playerHealth.currentHealth);

        s.playerHealth.TakeDamage(5);
        Assert.Equal(0, s.playerHealth.currentHealth);
        Assert.True(s.playerHealth.isWreckage);
        // Once wrecked at 0, healing still works (0 + 1 = 1) but the next damage is ignored, so
        // health stays at 1.
        s.playerHealth.RestoreHealth(1);
        s.playerHealth.TakeDamage(1);
        Assert.Equal(1, s.playerHealth.currentHealth);
    }

    [Fact]
    public void MostEnemiesMoveLeftAtBaseSpeed()
    {
        Scene s = Scene.Build((GreenBomber, new Vector2(10, 1)));
        Engine.Run(1);
        // Fifty 0.02 s frames at speed 3 carry the bomber from x = 10 to 7, with y unchanged.
        Assert.Equal(10 - 3, s.enemies[0].transform.position.x, 3);
        Assert.Equal(1, s.enemies[0].transform.position.y);
    }

    [Fact]
    public void PurpleBattlerChasesInsideItsBandAndGivesUpOnceBehind()
    {
        Scene s = Scene.Build((PurpleBattler, new Vector2(4, 0)));
        Rigidbody2D body = s.enemies[0].GetComponent<Rigidbody2D>();
        Engine.Step();
        // Starting at x = 4 it is not chasing yet and keeps the base -3.
        Assert.Equal(-3, body.linearVelocity.x);

        s.enemies[0].transform.position = new Vector3(-3, 4, 0);
        Engine.Step();
        // From (-3, 4), the way to (-6, 0) is (-3, -4), of length 5; the unit vector (-0.6, -0.8)
        // times speed 4 gives (-2.4, -3.2).
        Assert.Equal(-3 * 4 / 5f, body.linearVelocity.x, 3);
        Assert.Equal(-4 * 4 / 5f, body.linearVelocity.y, 3);

        s.enemies[0].transform.position = new Vector3(-7, 0, 0);
        Engine.Step();
        // At x = -7, one unit past -6, it still turns back at speed 4; at -8.5 it has given up and
        // drifts at -3 again.
        Assert.Equal(4, body.linearVelocity.x, 3);
        s.enemies[0].transform.position = new Vector3(-8.5f, 0, 0);
        Engine.Step();
        Assert.Equal(-3, body.linearVelocity.x);
    }

    [Fact]
    public void YellowScoutLeadsThreeToFiveGreenScoutsInAFormation()
    {
        Scene s = Scene.Build((YellowScout, new Vector2(10, 0)));
        Engine.Run(2);

        Vector3 leader = s.enemies[0].transform.position;
        EnemyBehaviour[] minions = All<EnemyBehaviour>().Where(e => e.enemyType == GreenScout).ToArray();
        int n = minions.Length;
        Assert.InRange(n, 3, 5);
        // The three shapes the test accepts, as offsets of minion i from the leader: a line
        // trailing at 0.8 steps, a column 0.8 behind centred on the leader's y, and a V. For n = 3
        // the column gives y offsets -0.8, 0 and 0.8, and the V gives (0, -0.4), (-0.4, 0) and
        // (-0.8, -0.4).
        System.Func<int, Vector2>[] formations =
        {
            i => new Vector2(-i * 0.8f, 0),
            i => new Vector2(-0.8f, (i - (n - 1) / 2f) * 0.8f),
            i => new Vector2(-i * 0.4f, -System.Math.Abs(i - (n - 1) / 2f) * 0.4f)
        };
        // Passes only if every minion, in the order All returns them, sits within 0.01 of the same
        // shape's slot i.
        Assert.Contains(formations, offset => Enumerable.Range(0, n).All(i =>
            ((Vector2)(minions[i].transform.position - leader) - offset(i)).magnitude < 0.01f));
    }

    [Fact]
    public void RedBomberStopsThenSweepsAndFiresOnlyWhileSweeping()
    {
        Scene s = Scene.Build((RedBomber, new Vector2(6, 0)));
        Engine.Run(0.3f);
        // No bullets during the first 0.3 s, while it is still moving in.
        Assert.Empty(All<Bullet>());

        Engine.Run(2);
        Transform bomber = s.enemies[0].transform;
        // By 2.3 s it has stopped just short of x = 5, sweeps vertically at speed 3 inside ±2.1,
        // and has fired twice in that time.
        Assert.InRange(bomber.position.x, 4.9f, 5f);
        Assert.InRange(bomber.position.y, -2.1f, 2.1f);
        Assert.Equal(3, System.Math.Abs(bomber.GetComponent<Rigidbody2D>().linearVelocity.y));
        Assert.Equal(2, All<Bullet>().Length);

        // Stopping above the band, it heads down into it instead of turning on the spot.
        Transform high = Scene.Build((RedBomber, new Vector2(4, 3))).enemies[0].transform;
        Engine.Run(0.5f);
        Assert.InRange(high.position.y, -2.1f, 2f);
    }

    [Fact]
    public void RedBattlerFiresLeftEveryFireRateTaggedEnemy()
    {
        Scene.Build((RedBattler, new Vector2(8, 3)));
        Engine.Run(1);
        // After one second exactly one bullet exists, tagged Enemy and flying left at 20.
        Bullet bullet = Assert.Single(All<Bullet>());
        Assert.Equal("Enemy", bullet.gameObject.tag);
        Assert.Equal(-20, bullet.GetComponent<Rigidbody2D>().linearVelocity.x);
        Engine.Run(0.02f);
        // A second bullet appears in the frame right after Run(1) ends.
        Assert.Equal(2, All<Bullet>().Length);
    }

    [Fact]
    public void DropChanceIsBaseTimesRarityAndGreenGrowsWithMissingHealth()
    {
        Scene s = Scene.Build();
        Engine.Step();
        // The drops are told apart by side: GreenScout drops go to x > 0 and RedBomber drops to x
        // < 0. The expected rates are about 10% (70 to 130) and 50% (450 to 550), and no GreenCore
        // drops while the player is at full health.
        for (int i = 0; i < 1000; i++)
        {
            s.dropItemManager.DropItem(GreenScout, Vector3.right);
            s.dropItemManager.DropItem(RedBomber, Vector3.left);
        }
        Assert.Empty(Named("GreenCore(Clone)"));
        Assert.InRange(All<CoreItem>().Count(c => c.transform.position.x > 0), 70, 130);
        Assert.InRange(All<CoreItem>().Count(c => c.transform.position.x < 0), 450, 550);

        // With 2 of 3 health missing, about a third of 1000 RedBomber drops (290 to 380) must now
        // be GreenCores.
        s.playerHealth.TakeDamage(2);
        for (int i = 0; i < 1000; i++)
        {
            s.dropItemManager.DropItem(RedBomber, Vector3.left);
        }
        Assert.InRange(Named("GreenCore(Clone)").Length, 290, 380);
    }

    [Fact]
    public void DroppedCoreFliesOffAndAMissingPrefabIsReported()
    {
        Scene s = Scene.Build();
        s.dropItemManager.DropItem(BlueBattler, Vector3.right);
        Rigidbody2D core = Assert.Single(All<CoreItem>()).GetComponent<Rigidbody2D>();
        // A dropped core gets a velocity of 0.5 to 2 and a spin within ±90.
        Assert.InRange(core.linearVelocity.magnitude, 0.5f, 2f);
        Assert.InRange(core.angularVelocity, -90, 90);

        // An empty ItemDrop has no itemPrefab, so dropping must print that error instead of making
        // a core.
        Scene.SetField(s.dropItemManager, "blueCorePrefab", new DropItemManager.ItemDrop());
        Assert.Contains("itemPrefab is null", Output(() => s.dropItemManager.DropItem(BlueBattler, Vector3.right)));
    }

    [Fact]
    public void CoresTouchedByThePlayerApplyTheirEffectWithTheirSound()
    {
        Scene s = Scene.Build();
        Engine.Step();
        s.playerHealth.TakeDamage(1);
        string output = Output(() =>
        {
            // Cores placed on the player are touched in the next Step. Speed must go from 5 to 6,
            // health from 2 back to 3 and the upgrade level from 1 to 2, each effect with its
            // sound, and every core must be used up.
            foreach (GameObject core in new[] { s.redCore, s.greenCore, s.blueCore })
            {
                Object.Instantiate(core, s.player.transform.position, Quaternion.identity);
            }
            Engine.Step();
        });

        Assert.Equal(6, s.player.moveSpeed, 3);
        Assert.Equal(3, s.playerHealth.currentHealth);
        Assert.Equal(2, s.upgradeManager.GetCurrentLevel());
        Assert.Contains("one shot RedCore", output);
        Assert.Contains("one shot GreenCore", output);
        Assert.Contains("one shot Upgrade", output);
        Assert.Empty(All<CoreItem>());
    }
}
