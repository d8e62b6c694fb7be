// The start: does the host's part that Unity would do. It builds the scene from the game's classes,
// starts the music, presses the keys and runs the frames of the Unity stand-in in stubs/.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene as a scene file would hold it; the tests build it too. Its objects are activated
/// together once their fields are set, so every Awake sees a filled object.
/// </summary>
public class Scene
{
    /// <summary>
    /// Prefabs for Instantiate. Each one is a child of the inactive Prefabs object, so it never
    /// runs itself; only its copies run.
    /// </summary>
    public GameObject playerBullet, level3Bullet, enemyBullet, redCore, greenCore, blueCore;
    public AudioManager audioManager;
    public ScoreManager scoreManager;
    public DropItemManager dropItemManager;
    public UpgradeManager upgradeManager;
    public GameOverManager gameOverManager;
    public UIManager uiManager;
    public PlayerController player;
    public Health playerHealth;
    public List<EnemyBehaviour> enemies = new List<EnemyBehaviour>();

    /// <summary>
    /// Every parentless object made through Make, kept inactive until the end of Build and then
    /// switched on in the order it was made.
    /// </summary>
    private readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// Created directly rather than through Make, so it is not in roots and stays inactive for good
    /// once Build switches it off.
    /// </summary>
    private readonly GameObject prefabs = new GameObject("Prefabs");

    /// <summary>
    /// Each tuple becomes one enemy of that type at that position. An empty call builds the scene
    /// with no enemies.
    /// </summary>
    public static Scene Build(params (EnemyBehaviour.EnemyType type, Vector2 position)[] enemyList)
    {
        Scene s = new Scene();
        // Switched off before any prefab is attached, so no component under it gets Awake or
        // Start.
        s.prefabs.SetActive(false);
        // Player bullets share the Player tag with the ship, and enemy bullets share the Enemy tag
        // with the enemies.
        s.playerBullet = s.BulletPrefab("Bullet", "Player", false);
        s.level3Bullet = s.BulletPrefab("Level3Bullet", "Player", true);
        s.enemyBullet = s.BulletPrefab("EnemyBullet", "Enemy", false);
        s.redCore = s.CorePrefab(CoreItem.CoreType.Red);
        s.greenCore = s.CorePrefab(CoreItem.CoreType.Green);
        s.blueCore = s.CorePrefab(CoreItem.CoreType.Blue);
        GameObject wingman = s.Make("Wingman", "Player", s.prefabs);
        wingman.AddComponent<SpriteRenderer>();
        GameObject afterimage = s.Make("Afterimage", "Untagged", s.prefabs);
        afterimage.AddComponent<SpriteRenderer>();
        afterimage.AddComponent<Afterimage>();

        s.audioManager = s.Make("AudioManager").AddComponent<AudioManager>();
        // Only the music track loops. Play starts it by this same name, "Music".
        s.audioManager.musicTracks = new[] { Sound("Music", true) };
        s.audioManager.soundEffects = new[] { Sound("RedCore"), Sound("GreenCore"), Sound("Upgrade"), Sound("DashReady") };

        s.scoreManager = s.Make("ScoreManager").AddComponent<ScoreManager>();
        s.dropItemManager = s.Make("DropItemManager").AddComponent<DropItemManager>();
        // These fields are private, so they are set through reflection.
        SetField(s.dropItemManager, "redCorePrefab", new DropItemManager.ItemDrop { itemPrefab = s.redCore });
        SetField(s.dropItemManager, "greenCorePrefab", new DropItemManager.ItemDrop { itemPrefab = s.greenCore });
        SetField(s.dropItemManager, "blueCorePrefab", new DropItemManager.ItemDrop { itemPrefab = s.blueCore });

        s.upgradeManager = s.Make("UpgradeManager").AddComponent<UpgradeManager>();
        s.upgradeManager.wingmanPrefab = wingman;
        // Five levels, held in list order from index 0. Levels 1 and 2 fire playerBullet, levels 3
        // to 5 fire level3Bullet, and only levels 4 and 5 have wingmen.
        for (int level = 1; level <= 5; level++)
        {
            s.upgradeManager.upgradeLevels.Add(new UpgradeManager.UpgradeLevel
            {
                playerSprite = new Sprite("ShipLevel" + level),
                bulletPrefab = level < 3 ? s.playerBullet : s.level3Bullet,
                hasWingmen = level >= 4
            });
        }

        s.gameOverManager = s.Make("GameOver").AddComponent<GameOverManager>();
        // Made as a child of GameOver, so it is not in roots. Hiding it here keeps it hidden after
        // Build switches the roots on.
        GameObject panel = s.Make("GameOverPanel", "Untagged", s.gameOverManager.gameObject);
        panel.SetActive(false);
        s.gameOverManager.gameOverPanel = panel;
        s.gameOverManager.finalScoreText = s.Make("FinalScore", "Untagged", panel).AddComponent<Text>();
        s.gameOverManager.highScoreText = s.Make("HighScore", "Untagged", panel).AddComponent<Text>();

        GameObject container = s.Make("UI");
        s.uiManager = s.Make("HUD").AddComponent<UIManager>();
        s.uiManager.uiContainer = container;
        s.uiManager.fullHeart = new Sprite("FullHeart");
        s.uiManager.emptyHeart = new Sprite("EmptyHeart");
        // Three hearts, the same count as Health's default maxHealth of 3.
        s.uiManager.healthHearts = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            s.uiManager.healthHearts[i] = s.Make("Heart" + i, "Untagged", container).AddComponent<Image>();
        }
        s.uiManager.dashCooldownImage = s.Make("DashCooldown", "Untagged", container).AddComponent<Image>();
        s.uiManager.scoreText = s.Make("Score", "Untagged", container).AddComponent<Text>();
        // ScoreManager writes to the same Text component the HUD shows.
        SetField(s.scoreManager, "scoreText", s.uiManager.scoreText);

        GameObject ship = s.Make("Player", "Player");
        // The player starts on the left at x = -6, and the enemies start at x = 10 and beyond.
        ship.transform.position = new Vector3(-6, 0, 0);
        s.player = ship.AddComponent<PlayerController>();
        s.player.afterimagePrefab = afterimage;
        s.playerHealth = ship.AddComponent<Health>();
        ship.AddComponent<SpriteRenderer>();
        // Gravity is turned off so the ship only moves by the velocity PlayerController sets.
        ship.AddComponent<Rigidbody2D>().gravityScale = 0;
        ship.AddComponent<CircleCollider2D>();

        for (int i = 0; i < 2; i++)
        {
            // Two scrollers, at x = 0 and x = 17.8, both at z = 10.
            s.Make("Background" + i).AddComponent<BackgroundScroller>().transform.position = new Vector3(17.8f * i, 0, 10);
        }

        foreach ((EnemyBehaviour.EnemyType type, Vector2 position) in enemyList)
        {
            // The enemy's name is its type's name, and its Enemy tag matches its bullets.
            GameObject enemy = s.Make(type.ToString(), "Enemy");
            enemy.transform.position = position;
            EnemyBehaviour behaviour = enemy.AddComponent<EnemyBehaviour>();
            behaviour.enemyType = type;
            behaviour.bulletPrefab = s.enemyBullet;
            enemy.AddComponent<Health>();
            enemy.AddComponent<Rigidbody2D>().gravityScale = 0;
            enemy.AddComponent<CircleCollider2D>();
            s.enemies.Add(behaviour);
        }

        // Only now do the roots become active, after every field above has been set.
        foreach (GameObject root in s.roots)
        {
            root.SetActive(true);
        }
        return s;
    }

    // Sets a field as the scene file would, private serialized ones included.
    public static void SetField(object target, string field, object value)
    {
        // If no instance field of that name is found on the target's own type or as a public
        // inherited field, GetField returns null and the call throws NullReferenceException. A
        // private field declared on a base class is not found. A value of the wrong type throws
        // ArgumentException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    private static AudioManager.Sound Sound(string name, bool loop = false)
    {
        return new AudioManager.Sound { name = name, clip = new AudioClip(name), loop = loop };
    }

    // A root object waits inactive until the whole scene is built; a child joins its parent.
    private GameObject Make(string name, string tag = "Untagged", GameObject parent = null)
    {
        // The tag is set here because Make's callers never change it afterwards.
        GameObject go = new GameObject(name) { tag = tag };
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        else
        {
            go.SetActive(false);
            roots.Add(go);
        }
        return go;
    }

    private GameObject BulletPrefab(string name, string tag, bool isLevel3)
    {
        GameObject go = Make(name, tag, prefabs);
        Bullet bullet = go.AddComponent<Bullet>();
        // The bullet's bulletTag is always the same as its object's tag.
        bullet.bulletTag = tag;
        bullet.isLevel3Bullet = isLevel3;
        go.AddComponent<Rigidbody2D>().gravityScale = 0;
        go.AddComponent<CircleCollider2D>().radius = 0.2f;
        return go;
    }

    private GameObject CorePrefab(CoreItem.CoreType type)
    {
        // The enum name is joined to "Core", so CoreType.Red gives the name "RedCore".
        GameObject go = Make(type + "Core", "Untagged", prefabs);
        // coreType is private, so it is set through SetField.
        SetField(go.AddComponent<CoreItem>(), "coreType", type);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>();
        return go;
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        // Run as "dropdown a b", this prints the sample's text and returns. Arguments that are not
        // integers make int.Parse throw.
        if (args.Length == 3 && args[0] == "dropdown")
        {
            System.Console.WriteLine(Dropdown(int.Parse(args[1]), int.Parse(args[2])));
            return;
        }
        // The only argument is the run length in seconds, parsed with the invariant culture so
        // "12.5" reads the same everywhere. Without it the run lasts 30 seconds.
        Scene scene = Play(args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 30f);
        System.Console.WriteLine($"Score {scene.scoreManager.GetScore()}, high score {scene.scoreManager.GetHighScore()}, " +
            $"player health {scene.playerHealth.currentHealth}, upgrade level {scene.upgradeManager.GetCurrentLevel()}, " +
            $"enemies left {Object.FindObjectsOfType<EnemyBehaviour>().Length}");
    }

    // One of each enemy type, twice, along the level; the player holds fire, sweeps up and down
    // and dashes whenever the dash is ready.
    public static Scene Play(float seconds)
    {
        Engine.Reset();
        // A fixed seed makes Random give the same draws on every run.
        Random.InitState(13);
        System.Array types = System.Enum.GetValues(typeof(EnemyBehaviour.EnemyType));
        List<(EnemyBehaviour.EnemyType, Vector2)> enemies = new List<(EnemyBehaviour.EnemyType, Vector2)>();
        // The loop makes twice as many enemies as there are types. Enemy i takes type i mod the
        // type count, x = 10 + 3i and y = i mod 5 - 2. So i = 0 is at (10, -2), i = 1 at (13, -1)
        // and i = 5 at (25, -2).
        for (int i = 0; i < 2 * types.Length; i++)
        {
            enemies.Add(((EnemyBehaviour.EnemyType)types.GetValue(i % types.Length), new Vector2(10 + 3 * i, i % 5 - 2)));
        }
        Scene scene = Scene.Build(enemies.ToArray());
        scene.audioManager.PlayMusic("Music");

        // Space is never released, so PlayerController fires again each time fireRate has passed.
        Input.Press(KeyCode.Space);
        float vertical = 1f;
        // The 0.001 margin stops a clock that rounds to just under the target from running one
        // extra frame. A 30-second run is 1500 frames.
        while (Time.time < seconds - 0.001f)
        {
            float y = scene.player.transform.position.y;
            // The ship turns down above y = 2.5 and up below y = -2.5. Between those bounds it
            // keeps its last direction.
            vertical = y > 2.5f ? -1f : y < -2.5f ? 1f : vertical;
            Input.SetAxis("Vertical", vertical);
            // This check repeats PlayerController's cooldown test with the time before Step
            // advances the clock, so the controller sees a later time and accepts the dash.
            // lastDashTime starts at 0, so the first dash comes after the 2-second cooldown.
            if (Time.time - scene.player.lastDashTime >= scene.player.dashCooldown)
            {
                Input.Press(KeyCode.LeftShift);
            }
            Engine.Step();
            // Releasing the key at once lets the next Press count as a new key-down, since Press
            // marks only keys that were not already held.
            Input.Release(KeyCode.LeftShift);
        }
        return scene;
    }

    // TextMesh Pro's dropdown sample: -1 stands for no pick.
    public static string Dropdown(int withoutPlaceholder, int withPlaceholder)
    {
        Engine.Reset();
        GameObject canvas = new GameObject("Canvas");
        DropdownSample sample = canvas.AddComponent<DropdownSample>();
        TextMeshProUGUI text = canvas.AddComponent<TextMeshProUGUI>();
        TMP_Dropdown without = new GameObject("Dropdown").AddComponent<TMP_Dropdown>();
        TMP_Dropdown with = new GameObject("DropdownWithPlaceholder").AddComponent<TMP_Dropdown>();
        // Each value is an option index, where -1 means no option was picked.
        without.value = withoutPlaceholder;
        with.value = withPlaceholder;
        Scene.SetField(sample, "text", text);
        Scene.SetField(sample, "dropdownWithoutPlaceholder", without);
        Scene.SetField(sample, "dropdownWithPlaceholder", with);
        sample.OnButtonClick();
        // The sample writes its result into text, which is read back here.
        return text.text;
    }
}
