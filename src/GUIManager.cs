/*
 * Shows and saves the driving-control choice in a level scene, matching the main menu's control
 * selector. The "Control" pref holds 0 for ArrowBtn, 1 for TiltBtn and 2 for SteeringBtn. Each
 * button stores its value, gives its own image the selected sprite 0 to 2, and gives the other two
 * images their unselected sprites 3 to 5.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIManager : MonoBehaviour
{

    public static GUIManager Instance;

    public Image speedoMeterNeedle;

    public Text speedText;

    public Image[] controlImage;

    public Sprite[] controlSprite;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Start sets only the selected image. Any stored value other than 0 or 1 selects image 2,
        // and the other images keep their scene sprites.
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

    public void SteeringBtn()
    {
        PlayerPrefs.SetInt("Control", 2);
        controlImage[2].sprite = controlSprite[2];
        // Sprites 3, 4 and 5 are the unselected looks of images 0, 1 and 2.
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
}
