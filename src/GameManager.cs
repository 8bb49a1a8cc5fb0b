/*
 * Loads saved unlock and progress flags, then starts a run by enabling only the selected mode's
 * objects and spawning the chosen motor at the tagged start point. It raises static events for
 * start, end, pause and resume that other components subscribe to. Pause sets Time.timeScale to 0,
 * and resume, end, restart and start set it back to 1. Restart destroys the current bike and calls
 * StartGame again.
 */
using UnityEngine;

public class GameManager : SingletonBehaviour<GameManager>
{
    public GameObject[] motorPrefabs;
    Transform startPoint;

    public GameModes selectedMode;
    public enum GameModes
    {
        city,
        cityReverse,
        snow,
        snowReverse
    };

    public static event System.Action onGameStartEvent;
    public static event System.Action onGameEndEvent;
    public static event System.Action onPauseEvent;
    public static event System.Action onResumeEvent;

    public GameObject bike;
    public BikeBehaviour bikeBehaviour;

    public AudioSource crashSound;
    public GameObject avalanchePrefab;

    public int selectedMotor = 1;
    int modeSelected = 1;
    public int selectedLevel = 1;

    public bool[] unlockedAstronauts;
    int crashProtections;
    /// <summary>
    /// Setting the property also saves the count to PlayerPrefs and to iCloudManager, while
    /// assigning the field directly, as Awake does, skips both saves.
    /// </summary>
    public int CrashProtections
    {
        get { return crashProtections; }
        set
        {
            crashProtections = value;
            PlayerPrefs.SetInt("CrashProtections", value);
            iCloudManager.instance.setFloat("CrashProtections", value);
        }
    }
    public bool oneLapNoCrash;
    public bool[] threeLapNoCrash = new bool[3];
    public bool[] playAllMap;



    void Awake()
    {
        startPoint = GameObject.FindGameObjectWithTag("Start").transform;

        // Reads a five-entry array that defaults to false, then marks every entry unlocked and
        // writes it back, so each motor index from 0 to 4 passes the StartGame check.
        unlockedAstronauts = PlayerPrefsX.GetBoolArray("UnlockedAstronauts", false, 5);
        unlockedAstronauts[0] = true;
        unlockedAstronauts[1] = true;
        unlockedAstronauts[2] = true;
        unlockedAstronauts[3] = true;
        unlockedAstronauts[4] = true;
        PlayerPrefsX.SetBoolArray("UnlockedAstronauts", unlockedAstronauts);

        // Saving right after loading stores the four default entries on first run.
        playAllMap = PlayerPrefsX.GetBoolArray("PlayAllMap", false, 4);
        PlayerPrefsX.SetBoolArray("PlayAllMap", playAllMap);

        crashProtections = PlayerPrefs.GetInt("CrashProtections", 0);
    }

    public void UnlockAstronaut(int index)
    {
        unlockedAstronauts[index] = true;
        PlayerPrefsX.SetBoolArray("UnlockedAstronauts", unlockedAstronauts);
    }

    public void StartGame()
    {
        
        // Starting is refused silently when the entry for the selected motor is not unlocked,
        // because the array is indexed by selectedMotor.
        if (!instance.unlockedAstronauts[SingletonBehaviour<GameManager>.instance.selectedMotor])
        {
            return;
        }
        AdsManager.instance.HideBannerAd();

        // Every mode's objects are turned off first, so only the chosen mode is active below.
        for (int i = 0; i < GUIController.instance.modes.Length; i++)
        {
            GUIController.instance.modes[i].band.SetActive(false);
            GUIController.instance.modes[i].startPoint.SetActive(false);
            GUIController.instance.modes[i].checkPoint.SetActive(false);
            GUIController.instance.modes[i].scene.SetActive(false);
        }

        // Maps the enum to an index into GUIController modes; for example, snow gives 2, and an
        // unmatched value keeps the previous index.
        switch (instance.selectedMode)
        {
            case GameModes.city:
                modeSelected = 0;
                break;
            case GameModes.cityReverse:
                modeSelected = 1;
                break;
            case GameModes.snow:
                modeSelected = 2;
                break;
            case GameModes.snowReverse:
                modeSelected = 3;
                break;
            default:
                break;
        }

        GUIController.instance.modes[modeSelected].band.SetActive(true);
        GUIController.instance.modes[modeSelected].startPoint.SetActive(true);
        GUIController.instance.modes[modeSelected].checkPoint.SetActive(true);
        GUIController.instance.modes[modeSelected].scene.SetActive(true);

        PlayerStats.instance.ResetCheckpoints();

        // Looked up again after the chosen mode's start point is activated, because the object
        // found in Awake may belong to another mode.
        startPoint = GameObject.FindGameObjectWithTag("Start").transform;
        Instantiate(motorPrefabs[selectedMotor], startPoint.position, startPoint.rotation);

        // The null check avoids invoking an event that has no subscribers.
        if (onGameStartEvent != null)
        {
            onGameStartEvent();
        }

        Time.timeScale = 1;
    }

    public void GameMode()
    {
        GUIController.instance.OpenGameMode();
    }
    public void MainMenu()
    {
        GUIController.instance.OpenMainMenu();
    }

    public void EndGame()
    {
        // Destroys the bike referenced here before notifying subscribers, such as Checkpoint
        // clearing its avalanche.
        Destroy(bike);

        if (onGameEndEvent != null)
        {
            onGameEndEvent();
        }
        Time.timeScale = 1;
    }

    public void PauseGame()
    {
        Time.timeScale = 0;

        if (onPauseEvent != null)
        {
            onPauseEvent();
        }
    }
    public void ResumeGame()
    {
        Time.timeScale = 1;

        if (onResumeEvent != null)
        {
            onResumeEvent();
        }
    }
    public void Restart()
    {
        Destroy(bike);

        StartGame();
        Time.timeScale = 1;
    }

    public void OnMotorSelect(int selection)
    {
        selectedMotor = selection;
    }
}
