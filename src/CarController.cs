/*
 * Plain data for one car: throttle, steer, skid, AI and police flags, and sound.
 */
using UnityEngine;

public class CarController : MonoBehaviour
{
    public bool makeSkidmarks = true;
    public float throttle;
    public float steer;
    public bool controlledByAi;
    public bool policeCar;
    public SoundController sound;
}
