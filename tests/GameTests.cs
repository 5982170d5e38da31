/*
 * Drives the game through scene loads, text commands and frame steps, then checks the screen
 * summary from Program.Screen, GlobalData, PlayerPrefs and live object state. xunit builds a new
 * instance for each test, so the constructor resets the shared statics before every test. Load
 * must come before Find, Player, Spawn or Hit, because those look up objects that exist only in a
 * loaded scene. Output captures console text so tests can assert on the ad log lines.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

// One class, so xunit runs the tests one at a time over the engine stand-in's static state.
public class GameTests
{
    /// <summary>
    /// Runs before every test. Seeding Random with 1 makes spawns repeat from run to run.
    /// PlayerSkin {1, 0} leaves character 0 owned and character 1 locked, which is the state the
    /// purchase test relies on. FirstTutor true skips the tutorial; the tutorial test sets it false
    /// to see it.
    /// </summary>
    public GameTests()
    {
        Scenes.Register();
        Random.InitState(1);
        PlayerPrefs.DeleteAll();
        GlobalData.currentPlayer = 0;
        GlobalData.Coin = 0;
        // Fresh two-slot arrays, one slot per character, so one test's distances cannot leak into
        // the next.
        GlobalData.Distance = new float[2];
        GlobalData.BestDistance = new float[2];
        GlobalData.PlayerSkin = new[] { 1, 0 };
        GlobalData.FirstStart = true;
        GlobalData.countAds = 1;
        GameManager.FirstTutor = true;
    }

    /// <summary>
    /// Steps one frame after the scene change, so the screen and objects are checked after that
    /// first frame rather than before any frame runs.
    /// </summary>
    static void Load(string scene)
    {
        Engine.Load(scene);
        Engine.Frame();
    }

    /// <summary>
    /// Sends each command to Program.Command in the order given. Key and button names are mixed
    /// with "wait" steps that let game time pass between them.
    /// </summary>
    static void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Program.Command(command);
        }
    }

    /// <summary>
    /// Swaps Console.Out for a StringWriter and restores it in finally. Several lambdas hold
    /// assertions, so a failing assert must not leave later tests writing into this buffer.
    /// </summary>
    static string Output(Action run)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            run();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// Returns null when no such object exists; the callers below then throw on member access.
    /// </summary>
    static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    static Transform Player
    {
        get { return Find<PlayerController>().transform; }
    }

    /// <summary>
    /// Places a clone of enemy prefab number enemy the given distance to the right of the player,
    /// at the player's height.
    /// </summary>
    static GameObject Spawn(int enemy, float ahead)
    {
        return Object.Instantiate(Find<GameManager>().Enemy[enemy], Player.position + new Vector3(ahead, 0), Quaternion.identity);
    }

    /// <summary>
    /// Spawns 1.5 units ahead and waits 0.2 so the running player reaches it. Returns the clone so
    /// tests can check whether it was destroyed, since a destroyed Unity object converts to false.
    /// </summary>
    static GameObject Hit(int enemy)
    {
        GameObject hit = Spawn(enemy, 1.5f);
        Do("wait 0.2");
        return hit;
    }

    [Fact]
    public void LoadingShowsOnceASessionThenAnInterstitial()
    {
        // FirstStart false takes the loading-screen path. Loading is still shown at 6.9 s and gone
        // by 7.3 s. FirstStart then reads true again, so a second menu load skips the loading
        // screen.
        GlobalData.FirstStart = false;
        string ads = Output(() => Load("MainMenu"));
        Assert.Contains("Banner ad loaded: banner-test", ads);
        Do("wait 6.9");
        Assert.EndsWith("shown: Loading", Program.Screen());
        ads = Output(() => Do("wait 0.4"));
        Assert.EndsWith("shown: ", Program.Screen());
        Assert.True(GlobalData.FirstStart);
        Assert.Contains("Interstitial ad shown: interstitial-test", ads);
        Load("MainMenu");
        Assert.EndsWith("shown: ", Program.Screen());
    }

    [Fact]
    public void MenuShowsSavedCoinsAndBestDistance()
    {
        // "Distance0" is the saved best for character 0; the menu copies it into BestDistance[0].
        PlayerPrefs.SetInt("Coin", 120);
        PlayerPrefs.SetFloat("Distance0", 42.5f);
        Load("MainMenu");
        Assert.Contains("Coins=120, Best=42.5 m", Program.Screen());
        Assert.Equal(42.5f, GlobalData.BestDistance[0]);
    }

    [Fact]
    public void ArrowSwitchesCharacterAndBack()
    {
        GlobalData.Distance = new[] { 1.5f, 2.5f };
        Load("MainMenu");
        var menu = Find<MainManager>();
        // Arrow switches from character 0 to 1. The wait gives the swap time to finish before
        // checking images, arrows and background. Locked character 1 shows its price, 300, as the
        // play text, with the Lock panel.
        Do("Arrow", "wait 0.2");
        Assert.True(menu.PlayersImage[1].activeSelf && !menu.PlayersImage[0].activeSelf);
        Assert.True(menu.ArrowImage[0].activeSelf && !menu.ArrowImage[1].activeSelf);
        Assert.Same(menu.BackgroundSprite[1], menu.Background.sprite);
        Assert.Equal("MainMenu: PlayText=300, Coins=0, Best=2.5 m; shown: Lock", Program.Screen());
        Do("Arrow", "wait 0.2");
        Assert.True(menu.PlayersImage[0].activeSelf && menu.ArrowImage[1].activeSelf);
        Assert.Same(menu.BackgroundSprite[0], menu.Background.sprite);
        Assert.Equal("MainMenu: PlayText=Play, Coins=0, Best=1.5 m; shown: ", Program.Screen());
    }

    [Fact]
    public void PlayOnLockedCharacterBuysItWhenCoinsSuffice()
    {
        // 299 is one coin short of the 300 price, so Play buys nothing and writes no "Coin" key.
        // With 350 the purchase leaves 50, saves coins and skin, unlocks Play, and stays in
        // MainMenu.
        GlobalData.Coin = 299;
        Load("MainMenu");
        Do("Arrow", "wait 0.2", "Play", "wait 1");
        Assert.Equal(0, GlobalData.PlayerSkin[1]);
        Assert.Equal(299, GlobalData.Coin);
        Assert.False(PlayerPrefs.HasKey("Coin"));

        GlobalData.Coin = 350;
        Do("Play", "wait 1");
        Assert.Equal(1, GlobalData.PlayerSkin[1]);
        Assert.Equal(50, GlobalData.Coin);
        Assert.Equal(50, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(1, PlayerPrefs.GetInt("PlayerSkin1"));
        Assert.Contains("PlayText=Play", Program.Screen());
        Assert.EndsWith("shown: ", Program.Screen());
        Assert.Equal("MainMenu", Engine.SceneName);
    }

    [Fact]
    public void PlayStartsGameWithChosenCharacter()
    {
        // Both characters are owned, so Play on character 1 loads Game with that character's
        // player, background and midground sprites.
        GlobalData.PlayerSkin = new[] { 1, 1 };
        Load("MainMenu");
        Do("Arrow", "wait 0.2", "Play", "wait 0.6");
        Assert.Equal("Game", Engine.SceneName);
        var gm = Find<GameManager>();
        Assert.Equal(1, GlobalData.currentPlayer);
        Assert.Same(gm.SelectedPlayers[1].transform, Player);
        Assert.False(gm.SelectedPlayers[0].activeSelf);
        Assert.Same(gm.BgSprite[1], gm.BG.GetComponent<Image>().sprite);
        Assert.Same(gm.MgSprite[1], gm.MG.transform.GetChild(0).GetComponent<Image>().sprite);
    }

    [Fact]
    public void KeyDInMenuDeletesSavedData()
    {
        PlayerPrefs.SetInt("Coin", 5);
        Load("MainMenu");
        Do("D");
        Assert.False(PlayerPrefs.HasKey("Coin"));
    }

    [Fact]
    public void FirstGameOfSessionWaitsOnTutorial()
    {
        // With FirstTutor false the game opens paused on the tutorial at (0, -3.5) with 3 hearts.
        // Closing it lets the player run. After Restart it is not shown again, so it appears once
        // per session.
        GameManager.FirstTutor = false;
        Load("Game");
        Do("wait 0.5");
        Assert.EndsWith("shown: Tutorial; player (0.0, -3.5), hearts 3", Program.Screen());
        Assert.True(Find<GameManager>().Pause);
        Do("CloseTutorial", "wait 0.5");
        Assert.True(Player.position.x > 3);
        Do("Restart", "wait 0.4", "wait 0.5");
        Assert.DoesNotContain("Tutorial", Program.Screen());
        Assert.True(Player.position.x > 3);
    }

    [Fact]
    public void RunningGrowsDistanceAndBestAndDrivesParallax()
    {
        // Best starts at 0.5, below what one second of running reaches, so the best follows the
        // distance. Distance is x times 0.1; for example x = 8 gives 0.8 m.
        GlobalData.BestDistance[0] = 0.5f;
        Load("Game");
        Do("wait 1");
        Assert.InRange(Player.position.x, 7, 9);
        Assert.Equal(Player.position.x * 0.1f, GlobalData.Distance[0], 3);
        Assert.Equal(GlobalData.Distance[0], GlobalData.BestDistance[0]);
        Assert.Contains("Distance=" + GlobalData.Distance[0].ToString("0.0") + " m", Program.Screen());
        Assert.Equal(0.8f, Find<GameManager>().BG.GetComponent<Animator>().speed, 3);
    }

    [Fact]
    public void JumpLiftsOnlyFromTheGround()
    {
        Load("Game");
        var gm = Find<GameManager>();
        // Space lifts the player above -3 while the shadow stays at -4. Jump in the air does not
        // raise vertical speed again. After 2 s the player has landed, and Jump lifts once more.
        Do("wait 0.2", "Space", "wait 0.2");
        Assert.True(Player.position.y > -3);
        Assert.Equal(-4, gm._shadowPlayer.position.y, 3);
        var body = Player.GetComponent<Rigidbody2D>();
        float rise = body.velocity.y;
        Do("Jump");
        Assert.True(body.velocity.y < rise);
        Do("wait 2", "Jump", "wait 0.2");
        Assert.True(Player.position.y > -3);
    }

    [Fact]
    public void OneBulletAtATimeWearsDownAnEnemy()
    {
        Load("Game");
        // Enemy type 1 takes two hits. F and Attack together still leave one bullet in flight.
        // After the second hit the muzzle flash remains with no parent, and the enemy is destroyed
        // within 0.4 s.
        var enemy = Spawn(1, 8).GetComponent<Enemy_Controller>();
        Do("F", "Attack");
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Bullet(Clone)");
        Do("wait 0.3");
        Assert.Equal(1, enemy.Health);
        Do("F", "wait 0.2");
        Assert.Equal(0, enemy.Health);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "MuzzleFlash(Clone)" && t.parent == null);
        Do("wait 0.4");
        Assert.False(enemy);
    }

    [Fact]
    public void WorldSpawnsAheadOnlyWhileRunning()
    {
        Load("Game");
        Do("wait 0.1");
        // Platforms appear more than 10 units ahead from the start. After 4 s the ground piece at
        // x = 0 is gone and newer ground lies over 10 units ahead. Every enemy moves left at 2.5,
        // and coins lie ahead.
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Platform(Clone)" && t.position.x > Player.position.x + 10);
        Do("wait 4");
        float x = Player.position.x;
        var grounds = Object.FindObjectsOfType<Generator>().Where(g => g.name == "ground").Select(g => g.transform.position.x).ToList();
        Assert.DoesNotContain(0, grounds);
        Assert.True(grounds.Max() > x + 10);
        var enemies = Object.FindObjectsOfType<Enemy_Controller>();
        Assert.Contains(enemies, e => e.transform.position.x > x);
        Assert.All(enemies, e => Assert.Equal(-2.5f, e.GetComponent<Rigidbody2D>().velocity.x));
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Coin" && t.position.x > x);

        // While paused, nothing new appears in 3 s.
        Do("Pause");
        var before = Object.FindObjectsOfType<Transform>();
        Do("wait 3");
        Assert.Empty(Object.FindObjectsOfType<Transform>().Except(before));
    }

    [Fact]
    public void CoinCountsThenFliesUpFadesAndGoes()
    {
        Load("Game");
        // Steps frames until the first coin is picked up, capped at 500 so the test cannot hang.
        // The collected coin becomes an inactive Generator that rises and fades, then is destroyed
        // within 0.9 s.
        for (int i = 0; i < 500 && GlobalData.Coin == 0; i++)
        {
            Engine.Frame();
        }
        Assert.Equal(1, GlobalData.Coin);
        Assert.Equal(1, Find<GameManager>().RoundMoney);
        var coin = Object.FindObjectsOfType<Generator>().Single(g => g.name == "Coin" && !g.active);
        float y = coin.transform.position.y, alpha = coin.GetComponent<SpriteRenderer>().color.a;
        Do("wait 0.1");
        Assert.True(coin.transform.position.y > y && coin.GetComponent<SpriteRenderer>().color.a < alpha);
        Do("wait 0.8");
        Assert.False(coin);
    }

    [Fact]
    public void HitsCostHeartsUntilGameOverWithAnAdEveryOtherTime()
    {
        // Enemy 0 is destroyed on contact and costs a heart. Enemy 4 goes to its TripClose state.
        // The third hit ends the game with the video button and an interstitial. After Restart,
        // the next game over shows no interstitial, so one appears every other game over.
        Load("Game");
        string ads = Output(() =>
        {
            Assert.False(Hit(0));
            Assert.EndsWith("hearts 2", Program.Screen());
            Assert.Equal("TripClose", Hit(4).GetComponent<Animator>().state);
            Assert.EndsWith("hearts 1", Program.Screen());
            Hit(1);
        });
        Assert.Contains("shown: GameOverMenu, VideoButton;", Program.Screen());
        Assert.EndsWith("hearts 0", Program.Screen());
        Assert.True(Find<GameManager>().Pause);
        Assert.Contains("Interstitial ad shown", ads);

        Do("Restart", "wait 0.4");
        ads = Output(() => Enumerable.Range(0, 3).ToList().ForEach(i => Hit(0)));
        Assert.Contains("GameOverMenu", Program.Screen());
        Assert.DoesNotContain("Interstitial ad shown", ads);
    }

    [Fact]
    public void ExtraLifeComesOnce()
    {
        Load("Game");
        Hit(0);
        Hit(0);
        Hit(0);
        // R grants the extra life: the menu hides, one heart returns and running resumes. The next
        // game over drops the video button. Video still logs a rewarded ad, but the game stays
        // over.
        Do("R");
        Assert.Contains("shown: ; player", Program.Screen());
        Assert.EndsWith("hearts 1", Program.Screen());
        float x = Player.position.x;
        Do("wait 0.2");
        Assert.True(Player.position.x > x);

        Hit(0);
        string ads = Output(() => Do("Video"));
        Assert.Contains("Rewarded video ad shown: video-test", ads);
        Assert.Contains("shown: GameOverMenu;", Program.Screen());
        Assert.EndsWith("hearts 0", Program.Screen());
        Assert.Contains("Rewarded video ad shown: video-test", Output(() => Do("Video")));
    }

    [Fact]
    public void PauseStopsPlayerAndEnemiesUntilClosed()
    {
        Load("Game");
        var enemy = Spawn(0, 6);
        // Pausing freezes both player and enemy positions until ClosePause resumes the run.
        Do("wait 0.1", "Pause", "wait 0.5");
        float x = Player.position.x, enemyX = enemy.transform.position.x;
        Do("wait 1");
        Assert.Equal(x, Player.position.x);
        Assert.Equal(enemyX, enemy.transform.position.x);
        Assert.Contains("shown: PauseMenu;", Program.Screen());
        Do("ClosePause", "wait 0.6");
        Assert.Contains("shown: ;", Program.Screen());
        Assert.True(Player.position.x > x);
    }

    [Fact]
    public void RestartAndMainMenuSaveCoinsAndBestDistance()
    {
        // One second of running stays under the stored best of 100, so Restart saves 100 and the
        // coins, and puts the player back near x = 0. MainMenu saves again and shows the new
        // values.
        GlobalData.BestDistance[0] = 100;
        Load("Game");
        Do("wait 1");
        GlobalData.Coin = 7;
        Do("Restart", "wait 0.4");
        Assert.Equal("Game", Engine.SceneName);
        Assert.True(Player.position.x < 1);
        Assert.Equal(7, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(100, PlayerPrefs.GetFloat("Distance0"));

        GlobalData.Coin = 9;
        GlobalData.BestDistance[0] = 120;
        Do("MainMenu", "wait 0.4");
        Assert.Equal(9, PlayerPrefs.GetInt("Coin"));
        Assert.Equal("MainMenu: PlayText=Play, Coins=9, Best=120.0 m; shown: ", Program.Screen());
    }
}
