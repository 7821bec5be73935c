/*
 * Activates seat model number no; EnemyScripts passes its passNo here.
 */
using UnityEngine;

public class PassengerActive : MonoBehaviour
{
    public GameObject[] passenger;
    public void Passengeractive(int no)
    {
        passenger[no].SetActive(true);
    }
}
