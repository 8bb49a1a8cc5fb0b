using UnityEngine;

public class PlayerStats : SingletonBehaviour<PlayerStats>
{
    public Checkpoint[] checkpoints;

    // Metres ridden, written by BikeBehaviour.
    public float score;
    public float topSpeed;
    public float totalTime;
    // Seconds left before the run ends.
    public float checkPointTime;

    Checkpoint lastCheckpoint;

    public int displayMinutes
    {
        get { return (int)(totalTime / 60); }
    }

    public int displaySeconds
    {
        get { return (int)(totalTime % 60); }
    }

    public void ResetCheckpoints()
    {
        score = 0;
        topSpeed = 0;
        totalTime = 0;
        lastCheckpoint = null;
        checkPointTime = checkpoints[0].baseSeconds;
    }

    /// <summary>
    /// A checkpoint other than the last one passed adds its seconds; the same one again adds nothing.
    /// </summary>
    public void TryToCheckPoint(Checkpoint checkpoint)
    {
        if (checkpoint == lastCheckpoint)
            return;

        lastCheckpoint = checkpoint;
        checkPointTime += checkpoint.baseSeconds;
    }

    void Update()
    {
        BikeBehaviour bike = GameManager.instance.bikeBehaviour;
        if (bike == null || bike.dead)
            return;

        totalTime += Time.deltaTime;
        checkPointTime -= Time.deltaTime;
        if (checkPointTime <= 0)
        {
            checkPointTime = 0;
            GUIController.instance.GameOver();
        }
    }
}
