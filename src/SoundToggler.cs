using UnityEngine;

// Simple script to toggle ambient sound on triggerzone.
public class SoundToggler : MonoBehaviour
{
    // Simple reference to the sound controller.
    SoundController soundScript;
    // How long should we fade the sound?
    public float fadeTime = 1.0f;
    
    /// <summary>
    /// Takes the first SoundController found; one must exist in the scene before any trigger fires.
    /// </summary>
    void Start ()
    {
        // Find a reference to it on start.
        soundScript = FindObjectOfType (typeof (SoundController)) as SoundController;
    }
    
    /// <summary>
    /// Fires for any collider entering, not only the player.
    /// </summary>
    void OnTriggerEnter ()
    {
        // Call a method to fade in, if we enter a trigger.
        soundScript.ControlSound (true, fadeTime);
    }
    
    void OnTriggerExit ()
    {
        // Call a method to fade out, if we exit a trigger.
        soundScript.ControlSound (false, fadeTime);
    }
}
