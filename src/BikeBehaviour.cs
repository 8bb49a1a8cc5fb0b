/*
 * Drives the player's bike on each physics step. A downward raycast settles the bike onto the
 * ground and tilts it to a smoothed surface normal. Input from PlayerInput.instance raises or
 * lowers a scalar speed, which is applied with MovePosition along the bike's forward axis. Speed
 * is split into equal gear bands between minSpeed and maxSpeed; the position inside a band causes
 * a brief shifting stall and sets the engine pitch. Update copies speed and steering into the
 * animator and writes distance and top speed to PlayerStats. A trigger or a non-ground collision
 * sets dead, which halts both loops and calls GameOver half a second later.
 */
using UnityEngine;
using System.Collections;

public class BikeBehaviour : MonoBehaviour
{
    public Animator animator;
    public float maxSpeed = 200;
    public float speed;
    public float acceleration = 6;
    public float minSpeed = 3;
    public float brakeForce = 3;
    public float steerValue;
    public float backwardSpeed = -5;
    public float _rpm;
    /// <summary>
    /// Splits the speed range into equal bands; with the defaults each gear spans (200 - 3) / 5 =
    /// 39.4 speed units.
    /// </summary>
    int numberOfGears = 5;

    public float pitchOffset = 0;

    public float rpm
    {
        get
        {
            // The stored value is the engine pitch, which already contains 1 + pitchOffset, so
            // this leaves the gear term plus 0.1; a pitch of 1.3 with offset 0 reads as 0.4.
            return _rpm - (1 + pitchOffset) + 0.1f;
        }

        set
        {
            _rpm = value;
        }
    }

    private bool shiftingGears = false;
    private float steerVelocity;
    private RaycastHit hit;
    private Vector3 groundPosition;
    private Vector3 groundRotation;
    private Quaternion groundOrientation = Quaternion.identity;
    private Vector3 groundNormal;
    private Vector3 groundRotationVelocity;
    private Vector3 groundPositionVelocity;
    public AudioSource engineSound;
    public AudioSource engineAccelSound;
    private float currentAcceleration;
    private float previousSpeed;
    private Vector3 previousPos;
    private Vector3 previousCalculatedVelocity;
    private Vector3 calculatedVelocity;
    private float xVelocityDelta = 0;
    private float enginePitchChangeVel;
    private float engineVolumeChangeVel;
    private float tireVolumeChangeVel;
    private float distanceTraveled;

    public bool dead;

    public ParticleSystem[] stopLights;

    private bool braking;

    public Transform frontCamera;

    public LayerMask castMask;

    private void Awake()
    {
        // Registers with GameManager.instance, so that singleton must already exist when this
        // object awakes.
        GameManager.instance.bike = this.gameObject;
        GameManager.instance.bikeBehaviour = this;

        GameManager.onPauseEvent += MuteEngine;
        GameManager.onResumeEvent += UnMuteEngine;
    }

    private void OnDestroy()
    {
        // The events are static and would keep calling into this component after it is destroyed,
        // so the handlers are removed here.
        GameManager.onPauseEvent -= MuteEngine;
        GameManager.onResumeEvent -= UnMuteEngine;
    }

    void MuteEngine()
    {
        engineSound.mute = true;
        engineAccelSound.mute = true;
    }

    void UnMuteEngine()
    {
        engineSound.mute = false;
        engineAccelSound.mute = false;
    }

    void Start()
    {
        groundNormal = transform.up;
        // previousSpeed is matched to speed so the first computed acceleration is zero.
        speed = minSpeed;
        previousSpeed = speed;
        ShowStopLights(false);
    }

    void Update()
    {
        if (dead)
            return;

        animator.SetFloat("speed", speed);
        animator.SetBool("stopped", speed <= 0);
        animator.SetFloat("steerValue", steerValue);

        animator.SetBool("wheele", PlayerInput.instance.wheele);
        // Score is the distance travelled, truncated toward zero.
        PlayerStats.instance.score = (int)distanceTraveled;
        if (PlayerStats.instance.topSpeed < speed)
            PlayerStats.instance.topSpeed = speed;
        ShowStopLights(braking);
    }

    void ShowStopLights(bool show)
    {
        for (int i = 0; i < stopLights.Length; i++)
        {
            stopLights[i].gameObject.SetActive(show);
        }
    }

    void FixedUpdate()
    {
        if (dead)
        {
            return;
        }

        CalculateSoundVolumes();

        //grounded
        groundPosition = transform.position;
        // The ray starts 10 units above the centre of mass and reaches 100 units down through
        // castMask; on a miss, position and groundOrientation keep their last values.
        if (Physics.Raycast(rigidbody.worldCenterOfMass + Vector3.up * 10.0f, -Vector3.up,
            out hit, 100, castMask.value))
        {
            groundPosition.y = hit.point.y;
            // Only y differs from the current position, so this eases the bike vertically onto the
            // hit point.
            transform.position = Vector3.SmoothDamp(transform.position, groundPosition, ref groundPositionVelocity, Time.deltaTime * 1);
            groundNormal = Vector3.SmoothDamp(groundNormal, hit.normal, ref groundRotationVelocity, Time.deltaTime * 20);
            // Forward is taken as right × normal, so the heading stays perpendicular to the bike's
            // right axis while the up axis follows the surface.
            groundOrientation = Quaternion.LookRotation(Vector3.Cross(transform.right, groundNormal), groundNormal);
        }

        // Throttle also applies when steering below speed 7 without braking, so a stopped bike can
        // creep while turning.
        if (PlayerInput.instance.accelerate || PlayerInput.instance.wheele ||
            (PlayerInput.instance.steering != 0 && speed < 7 && !PlayerInput.instance.brake))
        {
            braking = false;
            // When speed has just entered a gear band (remainder under 0.13), it rises by only
            // 0.01 per step to simulate a shift; from minSpeed that takes 13 steps.
            if (gearSpeed >= 0 && gearSpeed < 0.13f)
            {
                speed += 0.01f;
                shiftingGears = true;
            }
            else
            {
                shiftingGears = false;
                // The gain tapers to zero at maxSpeed and doubles in a wheelie: at speed 3 the
                // factor is 1, and at 101.5 it is 0.5.
                speed += (maxSpeed - speed) / (maxSpeed - minSpeed) * acceleration * (PlayerInput.instance.wheele ? 2 : 1) * Time.deltaTime;
                // Here gearSpeed can only be negative, which means speed is below minSpeed;
                // subtracting it lifts speed by |gearSpeed| + 0.01, so speed 1 gives -2 and rises
                // to 3.01.
                if (gearSpeed < 0.13f)
                {
                    speed -= gearSpeed - 0.01f;
                }
            }
        }
        else if (PlayerInput.instance.brake)
        {
            braking = true;
            // Holding brake at zero or below jumps straight to reverse speed.
            if (speed <= 0)
            {
                speed = backwardSpeed;
            }
            else
            {
                // Speed is positive here, so this slows it with the same taper, scaled by
                // brakeForce.
                speed -= Mathf.Sign(speed) * ((maxSpeed - speed) / (maxSpeed - minSpeed)) * acceleration * brakeForce * Time.deltaTime;
            }
        }
        else
        {
            braking = false;
            // Coasting decays speed unless the rider is steering below speed 8.
            if (PlayerInput.instance.steering == 0 || !(speed < 8))
                speed -= Mathf.Sign(speed) * ((maxSpeed - speed) / (maxSpeed - minSpeed)) * acceleration * Time.deltaTime;
        }
        // Reverse speed is only allowed while brake is held; releasing brake clamps any negative
        // speed to 0.
        speed = Mathf.Clamp(speed, PlayerInput.instance.brake ? backwardSpeed : 0, maxSpeed);
        distanceTraveled += Mathf.Abs(speed) * Time.deltaTime;

        if (PlayerInput.instance.steering != 0 && !PlayerInput.instance.wheele)
        {
            // Below speed 10, steering input counts for only 30%; during a wheelie the steering
            // eases back to zero.
            steerValue = Mathf.Lerp(steerValue, PlayerInput.instance.steering * (speed < 10 ? 0.3f : 1), Time.deltaTime * 5);
        }
        else
        {
            steerValue = Mathf.Lerp(steerValue, 0, Time.deltaTime * 2);
        }

        // Velocity is measured from the change in rigidbody position since the last step.
        calculatedVelocity = (rigidbody.position - previousPos) / Time.deltaTime;
        xVelocityDelta = calculatedVelocity.x - previousCalculatedVelocity.x;

        // Changes smaller than 0.1 are treated as noise.
        if (xVelocityDelta < 0.1f && xVelocityDelta > -0.1f)
            xVelocityDelta = 0;
        // CalculateSoundVolumes runs at the top of the next step, so it reads this value one step
        // late.
        currentAcceleration = (speed - previousSpeed) / Time.deltaTime;
        previousSpeed = speed;
        previousCalculatedVelocity = calculatedVelocity;
        previousPos = rigidbody.position;

        // Movement is speed × 0.01 units per fixed step, independent of deltaTime; at speed 200
        // that is 2 units per step.
        rigidbody.MovePosition(rigidbody.position + transform.forward * speed * 0.01f);
        // groundOrientation is rebuilt from the current right axis on each ground hit, so the
        // steerValue yaw compounds from step to step into a continuous turn.
        rigidbody.MoveRotation(groundOrientation * Quaternion.Euler(0, steerValue, 0));
    }

    int currentGear
    {
        get
        {
            // For example, speed 82 gives (82 - 3) / 39.4 = 2, so the bike is in gear index 2.
            return (int)((speed - minSpeed) / ((maxSpeed - minSpeed) / numberOfGears));
        }
    }

    float gearSpeed
    {
        get
        {
            // Speed is clamped to maxSpeed, so currentGear reaches numberOfGears only at exactly
            // maxSpeed; there the band reads full (39.4) instead of 0, which prevents a shift
            // stall at top speed.
            if (currentGear < numberOfGears)
                return (speed - minSpeed) % ((maxSpeed - minSpeed) / numberOfGears);
            else
                return (speed - minSpeed) % ((maxSpeed - minSpeed) / numberOfGears) + (maxSpeed - minSpeed) / numberOfGears;
        }
    }

    void CalculateSoundVolumes()
    {
        if (engineSound != null)
        {
            float targetVolume;
            float pitchChangeTime;
            // The value is 1 for accelerate, -1 for brake and 0 for neither; accelerate takes
            // priority.
            float accelerating = PlayerInput.instance.accelerate ? 1 : PlayerInput.instance.brake ? -1 : 0;
            engineAccelSound.volume = 0;
            if (accelerating == 1 && currentAcceleration != 0)
            {
                targetVolume = 1f;
                pitchChangeTime = 0.2f;
            }
            else if (accelerating == 0)
            {
                targetVolume = 0.6f;
                pitchChangeTime = 0.2f;
            }
            else if (accelerating == -1 && currentAcceleration != 0)
            {
                targetVolume = 0.3f;
                pitchChangeTime = 0.9f;
            }
            else
            {
                pitchChangeTime = 0.3f;
                targetVolume = 0.6f;
            }

            engineSound.volume = Mathf.SmoothDamp(engineSound.volume, targetVolume * 1f, ref engineVolumeChangeVel, 0.1f);

            // Pitch rises across each band and drops at each shift: gear 2 halfway through (19.7)
            // gives (19.7 + 0.4) / 39.4 × 0.5 + 1 ≈ 1.255.
            float calculatedPitch = Mathf.SmoothDamp(engineSound.pitch, (gearSpeed + 0.2f * currentGear) / ((maxSpeed - minSpeed) / numberOfGears) * 0.5f + 1 + pitchOffset,
                ref enginePitchChangeVel, pitchChangeTime);

            engineSound.pitch = calculatedPitch;
            rpm = calculatedPitch;

            engineAccelSound.pitch = engineSound.pitch * 0.25f + 1 + pitchOffset + 0.2f;
            // The fourth power keeps the acceleration layer quiet except near full volume: 1 stays
            // 1, while 0.6 becomes about 0.13.
            engineAccelSound.volume = engineSound.volume * engineSound.volume * engineSound.volume * engineSound.volume * 1;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (dead)
            return;

        // Checkpoint-tagged triggers advance progress; any other trigger kills the rider.
        if (other.tag == "Checkpoint")
        {
            PlayerStats.instance.TryToCheckPoint(other.GetComponent<Checkpoint>());
        }
        else
        {
            PlayerDeath();
        }
    }

    void OnCollisionEnter(Collision other)
    {
        if (dead)
            return;

        // Contacts tagged Ground or on the Ground layer are harmless; everything else is a crash.
        if (other.gameObject.tag == "Ground")
        {
            return;
        }

        if (other.gameObject.layer != LayerMask.NameToLayer("Ground"))
        {
            PlayerDeath();
        }

    }

    void PlayerDeath()
    {
        dead = true;
        animator.SetBool("dead", true);
        GameManager.instance.crashSound.Play();
        // dead already stops both update loops and ignores further collisions while the 0.5 second
        // delay runs.
        StartCoroutine(DelayedDeath());
    }

    IEnumerator DelayedDeath()
    {
        yield return new WaitForSeconds(0.5f);
        GUIController.instance.GameOver();
    }
}
