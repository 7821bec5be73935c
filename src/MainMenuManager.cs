/*
 * Runs the main menu: coin display, sound toggle, bus carousel with purchase, level unlock
 * display, control choice, mode choice and loading of scene 1. Its state lives in PlayerPrefs:
 * "Coin", "Bus"+index ownership flags, chosen "Bus", unlocked "LevelNo", chosen "Level", "Mode" (0
 * Career, 1 FreeRide), "Sound" and "Control". GameManager reads "Bus", "Level" and "Mode" in the
 * game scene. AdmobManager credits coins through FreeCoin after a rewarded video.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    public static MainMenuManager Instance;
    public GameObject SoundOnBtn, SoundOffBtn, buyButton, MoreCash;
    public GameObject Busselection, levelSelection;
    public Text scoreText;
    public GameObject[] bus;
    public GameObject[] LevelButton;
    public GameObject[] LevelLock;
    /// <summary>
    /// Price of each bus, indexed like the bus array.
    /// </summary>
    public int[] price;
    int busNo;
    public Image[] controlImage;
    public Sprite[] controlSprite;
    public GameObject loadingObj;
    public Image Loadingstatus;


    void Awake()
    {
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        Time.timeScale = 1;

        scoreText.text = PlayerPrefs.GetInt("Coin").ToString();

        // Bus 0 is marked owned on every start, so the first bus needs no purchase.
        PlayerPrefs.SetInt("Bus" + 0, 1);

        // An unset "Sound" pref reads 0, so sound starts on.
        if (PlayerPrefs.GetInt("Sound") == 0)
        {
            SoundOnBtn.SetActive(true);
            SoundOffBtn.SetActive(false);
            AudioListener.pause = false;

        }
        else
        {
            AudioListener.pause = true;
            SoundOnBtn.SetActive(false);
            SoundOffBtn.SetActive(true);

        }
        busNo = PlayerPrefs.GetInt("Bus");
        // Shows the last saved bus. Other buses keep their scene state until NextBus or
        // PreviousBus sets them all.
        bus[busNo].SetActive(true);

        for (int l = 0; l < LevelButton.Length; l++)
        {
            // Levels 0 through "LevelNo" are open. With 2 stored, buttons 0 to 2 show and the rest
            // are locked; an unset value opens only level 0.
            if (l <= (PlayerPrefs.GetInt("LevelNo")))
            {
                LevelButton[l].SetActive(true);
                LevelLock[l].SetActive(false);
            }
            else
            {
                LevelButton[l].SetActive(false);
                LevelLock[l].SetActive(true);
            }
        }

        if (PlayerPrefs.GetInt("Control") == 0)
        {
            controlImage[0].sprite = controlSprite[0];
        }
        else if (PlayerPrefs.GetInt("Control") == 1)
        {
            controlImage[1].sprite = controlSprite[1];
        }
        else
        {
            controlImage[2].sprite = controlSprite[2];
        }

    }

    public void NextBus()
    {
        // Wraps around: with 4 buses, next from index 3 goes to 0.
        if (busNo < bus.Length - 1)
        {
            busNo++;
        }
        else
        {
            busNo = 0;
        }
        for (int o = 0; o < bus.Length; o++)
        {
            if (busNo == o)
            {
                bus[o].SetActive(true);
                // A bus without flag 1 is unowned, so the buy button appears with its price.
                if (PlayerPrefs.GetInt("Bus" + o) != 1)
                {
                    buyButton.SetActive(true);
                    buyButton.transform.GetChild(0).GetComponent<Text>().text = price[o].ToString();
                }
                else
                {
                    buyButton.SetActive(false);
                }
            }
            else
            {
                bus[o].SetActive(false);
            }
        }
    }
    public void PreviousBus()
    {
        if (busNo > 0)
        {
            busNo--;
        }
        else
        {
            // Wraps around: previous from index 0 goes to the last bus.
            busNo = bus.Length - 1;
        }
        for (int o = 0; o < bus.Length; o++)
        {
            if (busNo == o)
            {
                bus[o].SetActive(true);
                if (PlayerPrefs.GetInt("Bus" + o) != 1)
                {
                    buyButton.SetActive(true);
                    buyButton.transform.GetChild(0).GetComponent<Text>().text = price[o].ToString();
                }
                else
                {
                    buyButton.SetActive(false);
                }
            }
            else
            {
                bus[o].SetActive(false);
            }
        }
    }
    public void Buy()
    {
        // With 5000 coins and a 3000 price, 2000 remain and the bus is marked owned. A shortfall
        // opens the MoreCash panel and charges nothing.
        if (price[busNo] <= PlayerPrefs.GetInt("Coin"))
        {
            PlayerPrefs.SetInt("Coin", PlayerPrefs.GetInt("Coin") - price[busNo]);
            PlayerPrefs.SetInt("Bus" + busNo, 1);
            scoreText.text = PlayerPrefs.GetInt("Coin").ToString();
            buyButton.SetActive(false);
        }
        else
        {
            MoreCash.SetActive(true);
        }
    }

    public void Play()
    {
        // Only an owned bus can be played, and it is saved as "Bus" before moving on. FreeRide
        // loads the game scene directly, while Career opens level selection first.
        if (PlayerPrefs.GetInt("Bus" + busNo) == 1)
        {
            if (PlayerPrefs.GetInt("Mode") == 1)
            {
                FacebookAdManager.Instance.ShowInterstitial();
                PlayerPrefs.SetInt("Bus", busNo);
                loadingObj.SetActive(true);
                StartCoroutine(LoadYourAsyncScene());
            }
            else
            {
                FacebookAdManager.Instance.ShowInterstitial();
                PlayerPrefs.SetInt("Bus", busNo);
                Busselection.SetActive(false);
                levelSelection.SetActive(true);
            }
        }
        else
        {
            MoreCash.SetActive(true);
        }

    }
    public void LevelSelection(int no)
    {
        // Stores the chosen level index, which GameManager reads as LevelNo.
        PlayerPrefs.SetInt("Level", no);
        loadingObj.SetActive(true);
        StartCoroutine(LoadYourAsyncScene());

    }

    IEnumerator LoadYourAsyncScene()
    {
        AsyncOperation op = SceneManager.LoadSceneAsync(1);
        // With activation held, Unity stops progress at 0.9, so the bar fills to just under 0.9
        // before the loop ends.
        op.allowSceneActivation = false;

        while (op.progress < 0.9f)
        {
            Loadingstatus.fillAmount = op.progress;
            yield return null;
        }

        // Allowing activation lets the held load finish and switch scenes.
        op.allowSceneActivation = true;
    }
    public void FreeRide()
    {
        PlayerPrefs.SetInt("Mode", 1);
        Busselection.SetActive(true);
    }

    public void Career()
    {
        PlayerPrefs.SetInt("Mode", 0);
        Busselection.SetActive(true);
    }

    public void Games()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");
    }

    public void SoundOff()
    {
        // "Sound" 1 means muted; pausing AudioListener silences all audio.
        PlayerPrefs.SetInt("Sound", 1);
        AudioListener.pause = true;
    }
    public void SoundOn()
    {
        PlayerPrefs.SetInt("Sound", 0);
        AudioListener.pause = false;
    }

    public void SteeringBtn()
    {
        PlayerPrefs.SetInt("Control", 2);
        // Uses the same sprite scheme as the level scene's control selector: the selected image
        // gets sprite 0 to 2, and the others get 3 to 5.
        controlImage[2].sprite = controlSprite[2];
        controlImage[0].sprite = controlSprite[3];
        controlImage[1].sprite = controlSprite[4];
    }
    public void TiltBtn()
    {
        PlayerPrefs.SetInt("Control", 1);
        controlImage[1].sprite = controlSprite[1];
        controlImage[0].sprite = controlSprite[3];
        controlImage[2].sprite = controlSprite[5];
    }
    public void ArrowBtn()
    {
        PlayerPrefs.SetInt("Control", 0);
        controlImage[0].sprite = controlSprite[0];
        controlImage[2].sprite = controlSprite[5];
        controlImage[1].sprite = controlSprite[4];
    }
    public void RewardVideo()
    {
        // Coins are not granted here; AdmobManager calls FreeCoin when the video reports a reward.
        AdmobManager.Instance.ShowRewardAdd();
    }
    public void QuitApp()
    {
        Application.Quit();
    }

    public void FreeCoin()
    {
        // Adds 3000 coins, refreshes the label and closes the MoreCash panel.
        PlayerPrefs.SetInt("Coin", PlayerPrefs.GetInt("Coin") + 3000);
        scoreText.text = PlayerPrefs.GetInt("Coin").ToString();
        MoreCash.SetActive(false);
    }
}
