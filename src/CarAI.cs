/*
 * Steers an AI traffic car between intersections supplied by IntersectionsController.instance,
 * choosing each next one at random and passing OnBend so that a bend's point list can be followed
 * before intersection targets resume. Update casts a capsule ahead for other cars, sidestepping
 * oncoming ones or halting behind same-direction ones, and then retargets and rotates toward the
 * target plus a side offset. FixedUpdate blends the rigidbody velocity toward that heading while
 * keeping the vertical velocity, and freezes the car while waiting is set. Start configures the
 * sibling CarController for AI use.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarAI : MonoBehaviour
{
    /// <summary>
    /// These two intersections bound the road leg currently being driven.
    /// </summary>
    Intersection lastIntersection;
    Intersection currentIntersection;

    Vector3 targetVelocity;
    Quaternion targetRotation;
    public Vector3 targetPosition;
    public Vector3 offset;
    public float stoppingDistance = 1.5f;

    Transform _transform;
    Rigidbody _rigidbody;

    public float speed = 5.0f;

    bool followingSpline = false;
    int splineIdx;
    Vector3 lastPosition;

    public bool obstacleInFront = false;

    bool avoidingCar = false;

    public bool chasePlayer = false;

    Vector3 p1;
    Vector3 p2;

    RaycastHit hit;
    CarController carController;

    public int chaseWaypointIndex = -1;
    public bool waiting = false;

    Vector3? chaseWaypoint;

    List<Vector3> spline = new List<Vector3>();
    /// <summary>
    /// Only y is ever set, to carry the current vertical velocity through the blend.
    /// </summary>
    Vector3 pressure = Vector3.zero;

    [HideInInspector]
    public Vector3 tmpChaseWaypoint;

    bool waypointChanged = false;
    bool hitPlayer = false;

    public float currentSpeed;

    public bool frontCollisionChase;
    public bool bendOnPath;

    void Awake()
    {
        _transform = transform;
        _rigidbody = rigidbody;
        carController = GetComponent<CarController>();
    }

    void Start()
    {
        lastIntersection = IntersectionsController.instance.NearestIntersection(_transform.position);
        // OnBend may switch the car to spline following during this call, which is why the
        // intersection is targeted only when it does not.
        currentIntersection = IntersectionsController.instance.NextRandomIntersection(null, lastIntersection, OnBend);

        CalculateOffest();

        if (!followingSpline)
        {
            targetPosition = currentIntersection.position;
        }

        carController.makeSkidmarks = false;
        carController.throttle = 0.1f;
        carController.controlledByAi = true;
        if (carController.policeCar)
        {
            carController.sound.DAudio.Play();
        }
    }

    void CalculateOffest()
    {
        if (followingSpline)
        {
            // Cross(up, direction) points to the right of travel, so spline points are aimed 2
            // units to the right of the segment.
            offset = Vector3.Cross(Vector3.up, targetPosition - lastPosition).normalized * 2;
        }
        else
        {
            // The aim point sits right of the road and short of the intersection; driving along +z
            // with world up, the offset is (1,0,0) + (0,0,-1), times 2, which gives (2,0,-2).
            offset = (Vector3.Cross(lastIntersection.transform.up, currentIntersection.position - lastIntersection.position).normalized +
            (lastIntersection.position - currentIntersection.position).normalized) * 2;
        }
    }

    void Update()
    {
        if (!waiting)
        {
            //*** OBSTACLES
            p1 = _transform.position + _transform.forward * 3.5f;
            p2 = p1 + Vector3.up;
            obstacleInFront = false;
            if (Physics.CapsuleCast(p1, p2, 1.0f, _transform.forward, out hit, 2))
            {
                if (hit.transform.tag == "Car")
                {
                    // avoidingCar blocks another sidestep until DelayedAvoidanceFinish clears it.
                    if (!avoidingCar)
                        CarInFront(hit.transform.forward);
                }
            }

            // While blocked, the car neither retargets nor turns.
            if (!obstacleInFront)
            {
                UpdateNormalFollow();
            }
            //*** END OBSTACLES
        }
    }

    void CarInFront (Vector3 forward)
    {
        // A heading more than 100° away counts as oncoming: the car is pushed and steered right,
        // and the steering resets after 1 second; otherwise the car stops dead and obstacleInFront
        // stops FixedUpdate from reapplying velocity.
        if (Vector3.Angle(_transform.forward, forward) > 100f)
        {
            _rigidbody.AddForce(_transform.right * 50, ForceMode.Acceleration);
            avoidingCar = true;
            carController.steer = 1;
            Invoke("DelayedAvoidanceFinish", 1.0f);
        }
        else
        {
            obstacleInFront = true;
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.angularVelocity = Vector3.zero;
        }
    }

    Transform shape;
    Material mat;

    void RenderVolume(Vector3 p1, Vector3 p2, float radius, Vector3 dir, float distance)
    {
        // The cube is created once and reused; its collider is removed.
        if (!shape) {
            shape = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
            GameObject.Destroy(shape.collider);
            shape.renderer.material = mat;
        }
        Vector3 scale;
        float diameter = 2.0f * radius;
        scale.x = diameter;
        scale.y = Vector3.Distance(p2,p1) + diameter;
        scale.z = distance + diameter;
        shape.localScale = scale;
        // The box encloses the swept capsule: width is the diameter, height is segment length plus
        // diameter, depth is sweep distance plus diameter, and it is centred between the start and
        // end.
        shape.position = (p1 + p2 + dir.normalized * distance) / 2.0f;
        shape.rotation = Quaternion.LookRotation(dir, p2-p1);
        shape.renderer.enabled = true;
    }

    void OnDrawGizmos()
    {
        if (currentIntersection != null && !chasePlayer)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(
                _transform.position,
                targetPosition + offset
            );
            Gizmos.DrawSphere(
                targetPosition+offset, 1
            );
        }
    }

    void DelayedAvoidanceFinish()
    {
        avoidingCar = false;
        carController.steer = 0;
    }

    void UpdateNormalFollow()
    {
        //reach
        bool retarget = true;
        // The loop lets a newly started bend be checked in the same frame, so a first spline point
        // already within stoppingDistance is skipped right away.
        while (retarget)
        {
            retarget = false;
            if (followingSpline)
            {
                if (Vector3.Distance(_transform.position, targetPosition + offset) <= stoppingDistance)
                {
                    splineIdx++;
                    // At the end of the spline the car picks the next intersection; if that starts
                    // another bend, the loop runs again.
                    if (splineIdx == spline.Count)
                    {
                        followingSpline = false;
                        NewTartgetIntersection();
                        if (followingSpline)
                        {
                            retarget = true;
                        }
                        else
                        {
                            targetPosition = currentIntersection.position;
                        }
                    }
                    else
                    {
                        // lastPosition sets the direction used for the right-hand offset.
                        lastPosition = targetPosition;
                        targetPosition = spline[splineIdx];
                    }
                }
            }
            else if (Vector3.Distance(_transform.position, currentIntersection.position + offset) <= stoppingDistance)
            {
                NewTartgetIntersection();
                if (followingSpline)
                {
                    retarget = true;
                }
                else
                {
                    targetPosition = currentIntersection.position;
                }
            }
        }

        // The offset is recomputed every frame because the target or the leg may have changed.
        CalculateOffest();

        // This is a unit direction; FixedUpdate scales it by speed.
        targetVelocity = (targetPosition - _transform.position + offset).normalized;
        targetRotation = Quaternion.LookRotation(targetVelocity);

        _transform.rotation = Quaternion.Slerp(_transform.rotation, targetRotation, Time.deltaTime * 2.5f);
    }

    void FixedUpdate()
    {
        if (!waiting)
        {
            carController.throttle = 0.1f;

            if (!obstacleInFront)
            {
                pressure.y = _rigidbody.velocity.y;
                // The current vertical velocity is preserved so gravity still acts; chasing cars
                // blend at rate 1 instead of 20, so they turn more sluggishly.
                _rigidbody.velocity = Vector3.Slerp(_rigidbody.velocity, targetVelocity * speed + pressure, Time.deltaTime * (chasePlayer ? 1 : 20));
            }
        }
        else
        {
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.angularVelocity = Vector3.zero;
            carController.throttle = 0;
        }

        currentSpeed = _rigidbody.velocity.magnitude;
    }

    void NewTartgetIntersection()
    {
        Intersection aux = currentIntersection;
        // The old current intersection becomes the last one, and both are passed in when the next
        // one is chosen.
        currentIntersection = IntersectionsController.instance.NextRandomIntersection(lastIntersection, currentIntersection, OnBend);
        lastIntersection = aux;
    }

    void OnBend(int bendId, bool start)
    {
        // The points are copied so that Reverse does not reorder the controller's shared bend
        // list; start reverses the traversal direction.
        spline = new List<Vector3>(IntersectionsController.instance.bends[bendId]);
        if (start)
        {
            spline.Reverse();
        }
        followingSpline = true;
        // The current target becomes the segment start, so the first offset follows the direction
        // toward spline[0].
        lastPosition = targetPosition;
        targetPosition = spline[0];
        splineIdx = 0;
    }
}
