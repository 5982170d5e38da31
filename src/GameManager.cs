/*
 * Runs one round of play. Awake picks the character whose index is in GlobalData.currentPlayer,
 * gives it matching backdrop sprites and, until the tutorial has been closed once, starts paused
 * with the player kinematic. Each frame, enemies, coins or chests, and platforms are spawned ahead
 * of the player on timers that only count down while Pause is false. The same frame also scales
 * the parallax animators by camera speed, refreshes the UI text, moves the shadow and records the
 * distance in GlobalData. Pause is public and shared: PlayerController and Enemy_Controller read
 * it to stop movement, and PlayerController sets it on game over and respawn. Scene changes go
 * through AllCorontine, which saves coins and the best distance to PlayerPrefs before loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// RespawnEnemy has cases for indices 0 to 5 only. An index with no case spawns nothing on that
    /// tick.
    /// </summary>
    public GameObject[] Enemy;
    public GameObject Coin;
    public GameObject Chest;

    public GameObject[] SelectedPlayers;
    [HideInInspector]
    public GameObject Player;
    public GameObject BG;
    public GameObject MG;
    public Transform _shadowPlayer;
    public GameObject NewPlatform;

    public GameObject Tutorial;
    public Transform GroundCheck;
    private Transform ShadowCheck;
    public Animator BlackPanel;

    public bool Pause;
    public int RoundMoney;
    /// <summary>
    /// Static, so it survives scene reloads: once the tutorial is closed, it is not shown again
    /// while the app keeps running.
    /// </summary>
    public static bool FirstTutor;

    public GameObject GameOverMenu;
    public GameObject PauseMenu;

    [Space(10)]
    public Text CoinTitle;
    public Text[] RoundMoneyTitle;
    public Text[] DistanceTitle;
    public Sprite[] BgSprite;
    public Sprite[] MgSprite;

    /// <summary>
    /// Starts at 1, so the first enemy appears about one second after play begins.
    /// </summary>
    private float TimeRespawn = 1;
    private float TimePlatform;
    private float TimeCoin;
    /// <summary>
    /// Together, TimeGlobalCoin and GlobalCoin make coins appear in short groups with a random gap
    /// between groups.
    /// </summary>
    private float TimeGlobalCoin;
    private int GlobalCoin;
    private Vector2 velocity;
    private Vector3 lastPos;
    private Vector2 StartPosition;

    private void Awake()
    {
        Init();

        if (!FirstTutor)
        {
            Tutorial.SetActive(true);
            Pause = true;
            // A kinematic body is skipped by PlayerController.Move, which only drives Dynamic
            // bodies, so the player stays still until the tutorial is closed.
            Player.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        }
    }

    private void Update()
    {
        RespawnEnemy();
        ParallaxSpeed();
        SpawnCoin();
        SpawnPlatform();
        TextTitle();

        // PlayerShadowPosition returns zero when the ray misses ground, and the shadow then jumps
        // to (0.5, 0).
        _shadowPlayer.position = new Vector2(PlayerShadowPosition().x + 0.5f, PlayerShadowPosition().y);
        if (!Pause)
        {
            // This is the straight-line distance from the spawn point, scaled by 0.1. For example,
            // 150 units gives 15.0 m. The best value is raised whenever the current run matches or
            // passes it.
            var _distance = Vector2.Distance(StartPosition, Player.transform.position);
            GlobalData.Distance[GlobalData.currentPlayer] = _distance * 0.1f;
            if (_distance * 0.1f >= GlobalData.BestDistance[GlobalData.currentPlayer])
            {
                GlobalData.BestDistance[GlobalData.currentPlayer] = _distance * 0.1f;
            }
        }

    }

    private void Init()
    {
        // The background and midground objects and their first children all get the sprite at the
        // current player's index, so each character needs an entry in both arrays.
        BG.GetComponent<Image>().sprite = BgSprite[GlobalData.currentPlayer];
        BG.transform.GetChild(0).GetComponent<Image>().sprite = BgSprite[GlobalData.currentPlayer];
        MG.GetComponent<Image>().sprite = MgSprite[GlobalData.currentPlayer];
        MG.transform.GetChild(0).GetComponent<Image>().sprite = MgSprite[GlobalData.currentPlayer];

        SelectedPlayers[GlobalData.currentPlayer].SetActive(true);
        Player = SelectedPlayers[GlobalData.currentPlayer];
        // The selected player must have a child named "ShadowCheck", which PlayerShadowPosition
        // casts from.
        ShadowCheck = Player.transform.FindChild("ShadowCheck");
        StartPosition = Player.transform.position;
    }

    private void TextTitle()
    {
        CoinTitle.text = GlobalData.Coin.ToString();
        RoundMoneyTitle[0].text = RoundMoney.ToString();
        RoundMoneyTitle[1].text = RoundMoney.ToString();

        // The format "0.0" rounds to one decimal, so 12.345 is shown as "12.3 m".
        DistanceTitle[0].text = GlobalData.Distance[GlobalData.currentPlayer].ToString("0.0") + " m";
        DistanceTitle[1].text = GlobalData.Distance[GlobalData.currentPlayer].ToString("0.0") + " m";
    }

    /// <summary>
    /// Called by the on-screen buttons with "Jump" or "Attack". Any other string is ignored.
    /// </summary>
    public void MobileInput(string _type)
    {
        switch (_type)
        {
            case "Jump":
                Player.GetComponent<PlayerController>().Jump();
                Debug.Log("Jump");
                break;
            case "Attack":
                Player.GetComponent<PlayerController>().Attack();
                break;
        }
    }

    private Vector2 PlayerShadowPosition()
    {
        // No distance is passed, so the ray length is unlimited; the *10 only scales the
        // direction. A first hit that is not tagged "Ground" also returns zero.
        RaycastHit2D hitInfo = Physics2D.Raycast(ShadowCheck.transform.position, -ShadowCheck.transform.up * 10);
        if (hitInfo.collider == null)
        {
            return Vector2.zero;
        }
        else if (hitInfo.collider.gameObject.tag == "Ground")
        {
            return hitInfo.point ;
        }
        return Vector2.zero;
    }


    private Vector2 GroundPoint()
    {
        // Casts straight down from GroundCheck. SpawnCoin uses the hit point to set coins and
        // chests on the ground surface.
        RaycastHit2D hitInfo = Physics2D.Raycast(GroundCheck.position, Vector2.down);
        if (hitInfo.collider == null)
        {
            return Vector2.zero;
        }
        else if (hitInfo.collider.gameObject.tag == "Ground")
        {
            return hitInfo.point;
        }
        return Vector2.zero;
    }

    private void SpawnPlatform()
    {
        if(Pause)
        {
            return;
        }

        if (TimePlatform > 0)
        {
            TimePlatform -= Time.deltaTime;
        }
        else
        {
            // Each platform spawns 15 units ahead of the player at a height between -1.5 and 0.
            // The integer overload of Random.Range makes the next wait a whole 4 to 7 seconds.
            Instantiate(NewPlatform, new Vector2(Player.transform.position.x + 15, Random.Range(-1.5f, 0)), Quaternion.identity);
            TimePlatform = Random.Range(4, 8);
        }
    }

    private void SpawnCoin()
    {
        if (Pause)
        {
            return;
        }

        if (TimeGlobalCoin > 0)
        {
            TimeGlobalCoin -= Time.deltaTime;
        }
        else
        {
            // The group logic works like this: after the random gap, one coin spawns every 0.1 s
            // until two have appeared, then a new 0.5–2.5 s gap starts. Each spawn has a 1 in 50
            // chance, drawing 25 from 0..49, of being a chest instead, which also ends the group.
            if (GlobalCoin <= 2)
            {
                if (TimeCoin > 0)
                {
                    TimeCoin -= Time.deltaTime;
                }
                else
                {
                    int _spawnChance = Random.Range(0, 50);
                    if (_spawnChance == 25)
                    {
                        Instantiate(Chest, new Vector2(GroundPoint().x, GroundPoint().y + 0.6f), Quaternion.identity);
                        TimeGlobalCoin = Random.Range(0.5f, 2.5f);
                        GlobalCoin = 0;
                    }
                    else
                    {
                        GameObject _newCoin = Instantiate(Coin, new Vector2(GroundPoint().x, GroundPoint().y + 1), Quaternion.identity);
                        // Removes the "(Clone)" suffix that Instantiate adds to the name.
                        _newCoin.name = "Coin";

                        TimeCoin = 0.1f;
                        GlobalCoin++;
                        if (GlobalCoin == 2)
                        {
                            TimeGlobalCoin = Random.Range(0.5f, 2.5f);
                            GlobalCoin = 0;
                        }
                    }
                }
            }
        }
    }

    private void RespawnEnemy()
    {
        if (Pause)
        {
            return;
        }

        if (TimeRespawn > 0)
        {
            TimeRespawn -= Time.deltaTime;
        }
        else
        {
            // The integer Random.Range excludes its maximum, so every array index can be picked.
            // Cases 0 and 1 spawn at y -3. Cases 2 and 3 spawn at a random whole height from -2 to
            // 2. Cases 4 and 5 spawn at fixed heights.
            switch (Random.Range(0, Enemy.Length))
            {
                case 0:
                    Instantiate(Enemy[0], new Vector2(Player.transform.position.x + 15, -3), Quaternion.identity);
                    break;
                case 1:
                    Instantiate(Enemy[1], new Vector2(Player.transform.position.x + 15, -3), Quaternion.identity);
                    break;
                case 2:
                    Instantiate(Enemy[2], new Vector2(Player.transform.position.x + 15, Random.Range(-2, 3)), Quaternion.identity);
                    break;
                case 3:
                    Instantiate(Enemy[3], new Vector2(Player.transform.position.x + 15, Random.Range(-2, 3)), Quaternion.identity);
                    break;
                case 4:
                    Instantiate(Enemy[4], new Vector2(Player.transform.position.x + 15, -3.7f), Quaternion.identity);
                    break;
                case 5:
                    Instantiate(Enemy[5], new Vector2(Player.transform.position.x + 15, -3.45f), Quaternion.identity);
                    break;
            }
            TimeRespawn = Random.Range(0.6f, 1.2f);
        }
    }

    private void ParallaxSpeed()
    {
        // This is the camera's speed in units per second. With the camera moving at 8 units/s,
        // both animators play at 0.8, and they freeze when the camera stops. lastPos starts at
        // zero, so the first frame's value reflects the camera's whole starting offset.
        velocity = (Camera.main.transform.position - lastPos) / Time.deltaTime;
        lastPos = Camera.main.transform.position;

        BG.GetComponent<Animator>().speed = velocity.x * 0.1f;
        MG.GetComponent<Animator>().speed = velocity.x * 0.1f;
    }

    /// <summary>
    /// "Pause" takes effect at once. The closing and scene-changing actions go through AllCorontine
    /// so their animations can play first.
    /// </summary>
    public void Buttons(string _name)
    {
        switch(_name)
        {
            case "Pause":
                Pause = true;
                PauseMenu.SetActive(true);
                break;
            case "ClosePause":
                StartCoroutine(AllCorontine(_name));
                break;
            case "Restart":
                StartCoroutine(AllCorontine(_name));
                break;
            case "MainMenu":
                StartCoroutine(AllCorontine(_name));
                break;
            case "CloseTutorial":
                Tutorial.SetActive(false);
                Pause = false;
                FirstTutor = true;
                // Turning the body back to Dynamic lets PlayerController.Move drive it again.
                Player.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                break;
        }
    }

    IEnumerator AllCorontine(string _name)
    {
        switch (_name)
        {
            case "ClosePause":
                Pause = false;
                // Play resumes at once, and the window is hidden only after its 0.5 s close
                // animation.
                PauseMenu.GetComponent<Animator>().Play("windowClose");
                yield return new WaitForSeconds(0.5f);
                PauseMenu.SetActive(false);
                break;
            case "Restart":
                PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                // The key "Distance" plus the character index is the one MainManager.LoadData
                // reads back on the menu.
                PlayerPrefs.SetFloat("Distance" + GlobalData.currentPlayer, GlobalData.BestDistance[GlobalData.currentPlayer]);

                BlackPanel.Play("BlackPanelClose");
                yield return new WaitForSeconds(0.35f);
                SceneManager.LoadScene("Game");
                break;

            case "MainMenu":
                PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                PlayerPrefs.SetFloat("Distance"+ GlobalData.currentPlayer, GlobalData.BestDistance[GlobalData.currentPlayer]);

                BlackPanel.Play("BlackPanelClose");
                yield return new WaitForSeconds(0.35f);
                SceneManager.LoadScene("MainMenu");
                break;   
        }

    }
}
