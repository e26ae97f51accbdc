// Stand-in for Unity's player loop: the host steps it frame by frame; it sends the script messages and runs coroutines, Invoke and network handlers.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine;

public static class Time
{
    public static float deltaTime { get; internal set; }
    public static float time { get; internal set; }
}

public class YieldInstruction
{
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

/// <summary>
/// Unlike Unity's, this class does not implement IEnumerator; a coroutine that yields one is held
/// by Ready until keepWaiting turns false.
/// </summary>
public abstract class CustomYieldInstruction
{
    public abstract bool keepWaiting { get; }
}

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal object wait;
    internal int frame;
    internal float until;
    internal bool done;
}

public static class PlayerLoop
{
    sealed record Pending(MonoBehaviour b, MethodInfo m, float due);

    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static readonly List<Pending> invokes = new List<Pending>();
    static readonly List<Object> doomed = new List<Object>();
    static readonly ConcurrentQueue<Action> network = new ConcurrentQueue<Action>();
    static readonly ConcurrentDictionary<(Type, string), MethodInfo> methods = new ConcurrentDictionary<(Type, string), MethodInfo>();
    static bool started;
    static int frame;
    static double clock;

    public static bool QuitRequested { get; set; }

    public static void Step(float deltaTime)
    {
        frame++;
        clock += deltaTime;
        // The given frame time is used as it is; Unity caps Time.deltaTime at
        // Time.maximumDeltaTime.
        Time.deltaTime = deltaTime;
        Time.time = (float)clock;
        if (!started)
        {
            started = true;
            objects.ToArray().ToList().ForEach(RefreshOne);
        }
        foreach (MonoBehaviour b in behaviours.ToArray())
        {
            if (b.onEnabled && !b.startDone)
            {
                b.startDone = true;
                Send(b, "Start");
            }
        }
        for (int n = network.Count; n > 0 && network.TryDequeue(out Action a); n--)
        {
            Guard(a);
        }
        Each("Update");
        foreach (Pending i in invokes.ToArray())
        {
            if (i.due <= Time.time && invokes.Remove(i) && !i.b.dying && !i.b.destroyed)
            {
                Call(i.b, i.m);
            }
        }
        foreach (Coroutine c in coroutines.ToArray())
        {
            if (!c.done && c.frame < frame && Ready(c))
            {
                Advance(c);
            }
        }
        coroutines.RemoveAll(c => c.done);
        Each("LateUpdate");
        while (doomed.Count > 0)
        {
            Object[] batch = doomed.ToArray();
            doomed.Clear();
            Array.ForEach(batch, Kill);
        }
    }

    // The host's real-time loop: about 60 frames a second, each line of standard input handed to the host between frames,
    // until Application.Quit or the end of input; then Shutdown.
    public static void Run(Action<string> line)
    {
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        bool closed = false;
        new Thread(() =>
        {
            string l;
            while ((l = Console.ReadLine()) != null)
            {
                lines.Enqueue(l);
            }
            closed = true;
        }) { IsBackground = true }.Start();
        Stopwatch clock = Stopwatch.StartNew();
        double before = 0;
        while (!QuitRequested && !(closed && lines.IsEmpty))
        {
            while (!QuitRequested && lines.TryDequeue(out string l))
            {
                line(l);
            }
            double now = clock.Elapsed.TotalSeconds;
            Step((float)(now - before));
            before = now;
            Thread.Sleep(16);
        }
        Shutdown();
    }

    public static void Shutdown()
    {
        foreach (MonoBehaviour b in behaviours.ToArray())
        {
            if (b.awoken)
            {
                Send(b, "OnApplicationQuit");
            }
        }
        objects.ToArray().ToList().ForEach(Kill);
        NetworkClient.ShutdownAll();
        NetworkServer.Shutdown();
        network.Clear();
        invokes.Clear();
        coroutines.Clear();
        objects.Clear();
        behaviours.Clear();
        doomed.Clear();
        clock = frame = 0;
        Time.time = Time.deltaTime = 0;
        started = QuitRequested = false;
        GooglePlayGames.PlayGamesPlatform.Reset();
    }

    internal static void Post(Action action) => network.Enqueue(action);

    static void Guard(Action a)
    {
        try
        {
            a();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    static void Each(string message)
    {
        foreach (MonoBehaviour b in behaviours.ToArray())
        {
            if (b.onEnabled && b.startDone)
            {
                Send(b, message);
            }
        }
    }

    internal static MethodInfo Method(Type type, string name) => methods.GetOrAdd((type, name), k =>
    {
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = k.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(k.Item2, all, null, Type.EmptyTypes, null);
            if (m != null)
            {
                return m;
            }
        }
        return null;
    });

    static void Send(MonoBehaviour b, string message)
    {
        MethodInfo m = Method(b.GetType(), message);
        if (m != null)
        {
            Call(b, m);
        }
    }

    static void Call(MonoBehaviour b, MethodInfo m) => Guard(() =>
    {
        if (m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator e)
        {
            b.StartCoroutine(e);
        }
    });

    // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object and enabled flag.
    internal static void Refresh(MonoBehaviour b)
    {
        // Until the first Step nothing is awoken or enabled, and that Step refreshes the listed
        // objects together, whereas Unity sends Awake as soon as an active object is loaded or
        // instantiated.
        if (!started)
        {
            return;
        }
        bool live = !b.dying && b.go.activeInHierarchy;
        if (live && !b.awoken)
        {
            b.awoken = true;
            Send(b, "Awake");
            live = !b.dying && b.go.activeInHierarchy;
        }
        if (live && b.enabled && !b.onEnabled)
        {
            b.onEnabled = true;
            Send(b, "OnEnable");
        }
        else if (b.onEnabled && !(live && b.enabled))
        {
            b.onEnabled = false;
            Send(b, "OnDisable");
        }
        if (!live)
        {
            StopCoroutines(b);
        }
    }

    static void RefreshOne(GameObject g) => g.components.OfType<MonoBehaviour>().ToList().ForEach(Refresh);

    internal static void RefreshTree(GameObject g)
    {
        if (started)
        {
            RefreshOne(g);
            g.transform.children.ToList().ForEach(t => RefreshTree(t.go));
        }
    }

    internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
    {
        if (b.dying || b.destroyed || !b.go.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
            return null;
        }
        Coroutine c = new Coroutine { owner = b };
        c.stack.Push(routine ?? throw new NullReferenceException("routine is null"));
        coroutines.Add(c);
        Advance(c);
        return c;
    }

    internal static void StopCoroutines(MonoBehaviour b)
    {
        foreach (Coroutine c in coroutines.Where(c => ReferenceEquals(c.owner, b)))
        {
            c.done = true;
        }
    }

    static bool Ready(Coroutine c)
    {
        try
        {
            return c.wait switch
            {
                WaitForSeconds _ => Time.time >= c.until,
                CustomYieldInstruction y => !y.keepWaiting,
                Coroutine o => o.done,
                _ => true
            };
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return c.done = true;
        }
    }

    static void Advance(Coroutine c)
    {
        while (!c.done)
        {
            IEnumerator top = c.stack.Peek();
            bool more;
            try
            {
                more = top.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
                return;
            }
            if (!more)
            {
                c.stack.Pop();
                c.done |= c.stack.Count == 0;
            }
            else if (top.Current is IEnumerator inner)
            {
                c.stack.Push(inner);
            }
            else
            {
                c.wait = top.Current;
                c.frame = frame;
                c.until = c.wait is WaitForSeconds w ? Time.time + w.seconds : 0f;
                return;
            }
        }
    }

    internal static void AddInvoke(MonoBehaviour b, string name, float delay)
    {
        MethodInfo m = Method(b.GetType(), name);
        if (m == null)
        {
            Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + name + " couldn't be called.");
            return;
        }
        invokes.Add(new Pending(b, m, Time.time + delay));
    }

    internal static void Destroy(Object o)
    {
        if (o is Transform)
        {
            Debug.LogError("Destroying the transform component is not permitted.");
        }
        else if (o is not null && !o.destroyed && !doomed.Contains(o))
        {
            doomed.Add(o);
        }
    }

    static void Kill(Object o)
    {
        if (o.destroyed)
        {
            return;
        }
        if (o is Component c)
        {
            c.dying = true;
            End(c);
            c.go.components.Remove(c);
        }
        else if (o is GameObject g)
        {
            List<GameObject> tree = new List<GameObject>();
            Collect(g, tree);
            foreach (GameObject x in tree)
            {
                x.dying = true;
                x.components.ForEach(k => k.dying = true);
            }
            foreach (GameObject x in tree)
            {
                x.components.ToList().ForEach(End);
                x.destroyed = true;
                objects.Remove(x);
            }
            g.transform.parentT?.children.Remove(g.transform);
            g.transform.parentT = null;
        }
        o.destroyed = true;
    }

    static void Collect(GameObject g, List<GameObject> tree)
    {
        tree.Add(g);
        g.transform.children.ForEach(t => Collect(t.go, tree));
    }

    static void End(Component c)
    {
        if (c is MonoBehaviour b)
        {
            Refresh(b);
            if (b.awoken)
            {
                Send(b, "OnDestroy");
            }
            behaviours.Remove(b);
            invokes.RemoveAll(i => ReferenceEquals(i.b, b));
        }
        c.destroyed = true;
    }

    internal static T[] Find<T>(bool includeInactive) where T : Object => objects.Where(g => includeInactive || g.activeInHierarchy)
        .SelectMany(g => g.components.OfType<T>().Prepend(g as T)).Where(x => x is not null).ToArray();
}
