/*
 * A chase camera that, on each physics step, slides toward a point behind and above its rigidbody
 * target and then looks 1.7 units above that target.
 */
using UnityEngine;

public class CarCamera : MonoBehaviour
{
    public Transform target;
    public float height = 6;
    public float distance = 3;
    private Transform _transform;
    private Vector3 oldPosition;
    private Vector3 newPosition;

    private float dx;
    private float dz;

    private Vector3 offsetV = new Vector3(0, 1.7f, 0);

    void Start()
    {
        _transform = transform;
        newPosition = Vector3.zero;
        oldPosition = Vector3.zero;
    }

    void FixedUpdate()
    {
        oldPosition = _transform.position;
        int sign = (int)Mathf.Sign(Vector3.Dot(target.rigidbody.velocity, _transform.forward));
        // Moving forward shortens the gap by speed/4 and reversing lengthens it by speed/2; with
        // distance 3, a forward speed of 8 leaves the camera 1 unit behind.
        newPosition = target.position - target.forward * (distance - sign * target.rigidbody.velocity.magnitude / ( sign < 0 ? 2 : 4)) + Vector3.up * height;
        _transform.position = Vector3.Slerp(oldPosition, newPosition, 2.0f * Time.deltaTime);

        _transform.LookAt(target.position + offsetV);
    }
}
