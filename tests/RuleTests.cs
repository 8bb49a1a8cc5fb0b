/*
 * Tests game rules by driving the engine's runtime: checkpoint time, intersection routing,
 * game-over and countdown, braking, locked riders, engine volume and an AI swerve. Each test first
 * rebuilds shared state with PlayerLoop.Clear, Scene.Build or StartRun. It then advances simulated
 * seconds with PlayerLoop.Run and asserts on public fields, so later steps depend on the frames
 * run before them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static JobTests;

// The tests share the engine's static state (singletons, static events, PlayerPrefs), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    /// <summary>
    /// Creates a new GameObject with the given name, attaches a T to it and returns that component.
    /// </summary>
    static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    [Fact]
    public void CheckpointAddsItsSecondsOnceUntilAnotherIsPassed()
    {
        PlayerLoop.Clear();
        PlayerStats stats = Add<PlayerStats>("Stats");
        Checkpoint first = Add<Checkpoint>("First"), second = Add<Checkpoint>("Second");
        first.baseSeconds = 30;
        second.baseSeconds = 20;
        stats.checkpoints = new[] { first, second };

        // Resetting starts the clock at the first checkpoint's 30 seconds.
        stats.ResetCheckpoints();
        Assert.Equal(30, stats.checkPointTime);
        stats.TryToCheckPoint(second);
        // Passing the same checkpoint twice in a row counts once: 30 + 20 = 50.
        stats.TryToCheckPoint(second);
        Assert.Equal(50, stats.checkPointTime);
        // First counts again because a different checkpoint was passed since: 50 + 30 = 80.
        stats.TryToCheckPoint(first);
        Assert.Equal(80, stats.checkPointTime);

        stats.score = 12;
        stats.ResetCheckpoints();
        Assert.Equal(30, stats.checkPointTime);
        Assert.Equal(0, stats.score);
        // After the reset, passing first adds its seconds again: 30 + 30 = 60.
        stats.TryToCheckPoint(first);
        Assert.Equal(60, stats.checkPointTime);
    }

    [Fact]
    public void NextIntersectionTurnsBackOnlyAtADeadEndAndGivesTheBendsDirection()
    {
        PlayerLoop.Clear();
        // a - b - c, where the road from b to c is a bend listed from b's end; c is a dead end.
        IntersectionsController controller = Add<IntersectionsController>("Intersections");
        Intersection a = Add<Intersection>("a"), b = Add<Intersection>("b"), c = Add<Intersection>("c");
        b.transform.position = new Vector3(10, 0, 0);
        c.transform.position = new Vector3(20, 0, 10);
        a.roads = new[] { b };
        a.roadBends = new[] { -1 };
        b.roads = new[] { a, c };
        b.roadBends = new[] { -1, 0 };
        c.roads = new[] { b };
        c.roadBends = new[] { 0 };
        controller.intersections = new[] { a, b, c };
        controller.bends.Add(new List<Vector3> { new Vector3(12, 0, 0), new Vector3(18, 0, 8) });

        var bendStarts = new List<bool>();
        // Arriving at b from a, c is b's only other road, so every one of the twenty random picks
        // must be c, and each reports false for the bend.
        for (int i = 0; i < 20; i++)
            Assert.Same(c, controller.NextRandomIntersection(a, b, (id, start) => bendStarts.Add(start)));
        Assert.Equal(20, bendStarts.Count);
        Assert.DoesNotContain(true, bendStarts);

        bendStarts.Clear();
        // c's only road leads back to b, so the dead end turns back and the bend is reported once
        // with true.
        Assert.Same(b, controller.NextRandomIntersection(b, c, (id, start) => bendStarts.Add(start)));
        Assert.Equal(new[] { true }, bendStarts);
        // (9,0,1) lies about 1.4 from b, 9.1 from a at the origin and 14.2 from c, so b is
        // nearest.
        Assert.Same(b, controller.NearestIntersection(new Vector3(9, 0, 1)));
    }

    /// <summary>
    /// Rows: time up ends the run and keeps 2 protections; -1 protections neither ends it nor
    /// changes the count; 2 protections spend one instead of ending; 0 ends the run.
    /// </summary>
    [Theory]
    [InlineData(true, 2, true, 2)]
    [InlineData(false, -1, false, -1)]
    [InlineData(false, 2, false, 1)]
    [InlineData(false, 0, true, 0)]
    public void GameOverEndsTheRunOnlyWhenTimeIsUpOrNoProtectionIsLeft(bool timeUp, int protections, bool summary, int protectionsAfter)
    {
        BikeBehaviour bike = StartRun();
        Game.CrashProtections = protections;
        if (timeUp)
            PlayerStats.instance.checkPointTime = 0;
        Gui.GameOver();
        PlayerLoop.Run(1.1f);
        Assert.Equal(summary, Gui.panelSummary.activeSelf);
        Assert.Equal(summary, bike == null);
        Assert.Equal(protectionsAfter, Game.CrashProtections);
    }

    [Fact]
    public void CountdownReachingZeroEndsTheRun()
    {
        StartRun();
        Game.CrashProtections = -1;
        // With 0.1 s left, 0.2 s of frames takes the countdown past zero, and the check below
        // expects it to stop at 0.
        PlayerStats.instance.checkPointTime = 0.1f;
        PlayerLoop.Run(0.2f);
        Assert.True(Gui.panelSummary.activeSelf);
        Assert.True(Game.bike == null);
        Assert.Equal(0, PlayerStats.instance.checkPointTime);
    }

    [Fact]
    public void BrakeFromAStandstillBacksUpAndLettingGoStops()
    {
        BikeBehaviour bike = StartRun();
        Touch.brake = true;
        // One second of braking from rest should reach backwardSpeed and move the bike toward
        // negative z.
        PlayerLoop.Run(1);
        Assert.Equal(bike.backwardSpeed, bike.speed);
        Assert.True(bike.transform.position.z < 0);
        Touch.brake = false;
        PlayerLoop.Run(0.1f);
        Assert.Equal(0, bike.speed);
    }

    [Fact]
    public void LockedRiderShowsUnlockAndStartsNothing()
    {
        Scene.Build();
        // Rider 2 is locked before NextCar3, so the unlock button and the "Bike 2" label show, and
        // StartGame must leave the menu open with no bike.
        Game.unlockedAstronauts[2] = false;
        Gui.NextCar3();
        Assert.True(Gui.ButtonLstCar.transform.FindChild("Button - Unlock").gameObject.activeSelf);
        Assert.True(Gui.LoadingLstCar.transform.FindChild("Bike 2").FindChild("Label").gameObject.activeSelf);
        Game.StartGame();
        Assert.True(Game.bike == null);
        Assert.True(Gui.panelMenu.activeSelf && !Gui.panelGame.activeSelf);
    }

    [Fact]
    public void BrakingWhileSlowingTakesTheEngineVolumeDown()
    {
        BikeBehaviour bike = StartRun();
        Touch.accelerate = true;
        PlayerLoop.Run(3);
        Touch.accelerate = false;
        Touch.brake = true;
        PlayerLoop.Run(0.3f);
        Assert.True(bike.speed > 0);
        // Precision 1 means the volume only has to round to 0.3.
        Assert.Equal(0.3f, bike.engineSound.volume, 1);
    }

    [Fact]
    public void OneOncomingCarGivesOneSwerve()
    {
        Scene.Build();
        var car = (CarAI)Object.FindObjectOfType(typeof(CarAI));
        Transform oncoming = ((CarCamera)Object.FindObjectOfType(typeof(CarCamera))).target;
        PlayerLoop.Run(3);
        // The camera's target is frozen 8 units ahead of the AI car, facing it head-on.
        oncoming.GetComponent<CarAI>().waiting = true;
        oncoming.position = car.transform.position + car.transform.forward * 8;
        oncoming.rotation = Quaternion.LookRotation(-car.transform.forward);
        Vector3 right = car.transform.right;
        CarController controller = car.GetComponent<CarController>();
        // Runs at most 50 frames of 0.02 s, one simulated second, stopping once steer reaches full
        // right.
        for (int frame = 0; frame < 50 && controller.steer != 1; frame++)
            PlayerLoop.Run(0.02f);
        Assert.Equal(1, controller.steer);

        PlayerLoop.Run(0.2f);
        // After 0.2 s more, velocity along the car's starting right vector must stay within ±0.3.
        Assert.InRange(Vector3.Dot(car.rigidbody.velocity, right), -0.3f, 0.3f);
    }
}
