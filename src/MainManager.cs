/*
 * Runs the main menu. It shows the loading screen on first entry and reads coins, unlocks and
 * distances from PlayerPrefs into GlobalData. The arrow button switches between the two characters
 * behind a white fade. Play either starts the Game scene with the chosen character stored in
 * GlobalData.currentPlayer or, for a locked character, tries to buy it. OpenCharaterManager
 * redraws each character card as locked or unlocked from GlobalData.PlayerSkin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainManager : MonoBehaviour
{
    public GameObject[] PlayersImage;
    public GameObject[] ArrowImage;
    public GameObject Loading;
    public AudioListener listener;

    [Space(10)]
    public Image Background;
    public Sprite[] BackgroundSprite;
    public Text[] CoinTitle;
    public Text[] DistanceTitle;

    [Space(10)]
    public Animator WhitePanel;
    public Animator BlackPanel;

    private int SelectedPlayer;
    /// <summary>
    /// Indexed like GlobalData.PlayerSkin: character 0 is free and character 1 costs 300 coins.
    /// </summary>
    private int[] PricePlayer = new int[2] { 0, 300 };

    private void Awake()
    {
        // Loading sets FirstStart, so returning from a game skips the loading screen.
        if (!GlobalData.FirstStart)
        {
            Loading.SetActive(true);
        }
        else
        {
            PlayersImage[0].SetActive(true);
        }
        LoadData();
    }

    private void Start()
    {
        ImagePlayerManager();
        TextTitle();
        OpenCharaterManager();
    }

    private void Update()
    {
        listener.enabled = GlobalData.Music;

        if (Input.GetKeyDown(KeyCode.D))
        {
            // Only the stored prefs are cleared. Values already in GlobalData stay in memory, and
            // LoadData leaves a field unchanged when its key is missing.
            PlayerPrefs.DeleteAll();
            Debug.Log("Delete All Data");
        }
    }
    
    private void LoadData()
    {
        if (PlayerPrefs.HasKey("Coin"))
        {
            GlobalData.Coin = PlayerPrefs.GetInt("Coin");
        }

        for (int i = 0; i < GlobalData.PlayerSkin.Length; i++)
        {
            if (PlayerPrefs.HasKey("PlayerSkin" + i))
            {
                GlobalData.PlayerSkin[i] = PlayerPrefs.GetInt("PlayerSkin" + i);
            }
            if (PlayerPrefs.HasKey("Distance" + i))
            {
                // The saved value is the best distance written by GameManager, so the menu shows
                // each character's best run. On a fresh launch BestDistance starts at 0, and the
                // loaded value is copied into it.
                GlobalData.Distance[i] = PlayerPrefs.GetFloat("Distance" + i);
                if (GlobalData.Distance[i] > GlobalData.BestDistance[i])
                {
                    GlobalData.BestDistance[i] = GlobalData.Distance[i];
                }
            }
        }
    }

    private void TextTitle()
    {
        for (int i = 0; i < CoinTitle.Length; i++)
        {
            CoinTitle[i].text = GlobalData.Coin.ToString();
            // This loops over CoinTitle's length, so DistanceTitle needs at least as many entries.
            DistanceTitle[i].text = GlobalData.Distance[SelectedPlayer].ToString("0.0") + " m";
        }
    }

    public void Button(string _name)
    {
        switch (_name)
        {
            case "Play":
                StartCoroutine(AllCorontine(_name));
                break;

            case "Arrow":
                StartCoroutine(AllCorontine(_name));
                break;

        }
    }

    IEnumerator AllCorontine(string _type)
    {
        switch (_type)
        {
            case "Play":
                // A flag of 1 means unlocked.
                if (GlobalData.PlayerSkin[SelectedPlayer] == 1)
                {
                    BlackPanel.Play("BlackPanelClose");
                    // Stored before the scene loads, because GameManager.Init reads it in Awake.
                    GlobalData.currentPlayer = SelectedPlayer;
                    yield return new WaitForSeconds(0.5f);
                    SceneManager.LoadScene("Game");
                }
                else
                {
                    // Pressing Play on a locked character only attempts the purchase. Once bought,
                    // the card is redrawn and a second press starts the game.
                    BuyCharater();
                }
                break;

            case "Arrow":
                // The switch happens after the 0.2 s fade, so the swap is hidden behind the panel.
                WhitePanel.Play("PanelClose");
                yield return new WaitForSeconds(0.2f);
                SelectArrow();
                break;
        }
    }

    private void SelectArrow()
    {
        // This toggles between indices 0 and 1, matching the two-entry arrays in GlobalData and
        // PricePlayer.
        if (SelectedPlayer == 0)
        {
            SelectedPlayer = 1;
        }
        else
        {
            SelectedPlayer = 0;
        }
        ImagePlayerManager();
        TextTitle();
    }

    private void ImagePlayerManager()
    {
        for (int i = 0; i < PlayersImage.Length; i++)
        {
            // The selected card is shown with its own arrow hidden, and the other card is hidden
            // with its arrow shown.
            if (i == SelectedPlayer)
            {
                PlayersImage[i].SetActive(true);
                ArrowImage[i].SetActive(false);
            }
            else
            {
                PlayersImage[i].SetActive(false);
                ArrowImage[i].SetActive(true);
            }

            Background.sprite = BackgroundSprite[SelectedPlayer];
        }
    }
    public void BuyCharater()
    {
        // If there are not enough coins, nothing happens. For example, 350 coins buying the 300
        // character leaves 50, which is saved at once along with the unlock flag.
        if (GlobalData.Coin >= PricePlayer[SelectedPlayer])
        {
            GlobalData.PlayerSkin[SelectedPlayer] = 1;
            GlobalData.Coin -= PricePlayer[SelectedPlayer];
            OpenCharaterManager();
            PlayerPrefs.SetInt("Coin", GlobalData.Coin);

            PlayerPrefs.SetInt("PlayerSkin" + SelectedPlayer, GlobalData.PlayerSkin[SelectedPlayer]);
        }
    }
    private void OpenCharaterManager()
    {
        for (int i = 0; i < GlobalData.PlayerSkin.Length; i++)
        {
            switch (GlobalData.PlayerSkin[i])
            {
                // A locked card blacks out the body, shows the lock, puts the price on the
                // button's first child and turns on its second child. The unlocked case reverses
                // each of these.
                case 0:
                    PlayersImage[i].transform.FindChild("Player Body").GetComponent<Image>().color = Color.black;
                    PlayersImage[i].transform.FindChild("Lock").gameObject.SetActive(true);
                    PlayersImage[i].transform.FindChild("PlayButton").GetChild(0).GetComponent<Text>().text = PricePlayer[i].ToString();
                    PlayersImage[i].transform.FindChild("PlayButton").GetChild(1).gameObject.SetActive(true);
                    break;
                case 1:
                    PlayersImage[i].transform.FindChild("Player Body").GetComponent<Image>().color = Color.white;
                    PlayersImage[i].transform.FindChild("Lock").gameObject.SetActive(false);
                    PlayersImage[i].transform.FindChild("PlayButton").GetChild(0).GetComponent<Text>().text = "Play";
                    PlayersImage[i].transform.FindChild("PlayButton").GetChild(1).gameObject.SetActive(false);
                    break;
            }
        }
    }
}
