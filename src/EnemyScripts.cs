/*
 * Walks a passenger along a path and seats it in the bus. Start copies, in child order, the
 * children of the object tagged "Respawn" as waypoints. Each frame while GameManager.openDoor is
 * true, Update steps to the next waypoint within 1 unit, turns toward it and moves forward. On
 * touching a "Waypoint" trigger, the passenger counts toward pickPassenger, activates seat passNo
 * and destroys itself.
 */
using UnityEngine;

public class EnemyScripts : MonoBehaviour
{
    Transform target;
    Transform[] targetPath;
    public Animator player;
    public float moveSpeed = 3f;
    public int rotationSpeed = 3;

    private Transform myTransform;
    int count;

    public int passNo;

    void Awake()
    {
        myTransform = transform;

    }


    // Start is called before the first frame update
    void Start()
    {
        target = GameObject.FindWithTag("Respawn").transform;
        targetPath = new Transform[target.childCount];
        for (int t = 0; t < target.childCount; t++)
        {
            targetPath[t] = target.GetChild(t);
        }
    }

    // Update is called once per frame
    void Update()
    {

        if (GameManager.Instance.openDoor)
        {
            // count advances by at most one per frame, and only when within 1 unit of the current
            // waypoint.
            float distance = Vector3.Distance(targetPath[count].position, transform.position);
            if (distance < 1)
            {
                count++;
            }
            player.SetTrigger("Walk");
            // The turn covers rotationSpeed * deltaTime of the remaining angle, for example 3 *
            // 0.02 = 0.06 per frame at 50 fps.
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(targetPath[count].position - myTransform.position), rotationSpeed * Time.deltaTime);
            myTransform.position += myTransform.forward * moveSpeed * Time.deltaTime;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Waypoint")
        {
            GameManager.Instance.pickPassenger++;
            // The third boarded passenger brings up the door-close control; DoorOpen and DoorClose
            // reset this count to 0.
            if(GameManager.Instance.pickPassenger >= 3)
            {
                GameManager.Instance.doorClose.SetActive(true);
            }
            // The PassengerActive is looked up two parents above the trigger, so the waypoint must
            // sit two levels under the bus object.
            other.transform.parent.parent.GetComponent<PassengerActive>().Passengeractive(passNo);
            Destroy(this.gameObject);
        }    
    }
}
