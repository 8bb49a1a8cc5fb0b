// Stand-in for the Unity engine: the player loop that plays the loaded scene, and its clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Plays the scene in frames of 0.02 s: while timeScale is above 0 each frame runs one physics step
    /// (FixedUpdate, bodies moved, trigger and collision messages), then Update, due invokes and
    /// coroutines, and LateUpdate.
    /// </summary>
    public static class PlayerLoop
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float until;
        }

        static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(MonoBehaviour owner, string name, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static int frame;

        /// <summary>Plays the given seconds; with 0 it only starts what has not started yet.</summary>
        public static void Run(float seconds)
        {
            StartPending();
            for (int i = (int)Math.Round(seconds / Time.fixedDeltaTime); i > 0; i--) Frame();
        }

        /// <summary>Unloads the scene and sets the clock and the device as at a fresh start.</summary>
        public static void Clear()
        {
            foreach (GameObject g in GameObject.all.Where(g => g.transform.parent == null).ToArray()) Object.Destroy(g);
            routines.Clear();
            invokes.Clear();
            Physics.touching.Clear();
            Time.timeScale = 1;
            Input.acceleration = Vector3.zero;
        }

        static void Frame()
        {
            frame++;
            StartPending();
            if (Time.timeScale > 0)
            {
                Time.inFixedStep = true;
                Call("FixedUpdate");
                // Bodies move only by their velocity here: no gravity is applied and overlapping
                // boxes are not pushed apart, unlike Unity, where a Rigidbody uses gravity by
                // default and solid colliders block each other.
                foreach (Rigidbody body in Live<Rigidbody>()) body.transform.position += body.velocity * Time.fixedDeltaTime;
                Physics.Contacts();
                Resume(r => r.body.Current is WaitForFixedUpdate);
                Time.inFixedStep = false;
            }
            Time.time += Time.deltaTime;
            StartPending();
            Call("Update");
            foreach (var invoke in invokes.Where(i => i.time <= Time.time).ToList())
                if (invokes.Remove(invoke) && invoke.owner) Message.Send(invoke.owner, invoke.name);
            Resume(r => r.body.Current is WaitForSeconds ? r.until <= Time.time : !(r.body.Current is WaitForFixedUpdate));
            Call("LateUpdate");
        }

        internal static IEnumerable<T> Live<T>() =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        static void StartPending()
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
                if (!b.started && b.awoken && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Message.Send(b, "Start");
                }
        }

        static void Call(string message)
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Message.Send(b, message);
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (Step(routine)) routines.Add(routine);
        }

        static bool Step(Routine r)
        {
            if (!r.body.MoveNext()) return false;
            r.frame = frame;
            r.until = r.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            return true;
        }

        static void Resume(Func<Routine, bool> due)
        {
            foreach (Routine r in routines.ToArray())
                if (!r.owner || !r.owner.gameObject.activeInHierarchy || (r.frame < frame && due(r) && !Step(r))) routines.Remove(r);
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>Scaled seconds played.</summary>
        public static float time;
        internal static bool inFixedStep;
        /// <summary>
        /// Outside the fixed step a frame always lasts fixedDeltaTime before scaling, unlike Unity,
        /// where deltaTime follows the real time between frames.
        /// </summary>
        public static float deltaTime => inFixedStep ? fixedDeltaTime : fixedDeltaTime * timeScale;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForFixedUpdate { }
}
