/*
 * Moves the object left at _speed units per second and jumps it back to x 18 once it reaches x
 * -18, which gives an endless scroll loop.
 */
using UnityEngine;

public class Scroll : MonoBehaviour
{
    Vector3 movement = Vector3.left;
    [SerializeField]
    float _speed;
    private void Update()
    {
        transform.Translate(movement * _speed * Time.deltaTime);
        if(transform.localPosition.x <= -18)
        {
            // Any overshoot past -18 is lost, and y and z are also reset to 0 and 10.
            transform.localPosition = new Vector3(18, 0, 10);
        }
    }
}
