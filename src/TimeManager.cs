using UnityEngine;

/// <summary>
/// Counts the level's seconds down while it is neither complete nor over, shows them as minutes and
/// seconds, and ends the game at 0.
/// </summary>
public class TimeManager : MonoBehaviour
{
    public static TimeManager Instance;
    public float time;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (GameManager.Instance.levelComplete || GameManager.Instance.gameOver)
        {
            return;
        }
        time -= Time.deltaTime;
        if (time <= 0)
        {
            time = 0;
            GameManager.Instance.GameOver();
        }
        GameManager.Instance.minuteText.text = ((int)time / 60).ToString();
        GameManager.Instance.secondText.text = ((int)time % 60).ToString("00");
    }
}
