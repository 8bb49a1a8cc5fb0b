// Builds in code what the game's Unity scene holds, with blank placeholders for art, as the engine would load it.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Build is the only entry; the private helpers make objects, colliders, prefabs and sound
/// controllers for it.
/// </summary>
public static class Scene
{
    /// <summary>
    /// The ground's layer and each bike's castMask use this same number: 1 &lt;&lt; 8 is 256, which
    /// selects this layer alone.
    /// </summary>
    public const int GroundLayer = 8;

    /// <summary>
    /// Position is set after the parent, so it is a world position. The object starts active, so
    /// components added to it get Awake at once unless a parent is inactive.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 position = default, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        g.transform.parent = parent;
        g.transform.position = position;
        return g;
    }

    /// <summary>
    /// The center is raised by half the height, so the box rests on the object's origin: size y 4
    /// gives center y 2, spanning y 0 to 4.
    /// </summary>
    static BoxCollider Box(GameObject g, Vector3 size, bool trigger = false)
    {
        BoxCollider box = g.AddComponent<BoxCollider>();
        box.size = size;
        box.center = new Vector3(0, size.y / 2, 0);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Inactive, so components added to it get no Awake here; copies made by Instantiate wake
    /// instead.
    /// </summary>
    static GameObject Prefab(string name)
    {
        GameObject g = Make(name);
        g.SetActive(false);
        return g;
    }

    /// <summary>
    /// DAudio and ambientSound are two separate AudioSources on the same object.
    /// </summary>
    static SoundController Sound(GameObject g)
    {
        SoundController sound = g.AddComponent<SoundController>();
        sound.DAudio = g.AddComponent<AudioSource>();
        sound.ambientSound = g.AddComponent<AudioSource>();
        return sound;
    }

    /// <summary>Unloads the previous scene, then builds and starts this one.</summary>
    public static void Build()
    {
        PlayerLoop.Clear();

        // The MainCamera tag is what Camera.main looks for.
        GameObject mainCamera = Make("Main Camera", null, new Vector3(0, 3, -5), "MainCamera");
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<PlayerCamera>();
        Camera guiCamera = Make("GUI Camera").AddComponent<Camera>();
        Camera minimapCamera = Make("Minimap Camera").AddComponent<Camera>();

        // Ground is centred at y -10 and is 10 high, so after Box's raised centre its top lies at
        // y 0, where the start points stand.
        GameObject ground = Make("Ground", null, new Vector3(0, -10, 0), "Ground");
        ground.layer = GroundLayer;
        Box(ground, new Vector3(2000, 10, 2000));

        // The four modes: city and snow, each forward (toward +z) and reverse (toward -z).
        var modes = new GUIController.Mode[4];
        var checkpoints = new List<Checkpoint>();
        for (int m = 0; m < 4; m++)
        {
            // Even m runs toward +z and odd m toward -z; m 2 and 3 allow avalanches. The name
            // comes from GameModes value m, so the array index and the enum value match.
            string modeName = ((GameManager.GameModes)m).ToString();
            float direction = m % 2 == 0 ? 1 : -1;
            var mode = modes[m] = new GUIController.Mode();
            mode.band = Make("Band " + modeName);
            mode.startPoint = Make("Start " + modeName, null, Vector3.zero, "Start");
            // The reverse modes' start is turned 180 degrees about y, so its forward points to -z.
            mode.startPoint.transform.rotation = Quaternion.Euler(0, m % 2 == 0 ? 0 : 180, 0);
            mode.checkPoint = Make("Checkpoints " + modeName);
            // Checkpoints sit 20, 50 and 80 m from the start along the mode's direction: mode 1
            // gives z -20, -50 and -80.
            foreach (float distance in new[] { 20f, 50f, 80f })
            {
                // Each checkpoint is a child of the mode's holder object, tagged "Checkpoint".
                GameObject g = Make("Checkpoint " + distance, mode.checkPoint.transform, new Vector3(0, 0, distance * direction), "Checkpoint");
                // A trigger 12 wide, 4 high and 1 deep across the road.
                Box(g, new Vector3(12, 4, 1), true);
                Checkpoint checkpoint = g.AddComponent<Checkpoint>();
                checkpoint.canSpawnAvalanche = m >= 2;
                // 8 m past its checkpoint: 20 gives z 28, or -28 in reverse. Make sets world
                // position after parenting, so this is a world z.
                checkpoint.avalanchePosition = Make("Avalanche position", g.transform, new Vector3(0, 0, (distance + 8) * direction)).transform;
                // All twelve go into one list, mode 0's first; PlayerStats.ResetCheckpoints takes
                // the starting time from checkpoints[0], the 20 m checkpoint of mode 0.
                checkpoints.Add(checkpoint);
            }
            mode.scene = Make("Scene " + modeName);
            // The obstacle stands at 120 m, beyond the last checkpoint.
            Box(Make("Obstacle", mode.scene.transform, new Vector3(0, 0, 120 * direction)), new Vector3(12, 3, 2));
        }

        GameObject avalanche = Prefab("Avalanche");
        Box(avalanche, new Vector3(12, 4, 4), true);

        var motors = new GameObject[5];
        // Five riders; the GUI's bikeFrames and animators below are also sized 5 and index the
        // same riders.
        for (int i = 0; i < 5; i++)
        {
            GameObject bike = motors[i] = Prefab("Bike " + i);
            bike.tag = "Player";
            Box(bike, new Vector3(0.6f, 1.2f, 1.8f));
            bike.AddComponent<Rigidbody>();
            BikeBehaviour behaviour = bike.AddComponent<BikeBehaviour>();
            behaviour.animator = bike.AddComponent<Animator>();
            behaviour.engineSound = bike.AddComponent<AudioSource>();
            behaviour.engineAccelSound = bike.AddComponent<AudioSource>();
            behaviour.stopLights = new[]
            {
                Make("Stop light left", bike.transform, new Vector3(-0.2f, 0.8f, -0.9f)).AddComponent<ParticleSystem>(),
                Make("Stop light right", bike.transform, new Vector3(0.2f, 0.8f, -0.9f)).AddComponent<ParticleSystem>()
            };
            behaviour.frontCamera = Make("Front camera", bike.transform, new Vector3(0, 1.4f, 1)).transform;
            // Only the ground's layer is in the mask.
            behaviour.castMask = 1 << GroundLayer;
        }

        // The object is active, so any Awake runs inside AddComponent, before the fields below are
        // set.
        GameManager gameManager = Make("GameManager").AddComponent<GameManager>();
        gameManager.motorPrefabs = motors;
        gameManager.crashSound = gameManager.gameObject.AddComponent<AudioSource>();
        gameManager.avalanchePrefab = avalanche;

        GameObject guiObject = Make("GUI");
        // The GUI stays inactive while it is filled, so GUIController and its children get no
        // Awake until all its fields are set and it is activated at the end of Build.
        guiObject.SetActive(false);
        GUIController gui = guiObject.AddComponent<GUIController>();
        gui.panelMenu = Make("Panel Menu", guiObject.transform);
        gui.panelBuyMenu = Make("Panel Buy Menu", guiObject.transform);
        // The buy panels start hidden, so Status lists only the others as open.
        gui.panelBuyMenu.SetActive(false);
        gui.panelBuyCrashProtections = Make("Panel Buy Crash Protections", guiObject.transform);
        gui.panelBuyCrashProtections.SetActive(false);
        gui.panelGame = Make("Panel Game", guiObject.transform);
        gui.panelGameMode = Make("Panel Game Mode", guiObject.transform);
        gui.panelPause = Make("Panel Pause", guiObject.transform);
        gui.panelSummary = Make("Panel Summary", guiObject.transform);
        gui.bikeFrames = new GameObject[5];
        gui.animators = new GUIController.GUIBike[5];
        gui.ButtonLstCar = Make("ButtonLstCar", guiObject.transform);
        Make("Button - Unlock", gui.ButtonLstCar.transform);
        gui.LoadingLstCar = Make("LoadingLstCar", guiObject.transform);
        // For each rider: a frame, a GUI animator, a loading entry with a Label child and a select
        // marker; only rider 0's entry and marker start active.
        for (int i = 0; i < 5; i++)
        {
            gui.bikeFrames[i] = Make("Bike frame " + i, guiObject.transform);
            gui.animators[i] = new GUIController.GUIBike { animator = Make("GUI bike " + i, guiObject.transform).AddComponent<Animator>() };
            GameObject bike = Make("Bike " + i, gui.LoadingLstCar.transform);
            Make("Label", bike.transform);
            bike.SetActive(i == 0);
            Make("select " + i, gui.LoadingLstCar.transform).SetActive(i == 0);
        }
        gui.summaryScore = Make("Summary score", gui.panelSummary.transform).AddComponent<UILabel>();
        gui.summaryTime = Make("Summary time", gui.panelSummary.transform).AddComponent<UILabel>();
        gui.summaryKm = Make("Summary km", gui.panelSummary.transform).AddComponent<UILabel>();
        gui.summaryTopSpeed = Make("Summary top speed", gui.panelSummary.transform).AddComponent<UILabel>();
        gui.guiCamera = guiCamera;
        gui.modes = modes;

        // PlayerStats has already woken when its checkpoints are given.
        Make("PlayerStats").AddComponent<PlayerStats>().checkpoints = checkpoints.ToArray();
        Make("PlayerInput").AddComponent<PlayerInput>();
        Minimap minimap = Make("Minimap").AddComponent<Minimap>();
        minimap.minimapCamera = minimapCamera;
        minimap.playerToken = Make("Player token").transform;
        minimap.checkpointPrefab = Prefab("Checkpoint marker");

        // The level's sound comes before the cars' own, so SoundToggler finds it first.
        Sound(Make("Level sound"));

        // Traffic, off the riders' road: four intersections in a loop; the road from 2 to 3 is a bend.
        IntersectionsController traffic = Make("Intersections").AddComponent<IntersectionsController>();
        // A 40 by 40 square, in order around it, so neighbours in the array are joined by roads.
        var points = new[] { new Vector3(40, 0, -20), new Vector3(80, 0, -20), new Vector3(80, 0, 20), new Vector3(40, 0, 20) };
        var intersections = new Intersection[4];
        for (int i = 0; i < 4; i++)
            intersections[i] = Make("Intersection " + i, traffic.transform, points[i]).AddComponent<Intersection>();
        for (int i = 0; i < 4; i++)
        {
            // Each intersection's two roads lead to its neighbours in the loop: intersection 0 to
            // 3 and 1, and 2 to 1 and 3.
            intersections[i].roads = new[] { intersections[(i + 3) % 4], intersections[(i + 1) % 4] };
            // The road between 2 and 3 uses bend 0 from both ends: it is intersection 3's first
            // road and intersection 2's second; all others are -1, straight.
            intersections[i].roadBends = new[] { i == 3 ? 0 : -1, i == 2 ? 0 : -1 };
        }
        traffic.intersections = intersections;
        // Bend 0 runs from near intersection 2 to near 3. Going 2 to 3, next is (40,0,20): its
        // first point lies 33.5 away and its last 12.8, so start is false. Going 3 to 2, next is
        // (80,0,20): 12.8 against 33.5, so start is true and the points are walked reversed.
        traffic.bends.Add(new List<Vector3> { new Vector3(72, 0, 30), new Vector3(60, 0, 34), new Vector3(48, 0, 30) });

        var cars = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            // The plain car starts at intersection 0 and the police car at intersection 2.
            GameObject car = Make(i == 0 ? "Car" : "Police car", null, points[i * 2], "Car");
            Box(car, new Vector3(1.6f, 1.4f, 3.6f));
            car.AddComponent<Rigidbody>();
            CarController controller = car.AddComponent<CarController>();
            // Each car's SoundController is made after the level's, keeping the order the earlier
            // comment needs.
            controller.sound = Sound(car);
            controller.policeCar = i == 1;
            car.AddComponent<CarAI>();
            cars[i] = car.transform;
        }
        // The car camera follows the police car.
        GameObject carCamera = Make("Car camera", null, new Vector3(40, 6, -25));
        carCamera.AddComponent<Camera>();
        carCamera.AddComponent<CarCamera>().target = cars[1];

        // The ambient sound zone lies across the road from intersection 0 to 1.
        GameObject zone = Make("Ambient sound zone", null, new Vector3(60, 0, -20));
        // 6 along x and 12 along z, centred on the road from 0 to 1, which runs along x at z -20.
        Box(zone, new Vector3(6, 4, 12), true);
        zone.AddComponent<SoundToggler>();

        // Activating the GUI now gives GUIController and its active children their Awake.
        guiObject.SetActive(true);
        PlayerLoop.Run(0);
    }
}
