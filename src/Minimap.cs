/*
 * Puts a marker above each checkpoint once, then each frame keeps a player token and an overhead
 * camera over the bike. The player transform is cached only when the game-start event fires, so
 * nothing moves before then.
 */
using UnityEngine;

public class Minimap : MonoBehaviour {
	
	public Camera minimapCamera;
	
	public Transform playerToken;
	Transform player;
	public GameObject checkpointPrefab;
	
	Vector3 playerPosition;
	Quaternion playerRotation;
	
	void Awake()
	{
		GameManager.onGameStartEvent += GameStart;
	}
	
	void Start()
	{
		foreach (Checkpoint checkpoint in PlayerStats.instance.checkpoints)
		{
			// Each marker is raised 40 units over its checkpoint, then parented and shrunk to 0.04
			// scale.
			GameObject cb = Instantiate(checkpointPrefab, checkpoint.transform.position + Vector3.up * 40, checkpointPrefab.transform.rotation);
			
			cb.transform.parent = transform;
			cb.transform.localScale = new Vector3(0.04f, 0.04f, 0.04f);
		}
			
	}
	
	void GameStart()
	{
		player = GameManager.instance.bike.transform;
	}
	
	void LateUpdate()
	{
		if (player != null)
		{
			// Set the token position
			playerPosition = player.position;
			playerPosition.y = 90;
			playerToken.position = playerPosition;
			
			playerRotation = player.rotation;
			playerToken.rotation = playerRotation * Quaternion.Euler(90, 0, 0);
			
			// Move the camera
			
			minimapCamera.transform.position = playerToken.position + Vector3.up * 100;
			// Using the bike's forward as the up vector turns the map so the player's heading
			// points up on screen.
			minimapCamera.transform.LookAt(playerToken.position, player.forward);
		}
	}
}
