using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [SerializeField]
    private Transform _target;
    private Vector3 _position = Vector3.zero;

    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        _position = transform.position;

        if (RuleManager.Instance.CameraInstantJump)
        {
            _position.x = _target.position.x;
        } else
        {
            // Eases x toward the target at up to 20 units per second; y and z keep their scene
            // values.
            _position.x = Mathf.MoveTowards(_position.x, _target.position.x, Time.deltaTime*20);
                }

        transform.position = _position;
    }
}
