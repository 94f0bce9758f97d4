/*
 * Spins the object around its local z axis at speed degrees per second.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    Vector3 rotation;
    [SerializeField]
    float speed;
    void Start()
    {

    }

    void Update()
    {
        // Only z changes, so rebuilding from Euler angles each frame still gives steady spin; for
        // example, speed 90 adds 1.8° at 0.02 s per frame.
        rotation = transform.localRotation.eulerAngles;
        rotation.z += speed * Time.deltaTime;
        transform.localRotation = Quaternion.Euler(rotation);
    }
}
