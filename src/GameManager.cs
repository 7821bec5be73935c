/*
 * Runs one level: it enables the saved bus and, in Career mode, the level's objects, then drives
 * the stop, door and finish flow. BusStop sets the four Tire flags. Update shows the door button
 * once per stop when all four are set and the bus is slow. DoorOpen sets openDoor, which lets
 * EnemyScripts passengers walk in. DoorClose resets the stop state and enables the next stop.
 * Finish, game over, pause and scene buttons also run here, and others reach them through the
 * static Instance.
 */
using System.Collections;
using System.Collections.Generic;
using EVP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public GameObject[] bus;
    public GameObject doorButton, doorClose, controller;
    public LevelManager[] lm;

    /// <summary>
    /// BusStop writes the Tire flags, and EnemyScripts reads openDoor every frame.
    /// </summary>
    public bool Tire1Enter, Tire2Enter, Tire3Enter, Tire4Enter, openDoor, levelComplete, gameOver;

    public int LevelNo;

    GameObject player;

    public int pickPassenger = 0;

    /// <summary>
    /// One-shot latch so the door button is shown once per stop. Update clears it; BusStop exit and
    /// DoorClose set it again.
    /// </summary>
    public bool enter = true;

    public Text minuteText, secondText;

    public GameObject levelCompleteMenu,gameOverMenu;

    /// <summary>
    /// Index into the current level's secondStop array, raised by one on each DoorClose.
    /// </summary>
    int stopCount =0;

    public Text scoreText;

    public AudioSource horn;

    void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Restores normal time in case Pause left it at 0 before this scene was loaded.
        Time.timeScale = 1;
        // An unset "Bus" pref reads as 0, which selects the first bus.
        bus[PlayerPrefs.GetInt("Bus")].SetActive(true);
        LevelNo = PlayerPrefs.GetInt("Level");
        if (PlayerPrefs.GetInt("Mode") == 0)
        {
            lm[LevelNo].mainObject.SetActive(true);
        }
        player = GameObject.FindGameObjectWithTag("Player");
    }

    // Update is called once per frame
    void Update()
    {

        if (Tire1Enter && Tire2Enter && Tire3Enter && Tire4Enter)
        {
            // Speed must be under 1 unit per second before the door button is offered.
            if (player.GetComponent<Rigidbody>().velocity.magnitude < 1 && enter == true)
            {
                print("1");
                doorButton.SetActive(true);
                enter = false;
            }
        }

        if (levelComplete || gameOver)
        {
            // Zeroed every frame so the bus stays still behind the end menus.
            player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
    }

    public void DoorOpen()
    {
        // Resets the boarding count so EnemyScripts counts this stop's passengers from 0 up to 3.
        pickPassenger = 0;
        player.GetComponent<Animator>().SetBool("DoorOpen", true);
        Camera.main.gameObject.GetComponent<VehicleCameraController>().mode = VehicleCameraController.Mode.MouseOrbit;
        if(player.GetComponent<VehicleController>().stop != null)
        {
           player.GetComponent<VehicleController>().stop.GetComponent<Collider>().enabled = false;
        }
        doorButton.SetActive(false);
        controller.SetActive(false);
        openDoor = true;
    }

    public void DoorClose()
    {
        pickPassenger = 0;
        player.GetComponent<Animator>().SetBool("DoorOpen", false);
        player.GetComponent<Animator>().SetTrigger("DoorClose");
        Camera.main.gameObject.GetComponent<VehicleCameraController>().mode = VehicleCameraController.Mode.SmoothFollow;
        controller.SetActive(true);
        openDoor = false;
        // The stop is enabled before the increment, so the first close enables secondStop[0] and
        // the second enables secondStop[1].
        lm[LevelNo].secondStop[stopCount].SetActive(true);
        stopCount++;
        Tire1Enter = Tire2Enter = Tire3Enter = Tire4Enter = false;
        enter = true;
        // After 10 seconds of scaled time, every seated passenger model on the bus is hidden
        // again.
        StartCoroutine(HideSeatedPassengers());
        doorClose.SetActive(false);
    }

    IEnumerator HideSeatedPassengers()
    {
        yield return new WaitForSeconds(10);
        for (int p = 0; p < player.GetComponent<PassengerActive>().passenger .Length; p++)
        {
            player.GetComponent<PassengerActive>().passenger[p].SetActive(false);
        }
        
    }
    public void LevelComplete()
    {
        if (levelComplete == false)
        {
            controller.SetActive(false);
            FacebookAdManager.Instance.ShowInterstitial();
            // Score is the whole part of TimeManager.time times 100. For example, 45.7 gives 45 *
            // 100 = 4500, which is shown and added to "Coin".
            int final = ((int)TimeManager.Instance.time) * 100;
            scoreText.text = "" + final;
            PlayerPrefs.SetInt("Coin", PlayerPrefs.GetInt("Coin") + final);
            levelComplete = true;
            // "LevelNo" holds the highest unlocked level and only rises. Finishing level 2 with a
            // stored 1 stores 3, while replaying level 0 with a stored 3 changes nothing.
            if (PlayerPrefs.GetInt("LevelNo") <= LevelNo)
            {
                PlayerPrefs.SetInt("LevelNo", LevelNo + 1);
            }
            levelCompleteMenu.SetActive(true);
        }
    }

    public void GameOver()
    {
        if (gameOver == false)
        {
            controller.SetActive(false);
            FacebookAdManager.Instance.ShowInterstitial();
            gameOver = true;
            gameOverMenu.SetActive(true);
        }
    }

    public void Pause()
    {
        Time.timeScale = 0;
        controller.SetActive(false);
    }
    public void Resume()
    {
        Time.timeScale = 1;
        controller.SetActive(true);
    }
    public void Next()
    {
        // From level 8 the index is not raised, so Next reloads scene 1 on level 8.
        if (LevelNo < 8)
        {
            PlayerPrefs.SetInt("Level", LevelNo + 1);
        }
        SceneManager.LoadScene(1);
    }
    public void Restart()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    public void Home()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void Horn()
    {
        // Skips the call while the horn is sounding, so repeated taps don't restart it.
        if(horn.isPlaying == false)
        {
            horn.Play();
        }
    }
}
