/*
 * The engine builds a scene by calling the method registered under its name, so MainMenu and Game
 * create every object afresh on each load. They also wire the references the scene's scripts read:
 * MainManager's images and titles, GameManager's panels, prefabs and players, and each
 * PlayerController's checks and effects. Make creates a GameObject and sets its parent before its
 * position, so x and y are offsets from that parent. Thing builds the collidable objects as a
 * tagged sprite with a box of the same size. Both scenes end by adding the ad runner.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the MainMenu and Game scenes in code, as their scene files would, with blank placeholder
/// sprites. Prefabs stay inactive in the scene until they are instantiated.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Ground and platforms are put on this layer, and the player's ground mask is built from it as
    /// 1 &lt;&lt; 8 = 256. OverlapCircle matches only colliders whose layer bit is set in that
    /// mask.
    /// </summary>
    const int GroundLayer = 8;

    public static void Register()
    {
        Engine.Register("MainMenu", MainMenu);
        Engine.Register("Game", Game);
    }

    /// <summary>
    /// SetParent keeps the world position of the new object at the origin, and localPosition then
    /// overrides it. So with a parent, x and y are relative to it; without one, they are world
    /// coordinates.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y);
        go.SetActive(active);
        return go;
    }

    static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component, new()
    {
        return Make(name, parent, active: active).AddComponent<T>();
    }

    /// <summary>
    /// The sprite and the box share width and height, so what is drawn is what collides. trigger
    /// decides whether contacts send OnTriggerEnter2D or OnCollisionEnter2D. A trigger box is also
    /// skipped when a falling body lands, so nothing stands on it.
    /// </summary>
    static GameObject Thing<T>(string name, string tag, float width, float height, bool trigger, bool active = false) where T : Collider2D, new()
    {
        var go = Make(name, active: active);
        go.tag = tag;
        go.AddComponent<SpriteRenderer>().sprite = new Sprite(width, height);
        var box = go.AddComponent<T>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return go;
    }

    /// <summary>
    /// Two blank 1 by 1 sprites, so each background sprite array has two entries.
    /// </summary>
    static Sprite[] Blanks()
    {
        return new[] { new Sprite(1, 1), new Sprite(1, 1) };
    }

    /// <summary>
    /// The ids are set right after AddComponent and before any frame runs, so they are already in
    /// place when Awake or Start first runs.
    /// </summary>
    static void Ads()
    {
        var ads = Make<Admob_Runner>("Admob");
        ads._bannerId = "banner-test";
        ads._interstitialId = "interstitial-test";
        ads._videoId = "video-test";
    }

    static void MainMenu()
    {
        var mn = Make<MainManager>("MainManager");
        mn.PlayersImage = new GameObject[2];
        mn.ArrowImage = new GameObject[2];
        // PlayersImage and ArrowImage both hold one entry per character, indexed 0 and 1. The Lock
        // child starts inactive; since "Lock" is one of the panel names the host reports, it is
        // listed only once something activates it and its card.
        for (int i = 0; i < 2; i++)
        {
            mn.PlayersImage[i] = Make("Character" + i, active: false);
            Make<Image>("Player Body", mn.PlayersImage[i].transform);
            Make("Lock", mn.PlayersImage[i].transform, active: false);
            var button = Make("PlayButton", mn.PlayersImage[i].transform);
            Make<Text>("PlayText", button.transform);
            Make("CoinIcon", button.transform, active: false);
            mn.ArrowImage[i] = Make("Arrow" + i);
        }
        // Loading starts inactive and is linked both ways: the manager holds its object and
        // Loading holds the manager.
        var loading = Make<Loading>("Loading", active: false);
        loading.MN = mn;
        mn.Loading = loading.gameObject;
        // The listener sits on its own camera object. That is the only Camera in MainMenu, so
        // Camera.main finds it there.
        mn.listener = Make<Camera>("Main Camera").gameObject.AddComponent<AudioListener>();
        mn.Background = Make<Image>("Background");
        mn.BackgroundSprite = Blanks();
        mn.CoinTitle = new[] { Make<Text>("Coins") };
        mn.DistanceTitle = new[] { Make<Text>("Best") };
        mn.WhitePanel = Make<Animator>("WhitePanel");
        mn.BlackPanel = Make<Animator>("BlackPanel");
        Ads();
    }

    /// <summary>
    /// Each backdrop is an animated Image with one child Image named with " Copy", so two images
    /// move together under one Animator.
    /// </summary>
    static GameObject Backdrop(string name)
    {
        var image = Make<Image>(name);
        image.gameObject.AddComponent<Animator>();
        Make<Image>(name + " Copy", image.transform);
        return image.gameObject;
    }

    /// <summary>
    /// Coins and chests are both tagged Coin and are triggers, so touching a collider with a body
    /// sends OnTriggerEnter2D, not a collision message.
    /// </summary>
    static GameObject Pickup(string name, float size)
    {
        var pickup = Thing<Collider2D>(name, "Coin", size, size, true);
        pickup.AddComponent<Generator>();
        pickup.AddComponent<AudioSource>();
        return pickup;
    }

    static void Game()
    {
        var gm = Make<GameManager>("GameManager");
        // Tutorial, PauseMenu and GameOverMenu carry panel names the host reports, and all start
        // hidden.
        gm.Tutorial = Make("Tutorial", active: false);
        gm.PauseMenu = Make<Animator>("PauseMenu", active: false).gameObject;
        gm.GameOverMenu = Make("GameOverMenu", active: false);
        gm.BlackPanel = Make<Animator>("BlackPanel");
        gm.CoinTitle = Make<Text>("Coins");
        // Index 0 of each title array is the in-play label and index 1 sits under GameOverMenu, so
        // the second is found only while that menu is active.
        gm.RoundMoneyTitle = new[] { Make<Text>("RoundMoney"), Make<Text>("OverMoney", gm.GameOverMenu.transform) };
        gm.DistanceTitle = new[] { Make<Text>("Distance"), Make<Text>("OverDistance", gm.GameOverMenu.transform) };
        // VideoButton is a child of GameOverMenu, so it can show only while the menu is active.
        var video = Make("VideoButton", gm.GameOverMenu.transform);
        gm.BG = Backdrop("BG");
        gm.MG = Backdrop("MG");
        gm.BgSprite = Blanks();
        gm.MgSprite = Blanks();
        gm._shadowPlayer = Make<SpriteRenderer>("Shadow").transform;
        // The three hearts are shared by both players, so whichever player is chosen lights the
        // same images; the host counts the active ones.
        var hearts = new GameObject[3];
        for (int i = 0; i < hearts.Length; i++)
        {
            hearts[i] = Make<Image>("Heart" + i).gameObject;
        }

        // One flash is shared by both players and all four enemies, and one bullet prefab by both
        // players. The bullet's gravity scale of 0 keeps its velocity unchanged in the physics
        // step.
        var flash = Make<SpriteRenderer>("MuzzleFlash", active: false).gameObject;
        var bullet = Thing<Collider2D>("Bullet", "Bullet", 0.4f, 0.2f, true);
        bullet.AddComponent<Rigidbody2D>().gravityScale = 0;
        // The coin check below is parented to SelectedPlayers[GlobalData.currentPlayer], so that
        // value must be 0 or 1 when Game is built, or the index throws.
        gm.SelectedPlayers = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            // At y -3.5, the player's 1-unit box has its bottom at -4, the same height as the top
            // of the ground (-5 + 2 / 2).
            var player = gm.SelectedPlayers[i] = Thing<Collider2D>("Player" + i, "Player", 1, 1, false);
            player.transform.position = new Vector3(0, -3.5f);
            player.AddComponent<Rigidbody2D>();
            player.AddComponent<Animator>();
            var pc = player.AddComponent<PlayerController>();
            pc.HitSound = player.AddComponent<AudioSource>();
            // GroundCheck sits on the box's bottom edge, half its height of 1 below the centre.
            // ShadowCheck sits just under it.
            pc.GroundCheck = Make("GroundCheck", player.transform, 0, -0.5f).transform;
            Make("ShadowCheck", player.transform, 0, -0.55f);
            pc._posAttack = Make("AttackPoint", player.transform, 0.6f).transform;
            pc.LightEffect = Make<Animator>("Light", player.transform);
            // The camera is a child of the player, 5 ahead and 3.5 up, so it moves with that
            // player.
            pc.cam = Make<Camera>("Camera", player.transform).gameObject.AddComponent<Animator>();
            pc.cam.transform.localPosition = new Vector3(5, 3.5f);
            pc.gm = gm;
            pc._jumpHeigh = 450;
            pc.WatsIsGround = 1 << GroundLayer;
            pc._bullet = bullet;
            pc.MuzzleFlash = flash;
            pc.HealthImage = hearts;
            pc.ButtonVideoAds = video;
        }
        // One transform can follow only one player, so the coin check goes under the chosen one.
        gm.GroundCheck = Make("CoinCheck", gm.SelectedPlayers[GlobalData.currentPlayer].transform, 12, 4.5f).transform;

        // The ground prefab stays inactive, and its Generator's newGround refers to the prefab
        // itself. The active copy made by Instantiate is renamed from "ground(Clone)" back to
        // "ground" and is the one the player starts on.
        var ground = Thing<Collider2D>("ground", "Ground", 10, 2, false);
        ground.transform.position = new Vector3(0, -5);
        ground.layer = GroundLayer;
        ground.AddComponent<Generator>().newGround = ground;
        Object.Instantiate(ground, ground.transform.position, Quaternion.identity).name = "ground";
        // The platform is on the ground layer, so the ground mask finds it as it does the ground.
        gm.NewPlatform = Thing<Collider2D>("Platform", "Ground", 3, 0.5f, false);
        gm.NewPlatform.layer = GroundLayer;
        gm.NewPlatform.AddComponent<Generator>();
        gm.Coin = Pickup("Coin", 0.5f);
        gm.Chest = Pickup("Chest", 1);

        // Enemies 0 and 1 fall under gravity and 2 and 3 float with a scale of 0. Health
        // alternates 1, 2, 1, 2 from 1 + i % 2. Slots 4 and 5 hold trigger traps 0.6 and 1.1 high.
        gm.Enemy = new GameObject[6];
        for (int i = 0; i < 4; i++)
        {
            gm.Enemy[i] = Thing<CircleCollider2D>("Enemy" + i, "Enemy", 1, 1, false);
            gm.Enemy[i].AddComponent<Rigidbody2D>().gravityScale = i < 2 ? 1 : 0;
            var enemy = gm.Enemy[i].AddComponent<Enemy_Controller>();
            enemy.Health = 1 + i % 2;
            enemy.MuzzleFlash = flash;
        }
        for (int i = 4; i < 6; i++)
        {
            gm.Enemy[i] = Thing<Collider2D>("Trap" + i, "Enemy", 1, i == 4 ? 0.6f : 1.1f, true);
            gm.Enemy[i].AddComponent<Animator>();
        }
        Ads();
    }
}
