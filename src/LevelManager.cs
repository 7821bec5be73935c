using UnityEngine;

/// <summary>
/// One level's objects as the scene sets them: mainObject holds the first stop, and secondStop the later
/// stops in the order that GameManager.DoorClose turns them on.
/// </summary>
public class LevelManager : MonoBehaviour
{
    public GameObject mainObject;
    public GameObject[] secondStop;
}
