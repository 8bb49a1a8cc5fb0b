using UnityEngine;

public class SoundController : MonoBehaviour
{
    // A car's own sound, such as a police car's siren.
    public AudioSource DAudio;
    public AudioSource ambientSound;

    float targetVolume;
    float fadeTime;

    /// <summary>
    /// Fades the ambient sound in, starting it, or out, then stopping it, over fadeTime seconds.
    /// </summary>
    public void ControlSound(bool play, float fadeTime)
    {
        targetVolume = play ? 1 : 0;
        this.fadeTime = fadeTime;
        if (play && !ambientSound.isPlaying)
        {
            ambientSound.volume = 0;
            ambientSound.Play();
        }
    }

    void Update()
    {
        if (!ambientSound.isPlaying)
            return;

        float step = fadeTime > 0 ? Time.deltaTime / fadeTime : 1;
        ambientSound.volume = Mathf.Clamp(ambientSound.volume + (targetVolume == 1 ? step : -step), 0, 1);
        if (targetVolume == 0 && ambientSound.volume == 0)
            ambientSound.Stop();
    }
}
