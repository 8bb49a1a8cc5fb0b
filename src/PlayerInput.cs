using UnityEngine;

public class PlayerInput : SingletonBehaviour<PlayerInput> {
	
	public float steering;
	public bool accelerate;
	public bool brake;
	public bool wheele;
	
	#region Accelerometer
	private float lastAcc;
	private float accChangeSpeed;
	private float accMultiplier;
	private float _min_Y_Accel = 0.05f;
	#endregion

	
	void FixedUpdate () 
	{
		#if (UNITY_IPHONE || UNITY_ANDROID) && AccelerometerInput
		Vector3 acc = Input.acceleration;
		float swap = acc.x;
		acc.x = -acc.y;
		acc.y = swap;
		
		if (acc.y < -_min_Y_Accel)
			steering = -acc.y*acc.y;
		
		else if (acc.y > _min_Y_Accel)
			steering = acc.y*acc.y;
		else
			steering = 0;
		accChangeSpeed = Mathf.Abs(acc.y-lastAcc)/Time.deltaTime;
		
		lastAcc = acc.y;
		
		accMultiplier = Mathf.Lerp(accChangeSpeed, 0, Time.deltaTime*15) + 1;
		
		steering = Mathf.Clamp(20 * steering*1, -1, 1);
		#endif
	}
}
