// Stand-in for the vehicle-physics package (EVP): no physics here; the host moves the bus. The controller
// keeps the trigger its bus last entered (the bus stop), and the camera controller only holds its mode.
using UnityEngine;

namespace EVP
{
    public class VehicleController : MonoBehaviour
    {
        public GameObject stop;

        void OnTriggerEnter(Collider other)
        {
            if (other.isTrigger)
            {
                stop = other.gameObject;
            }
        }
    }

    public class VehicleCameraController : MonoBehaviour
    {
        public enum Mode
        {
            SmoothFollow,
            MouseOrbit
        }

        public Mode mode;
    }
}
