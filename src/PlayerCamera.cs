/*
 * Follows the bike in one of three camera modes once the game-start event fires, and stops when
 * the game-end event fires. Normal and front views update in LateUpdate. The cinematic view
 * updates in FixedUpdate and switches between five shots on a timer coroutine. OnStart must run
 * before ChangeMode, because ChangeMode reads the bike reference that OnStart caches.
 */
using UnityEngine;
using System.Collections;

public class PlayerCamera : SingletonBehaviour<PlayerCamera> 
{
	public CameraModes mode;
	
	Transform target;
    BikeBehaviour bike;

    float baseFov;

	Vector3 dampVel;
	
	int cinameticMode = 0;
    Vector3 positionVelocity;

    void Awake()
    {
        baseFov = Camera.main.fieldOfView;
    }
	
	void Start()
	{
		// Disabling the component keeps LateUpdate and FixedUpdate from reading a null target
		// before the game starts.
		enabled = false;
		
		GameManager.onGameStartEvent += OnStart;
		GameManager.onGameEndEvent += OnEnd;
		mode = CameraModes.normal;
	}
	
	public void ChangeMode(CameraModes mode)
	{
		if (mode == CameraModes.normal)
		{
			target = bike.transform;
		}
		else if (mode == CameraModes.front)
		{
			target = bike.frontCamera;
            Camera.main.fieldOfView = baseFov;
		}
		else if (mode == CameraModes.cinematic)
		{
			target = bike.transform;
			Camera.main.fieldOfView = baseFov;
			// The first shot change comes after 3 seconds. The coroutine waits before checking the
			// mode, so this.mode is already set by then.
			StartCoroutine(ChangeCinematicMode(3));
		}

		this.mode = mode;
	}
	
	void OnStart()
	{
		target = GameManager.instance.bike.transform; 
		bike = target.GetComponent<BikeBehaviour>();
		enabled = true;
		
		ChangeMode(CameraModes.normal);
	}
	
	void OnEnd()
	{
		enabled = false;
	}
	
	void LateUpdate () 
	{
		if (mode == CameraModes.normal)
		{
			transform.position = target.position - target.forward*3.5f + Vector3.up*2.5f;
            transform.LookAt(target.position + Vector3.up * 1.2f);
			
			// The field of view widens with speed. At half of max speed it is baseFov + 20, and at
			// max speed it is baseFov + 40.
			Camera.main.fieldOfView = baseFov + bike.speed/bike.maxSpeed * 40;
		} 
		else if (mode == CameraModes.front)
		{
			transform.position = target.position;
			transform.rotation = target.rotation;
           			
		}
	} 
	
	void FixedUpdate()
	{
		if (mode == CameraModes.cinematic)
		{
			if (cinameticMode == 0)
			{
				transform.position = target.position + Vector3.up*10 - target.forward*5;
				transform.LookAt(target.position + Vector3.up * 1.2f + target.forward*5);
			}
			else if (cinameticMode == 1)
			{
				// Shots 1 and 2 glide to a point two units right or left of the bike, slightly
				// behind it.
				transform.position = Vector3.Slerp(transform.position, target.position + target.right*2 + Vector3.up*2.5f - target.forward, Time.deltaTime*10);
				transform.LookAt(target.position + Vector3.up * 1.2f + target.forward*5);
			}
			else if (cinameticMode == 2)
			{
				transform.position = Vector3.Slerp(transform.position, target.position - target.right*2 + Vector3.up*2.5f - target.forward, Time.deltaTime*10);
				transform.LookAt(target.position + Vector3.up * 1.2f + target.forward*5);
			}
			else if (cinameticMode == 3)
			{
				transform.position = Vector3.Slerp(transform.position, target.position - target.forward*3.5f + Vector3.up*2.5f, Time.deltaTime*2);
				transform.LookAt(target.position + Vector3.up * 1.2f);
			}
			else if (cinameticMode == 4)
			{
				transform.position = target.position + Vector3.up*1.2f + (target.forward * 2);
				transform.rotation = target.rotation;
			}
		}
	}
	
	IEnumerator ChangeCinematicMode(float time)
	{
		yield return new WaitForSeconds(time);
		// The integer overload excludes the upper bound, so this picks one of shots 0 to 4.
		cinameticMode = Random.Range(0, 5);
		
		if (mode == CameraModes.cinematic)
		{
			// After the first switch, a new shot comes every 5 to 7 seconds, until the mode leaves
			// cinematic.
			StartCoroutine(ChangeCinematicMode(Random.Range(5f, 7f)));
		}
	}
	
	public enum CameraModes
	{
		normal,
		front,
		cinematic
	}
}
