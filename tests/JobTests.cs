/*
 * Drives the game's menus, runs and scene objects through the stubbed player loop and checks what
 * a player would see after each action. Each test builds a scene with Scene.Build, then either
 * stays in the menu or goes through StartRun, which opens the mode screen, sets the mode, starts
 * the game and hands back the bike's behaviour. Time advances only through PlayerLoop.Run or
 * RunUntil, in frames of 0.02 s, so every assertion reads state after a whole number of frames.
 * Game, Gui and Touch are expression-bodied, so each use reads the current singleton, and some
 * tests reach private fields by reflection.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// One test for each job in shared/jobs.md, on a fresh scene, driven as a player would.
public class JobTests
{
    internal static GameManager Game => GameManager.instance;
    internal static GUIController Gui => GUIController.instance;
    internal static PlayerInput Touch => PlayerInput.instance;

    /// <summary>
    /// Follows the player's path in order: mode screen first, then the chosen mode, then the start;
    /// the mode defaults to city.
    /// </summary>
    internal static BikeBehaviour StartRun(GameManager.GameModes mode = GameManager.GameModes.city)
    {
        Scene.Build();
        Game.GameMode();
        Game.selectedMode = mode;
        Game.StartGame();
        return Game.bikeBehaviour;
    }

    /// <summary>
    /// Advances in steps of 0.1 s (5 frames) until done holds or the limit passes, about 300 steps
    /// for the default 30 s; done is checked once more at the end, so a condition met on the last
    /// step still counts.
    /// </summary>
    internal static bool RunUntil(System.Func<bool> done, float seconds = 30)
    {
        for (float t = 0; t < seconds && !done(); t += 0.1f)
            PlayerLoop.Run(0.1f);
        return done();
    }

    /// <summary>
    /// Reads the child's own active flag, so a child under a hidden parent still counts as shown.
    /// </summary>
    static bool Shown(GameObject parent, string child) => parent.transform.FindChild(child).gameObject.activeSelf;

    [Fact]
    public void MenuChoosesRiders()
    {
        Scene.Build();
        Assert.True(Gui.panelMenu.activeSelf);
        Assert.Equal(0, Game.selectedMotor);
        Assert.True(Gui.bikeFrames[0].activeSelf);
        Assert.True(Gui.animators[0].animator.GetBool("selected"));

        // Indices are zero-based: NextCar4 is expected to select rider index 3 and move the frame
        // and the selected animation flag off index 0.
        Gui.NextCar4();
        Assert.Equal(3, Game.selectedMotor);
        Assert.True(Gui.bikeFrames[3].activeSelf);
        Assert.False(Gui.bikeFrames[0].activeSelf);
        Assert.True(Gui.animators[3].animator.GetBool("selected"));
        Assert.False(Gui.animators[0].animator.GetBool("selected"));

        // From index 3 the pair is expected to end at 4, not back at 3, so these two calls are not
        // treated as inverse steps here.
        Gui.NextCar();
        Gui.PreviousCar();
        Assert.Equal(4, Game.selectedMotor);
        Assert.True(Shown(Gui.LoadingLstCar, "Bike 4") && Shown(Gui.LoadingLstCar, "select 4"));
        Assert.False(Shown(Gui.ButtonLstCar, "Button - Unlock"));
    }

    [Fact]
    public void StartGameRidesTheChosenModeWithTheChosenRider()
    {
        Scene.Build();
        Gui.NextCar3();
        Game.GameMode();
        Assert.True(Gui.panelGameMode.activeSelf);
        Game.selectedMode = GameManager.GameModes.snowReverse;
        Game.StartGame();

        // snowReverse is expected at mode index 3, so only that mode's band, start point,
        // checkpoint and scene stay active.
        for (int m = 0; m < 4; m++)
        {
            Assert.Equal(m == 3, Gui.modes[m].band.activeSelf);
            Assert.Equal(m == 3, Gui.modes[m].startPoint.activeSelf);
            Assert.Equal(m == 3, Gui.modes[m].checkPoint.activeSelf);
            Assert.Equal(m == 3, Gui.modes[m].scene.activeSelf);
        }
        Transform bike = Game.bike.transform;
        Assert.Equal("Bike 2", Game.bike.name);
        Assert.Equal(Gui.modes[3].startPoint.transform.position, bike.position);
        // A forward z of -1 means the bike faces down the z axis in reverse mode.
        Assert.Equal(-1, bike.forward.z, 3);
        Assert.True(Gui.panelGame.activeSelf && !Gui.panelGameMode.activeSelf);
        // The GUI camera starts almost collapsed and is expected to reach size 1 within 1.1 s (55
        // frames).
        Assert.True(Gui.guiCamera.orthographicSize < 0.1f);

        PlayerLoop.Run(1.1f);
        Assert.Equal(1, Gui.guiCamera.orthographicSize);
        // Facing -z, the chase camera sits 3.5 ahead in z; in city mode it sits 3.5 behind.
        Assert.Equal(bike.position.z + 3.5f, Camera.main.transform.position.z, 2);
        Assert.Equal(bike.position.z, ((Minimap)Object.FindObjectOfType(typeof(Minimap))).playerToken.position.z, 2);
    }

    [Fact]
    public void RidingAcceleratesSteersByTiltAndBrakes()
    {
        BikeBehaviour bike = StartRun();
        Touch.accelerate = true;
        PlayerLoop.Run(3);
        // Three seconds of throttle (150 frames) must exceed speed 10, and the animator, top speed
        // and score must follow that same value.
        float fast = bike.speed;
        Assert.True(fast > 10);
        Assert.True(bike.transform.position.z > 5);
        Assert.Equal(fast, bike.animator.GetFloat("speed"));
        Assert.Equal(fast, PlayerStats.instance.topSpeed);
        Assert.True(PlayerStats.instance.score > 5);
        // With no tilt the bike must keep exactly to x = 0.
        Assert.Equal(0, bike.transform.position.x, 3);

        // A tilt of 0.2 to the right is expected to steer towards positive x.
        Input.acceleration.x = 0.2f;
        PlayerLoop.Run(1);
        Assert.True(bike.steerValue > 0 && bike.animator.GetFloat("steerValue") > 0);
        Assert.True(bike.transform.position.x > 0.1f);

        Input.acceleration.x = 0;
        Touch.accelerate = false;
        Touch.brake = true;
        PlayerLoop.Run(0.5f);
        // Half a second of braking (25 frames) must take off more than 2 units of speed and light
        // both stop lamps.
        Assert.True(bike.speed < fast - 2);
        Assert.True(bike.stopLights[0].gameObject.activeSelf && bike.stopLights[1].gameObject.activeSelf);
    }

    [Fact]
    public void CheckpointsAddTimeAndTheClocksStopInPause()
    {
        BikeBehaviour bike = StartRun();
        Assert.Equal(30, PlayerStats.instance.checkPointTime);
        Touch.accelerate = true;
        // Riding past z = 21 is expected to cross the first checkpoint.
        RunUntil(() => bike.transform.position.z > 21);
        float elapsed = PlayerStats.instance.totalTime;
        Assert.True(elapsed > 1);
        // The clock starts at 30 and the checkpoint adds 30, so after, say, 2.5 s the checkpoint
        // time reads 57.5.
        Assert.Equal(60 - elapsed, PlayerStats.instance.checkPointTime, 2);

        // While paused, neither the run time nor the checkpoint clock may move during a second of
        // frames.
        Gui.Pause();
        PlayerLoop.Run(1);
        Assert.Equal(elapsed, PlayerStats.instance.totalTime);
        Assert.Equal(60 - elapsed, PlayerStats.instance.checkPointTime, 2);
    }

    [Fact]
    public void SnowCheckpointDropsAnAvalancheThatCrashesTheBikeAndGoesAtTheEnd()
    {
        BikeBehaviour bike = StartRun(GameManager.GameModes.snow);
        // With no protections left, the first crash ends the run.
        Game.CrashProtections = 0;
        Touch.accelerate = true;
        Assert.True(RunUntil(() => bike.dead));
        Checkpoint first = Gui.modes[2].checkPoint.transform.FindChild("Checkpoint 20").GetComponent<Checkpoint>();
        // The avalanche is read from a private instance field by reflection.
        var avalanche = (GameObject)typeof(Checkpoint).GetField("avalanche", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(first);
        Assert.Equal(first.avalanchePosition.position, avalanche.transform.position);
        // The bike is expected to have died short of the avalanche in z.
        Assert.True(bike.transform.position.z < avalanche.transform.position.z);

        PlayerLoop.Run(1);
        Assert.True(Gui.panelSummary.activeSelf);
        // One second after the crash, the summary shows and the avalanche is expected destroyed.
        Assert.True(avalanche == null);
    }

    [Fact]
    public void CrashWithProtectionsLeftPutsTheBikeBackAndSavesOneLess()
    {
        BikeBehaviour bike = StartRun();
        // Two protections let the crash be survived, and one is expected to be used.
        Game.CrashProtections = 2;
        Touch.accelerate = true;
        Assert.True(RunUntil(() => bike.dead));
        Assert.True(bike.animator.GetBool("dead"));
        Assert.True(Game.crashSound.isPlaying);
        float crashedAt = bike.transform.position.z;

        Touch.accelerate = false;
        PlayerLoop.Run(1.6f);
        Assert.False(bike.dead || bike.animator.GetBool("dead"));
        Assert.Equal(0, bike.speed);
        // After 1.6 s (80 frames) the bike is expected back 3 units behind the crash: crashed at z
        // 40, it restarts at 37 at rest.
        Assert.Equal(crashedAt - 3, bike.transform.position.z, 2);
        Assert.True(Gui.panelGame.activeSelf);
        Assert.Equal(1, Game.CrashProtections);

        // Rebuilding the scene must still show 1, so the used protection is expected to persist
        // across builds.
        Scene.Build();
        Assert.Equal(1, Game.CrashProtections);
    }

    [Fact]
    public void SummaryShowsTheRunAndTheAds()
    {
        var log = new StringWriter();
        // Ads are reported on the console, so output is captured for the run and then restored to
        // standard output with AutoFlush so later writes still appear.
        System.Console.SetOut(log);
        StartRun();
        Game.CrashProtections = 0;
        Touch.accelerate = true;
        Assert.True(RunUntil(() => Gui.panelSummary.activeSelf));
        System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });

        PlayerStats stats = PlayerStats.instance;
        Assert.True(stats.score > 100);
        // Kilometres use the whole score divided by 1000: a score of 1234.7 shows "1.23".
        Assert.Equal(((int)stats.score / 1000f).ToString("0.00"), Gui.summaryKm.text);
        // The shown score is score plus time plus top speed, rounded: 1234.7 + 20.4 + 30.1 gives
        // "1285".
        Assert.Equal(System.Math.Round(stats.score + stats.totalTime + stats.topSpeed).ToString(), Gui.summaryScore.text);
        // Top speed is shown times 1.6 and rounded: 30.2 shows "48".
        Assert.Equal(System.Math.Round(stats.topSpeed * 1.6f).ToString(), Gui.summaryTopSpeed.text);
        // The expected text assumes a run under ten seconds: 7.9 s shows "0:07".
        Assert.Equal("0:0" + (int)stats.totalTime, Gui.summaryTime.text);
        Assert.Contains("Ad shown: GameOver", log.ToString());
        // The banner ad must be the last line logged.
        Assert.EndsWith("Ad shown: Banner", log.ToString().Trim());
    }

    [Fact]
    public void PauseStopsTimeAndMutesTheEngineUntilResume()
    {
        BikeBehaviour bike = StartRun();
        Touch.accelerate = true;
        PlayerLoop.Run(1);
        Gui.Pause();
        Assert.True(Gui.panelPause.activeSelf && !Gui.panelGame.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.True(bike.engineSound.mute && bike.engineAccelSound.mute);
        Vector3 at = bike.transform.position;
        // With timeScale 0 the physics step is skipped, so the bike must not move at all.
        PlayerLoop.Run(1);
        Assert.Equal(at, bike.transform.position);

        Gui.Resume();
        Assert.True(Gui.panelGame.activeSelf && !Gui.panelPause.activeSelf);
        Assert.False(bike.engineSound.mute || bike.engineAccelSound.mute);
        PlayerLoop.Run(0.5f);
        // After resuming, 25 frames must carry the bike further along z.
        Assert.True(bike.transform.position.z > at.z);
    }

    [Fact]
    public void RestartStartsAnewAndMainMenuEndsTheRun()
    {
        BikeBehaviour first = StartRun();
        Touch.accelerate = true;
        PlayerLoop.Run(3);
        Gui.Pause();
        Gui.Restart();
        // Restart is expected to destroy the old bike and start a new one at the origin with zero
        // score and normal time.
        Assert.True(first == null);
        Assert.Equal(Vector3.zero, Game.bike.transform.position);
        Assert.Equal(0, PlayerStats.instance.score);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Gui.panelGame.activeSelf && !Gui.panelPause.activeSelf);

        Gui.MainMenu();
        Assert.True(Gui.panelMenu.activeSelf);
        Assert.True(Game.bike == null);
        Game.GameMode();
        Game.MainMenu();
        Assert.True(Gui.panelMenu.activeSelf && !Gui.panelGameMode.activeSelf);
        // The private static start event must hold exactly one handler targeting Gui, so repeated
        // runs and menu returns must not subscribe it again.
        var onStart = (System.Action)typeof(GameManager).GetField("onGameStartEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.Single(onStart.GetInvocationList(), d => d.Target == Gui);
    }

    [Fact]
    public void CameraFollowsTheBikeInEachMode()
    {
        Scene.Build();
        PlayerLoop.Run(0.5f);
        // Before a run starts, the chase camera is expected to be disabled.
        Assert.False(PlayerCamera.instance.enabled);
        Game.StartGame();
        BikeBehaviour bike = Game.bikeBehaviour;
        Touch.accelerate = true;
        PlayerLoop.Run(2);
        Transform view = Camera.main.transform;
        Assert.Equal(bike.transform.position.z - 3.5f, view.position.z, 2);
        Assert.Equal(2.5f, view.position.y, 2);
        // The field of view grows with speed: at half of maxSpeed it reads 60 + 0.5 * 40 = 80.
        Assert.Equal(60 + bike.speed / bike.maxSpeed * 40, Camera.main.fieldOfView, 2);

        PlayerCamera.instance.ChangeMode(PlayerCamera.CameraModes.front);
        PlayerLoop.Run(0.1f);
        // In front mode, five frames are expected to put the camera on the bike's front mount and
        // reset the field of view to 60.
        Assert.Equal(bike.frontCamera.position, view.position);
        Assert.Equal(60, Camera.main.fieldOfView);
    }

    [Fact]
    public void MinimapMarksCheckpointsAndFollowsTheBike()
    {
        BikeBehaviour bike = StartRun();
        var minimap = (Minimap)Object.FindObjectOfType(typeof(Minimap));
        Vector3 checkpoint = PlayerStats.instance.checkpoints[0].transform.position;
        // The checkpoint marker is expected 40 units above the first checkpoint.
        Assert.Equal(checkpoint + Vector3.up * 40, minimap.transform.FindChild("Checkpoint marker").position);

        Touch.accelerate = true;
        PlayerLoop.Run(2);
        // The token follows the bike's x and z at fixed height 90, and the minimap camera sits 100
        // above it, at height 190.
        Assert.Equal(new Vector3(bike.transform.position.x, 90, bike.transform.position.z), minimap.playerToken.position);
        Assert.Equal(minimap.playerToken.position + Vector3.up * 100, minimap.minimapCamera.transform.position);
    }

    [Fact]
    public void CarsDriveTheLoopThroughTheBendAndThePoliceSirenPlays()
    {
        Scene.Build();
        var car = (CarAI)Object.FindObjectOfType(typeof(CarAI));
        // The car camera's target is taken to be the police car, whose siren plays from the start
        // while the other car stays silent.
        Transform police = ((CarCamera)Object.FindObjectOfType(typeof(CarCamera))).target;
        Assert.True(police.GetComponent<CarController>().sound.DAudio.isPlaying);
        Assert.False(car.GetComponent<CarController>().sound.DAudio.isPlaying);

        // The second point of the first bend is its middle; the car must come within 3.5 of it
        // within 30 s.
        Vector3 bendMiddle = IntersectionsController.instance.bends[0][1];
        Assert.True(RunUntil(() => Vector3.Distance(car.transform.position, bendMiddle) < 3.5f));
    }

    [Fact]
    public void CarCameraWatchesItsCarFromBehindAndAbove()
    {
        Scene.Build();
        var camera = (CarCamera)Object.FindObjectOfType(typeof(CarCamera));
        PlayerLoop.Run(4);
        Vector3 toCar = camera.target.position - camera.transform.position;
        // The camera must sit more than 3 above the car, behind it along its forward direction,
        // and aim within 1 degree of a point 1.7 above it.
        Assert.True(camera.transform.position.y > camera.target.position.y + 3);
        Assert.True(Vector3.Dot(camera.target.forward, toCar) > 0);
        Assert.True(Vector3.Angle(camera.transform.forward, toCar + new Vector3(0, 1.7f, 0)) < 1);
    }

    [Fact]
    public void AmbientSoundFadesInInTheZoneAndOutAfterIt()
    {
        Scene.Build();
        AudioSource ambient = ((SoundController)Object.FindObjectOfType(typeof(SoundController))).ambientSound;
        Assert.False(ambient.isPlaying);
        // The ambient sound is expected to start later, reach a volume between 0.4 and 0.6 half a
        // second on, then stop within 5 s.
        Assert.True(RunUntil(() => ambient.isPlaying));
        PlayerLoop.Run(0.5f);
        Assert.InRange(ambient.volume, 0.4f, 0.6f);
        Assert.True(RunUntil(() => !ambient.isPlaying, 5));
    }

    [Fact]
    public void UnlockAllCarsSavesEveryRiderAndBuyingSellsNothing()
    {
        Scene.Build();
        // Rider 3 is locked and saved first, so UnlockAllCars must change the stored array.
        Game.unlockedAstronauts[3] = false;
        PlayerPrefsX.SetBoolArray("UnlockedAstronauts", Game.unlockedAstronauts);
        Gui.UnlockAllCars();
        Assert.Equal(new[] { true, true, true, true, true }, PlayerPrefsX.GetBoolArray("UnlockedAstronauts", false, 5));

        Game.CrashProtections = 0;
        Gui.Buy3CrashProtections();
        // The product id is private and read by reflection; it must name the three-protection
        // pack.
        Assert.EndsWith("threeProtections", (string)typeof(GUIController).GetField("productId", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Gui));
        PlayerLoop.Run(1);
        // No purchase completes, so a second of frames must leave the protection count at 0.
        Assert.Equal(0, Game.CrashProtections);
    }
}
