/*
 * Spawns one avalanche per game when the player enters a checkpoint trigger that allows it, and
 * resets on game end so the next game can spawn it again.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    public Transform avalanchePosition;
    public bool canSpawnAvalanche;
    /// <summary>
    /// Stays true after the first spawn, so entering the trigger again does not create a second
    /// avalanche until ClearAvalanche runs.
    /// </summary>
    bool avalancheUsed = false;
    GameObject avalanche;
    
    public float baseSeconds = 30;

    private void Awake()
    {
        GameManager.onGameEndEvent += ClearAvalanche;
    }
    private void ClearAvalanche()
    {
        Destroy(avalanche);
        avalancheUsed = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
                if (canSpawnAvalanche)
                {
                    if (!avalancheUsed)
                    {
                        avalanche = Instantiate(GameManager.instance.avalanchePrefab, avalanchePosition.position, avalanchePosition.rotation);
                        avalancheUsed = true;
                    }
                    
                }

                Debug.Log("Collider Tag : " + other.gameObject.tag);
            
        }
    }

    
}
