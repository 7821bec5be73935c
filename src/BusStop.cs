/*
 * Turns a bus-stop trigger into per-wheel flags on GameManager, using colliders tagged "1" to "4".
 * Entering sets that wheel's flag, and GameManager.Update offers the door button once all four are
 * set and the bus is nearly still. Any wheel leaving clears its flag, hides the button and re-arms
 * the enter latch.
 */
using UnityEngine;
using UnityEngine.UI;

public class BusStop : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "1")
        {
            GameManager.Instance.Tire1Enter = true;
        }
        if (other.tag == "2")
        {
            GameManager.Instance.Tire2Enter = true;
        }
        if (other.tag == "3")
        {
            GameManager.Instance.Tire3Enter = true;
        }
        if (other.tag == "4")
        {
            GameManager.Instance.Tire4Enter = true;
        }
    }
    /// <summary>
    /// Because one wheel leaving re-arms enter, the door button can appear again once all four
    /// wheels are back inside and the bus slows below 1.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "1")
        {
            GameManager.Instance.Tire1Enter = false;
            GameManager.Instance.doorButton.SetActive(false);
            GameManager.Instance.enter = true;
        }
        if (other.tag == "2")
        {
            GameManager.Instance.Tire2Enter = false;
            GameManager.Instance.doorButton.SetActive(false);
            GameManager.Instance.enter = true;
        }
        if (other.tag == "3")
        {
            GameManager.Instance.Tire3Enter = false;
            GameManager.Instance.doorButton.SetActive(false);
            GameManager.Instance.enter = true;
        }
        if (other.tag == "4")
        {
            GameManager.Instance.Tire4Enter = false;
            GameManager.Instance.doorButton.SetActive(false);
            GameManager.Instance.enter = true;
        }
    }
}
