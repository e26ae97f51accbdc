// Stand-in for Unity's UnityEngine object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine;

public class Object
{
    internal bool destroyed, dying;
    internal string objName = "";

    public virtual string name { get => objName; set => objName = value; }

    static bool IsNull(Object o) => o is null || o.destroyed;

    public static bool operator ==(Object a, Object b)
    {
        bool an = IsNull(a), bn = IsNull(b);
        return an || bn ? an && bn : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object other) => ReferenceEquals(this, other);
    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
    public override string ToString() => name + " (" + GetType().FullName + ")";

    /// <summary>
    /// Unity can instantiate any Object, ScriptableObject included, but this stub only clones
    /// GameObjects and Components and fails with a cast exception for anything else.
    /// </summary>
    public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original);
    public static void Destroy(Object obj) => PlayerLoop.Destroy(obj);

    /// <summary>
    /// This method is empty in this stub, whereas Unity keeps the target alive when a new scene
    /// loads.
    /// </summary>
    public static void DontDestroyOnLoad(Object target)
    {
    }

    public static T[] FindObjectsOfType<T>() where T : Object => PlayerLoop.Find<T>(false);
    public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => PlayerLoop.Find<T>(includeInactive);
    public static T FindObjectOfType<T>() where T : Object => PlayerLoop.Find<T>(false).FirstOrDefault();
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool active = true;

    public Transform transform { get; }

    public GameObject(string name, params Type[] components)
    {
        objName = name;
        transform = (Transform)Attach(typeof(Transform));
        PlayerLoop.objects.Add(this);
        foreach (Type t in components)
        {
            AddComponent(t);
        }
    }

    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parentT is null || transform.parentT.go.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (active != value)
        {
            active = value;
            PlayerLoop.RefreshTree(this);
        }
    }

    internal Component Attach(Type type)
    {
        Component c = (Component)Activator.CreateInstance(type, true);
        c.go = this;
        components.Add(c);
        if (c is MonoBehaviour b)
        {
            PlayerLoop.behaviours.Add(b);
        }
        return c;
    }

    public Component AddComponent(Type componentType)
    {
        Component c = Attach(componentType);
        if (c is MonoBehaviour b)
        {
            PlayerLoop.Refresh(b);
        }
        return c;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
}

public class Component : Object
{
    internal GameObject go;

    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public override string name { get => go.name; set => go.name = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
    public Component GetComponent(Type type) => go.GetComponent(type);
}

public class Behaviour : Component
{
    [SerializeField]
    private bool m_Enabled = true;

    public bool enabled
    {
        get => m_Enabled;
        set
        {
            if (m_Enabled != value)
            {
                m_Enabled = value;
                if (this is MonoBehaviour b)
                {
                    PlayerLoop.Refresh(b);
                }
            }
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, onEnabled, startDone;

    public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
    public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this);
    public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time);
}

/// <summary>
/// This stub has no rotation, scale or local position properties, unlike Unity's Transform, and
/// keeps only an offset from the parent.
/// </summary>
public class Transform : Component, IEnumerable
{
    internal Transform parentT;
    internal readonly List<Transform> children = new List<Transform>();
    [SerializeField]
    private Vector3 offset;

    // The parent's position plus the own offset.
    public Vector3 position { get => (parentT?.position ?? Vector3.zero) + offset; set => offset = value - (parentT?.position ?? Vector3.zero); }

    public Transform parent { get => parentT; set => SetParent(value, true); }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public void SetParent(Transform parent) => SetParent(parent, true);
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

    public void SetParent(Transform parent, bool worldPositionStays)
    {
        if (!ReferenceEquals(parent, parentT))
        {
            Vector3 world = position;
            Transform previous = parent?.children.LastOrDefault();
            parentT?.children.Remove(this);
            parentT = parent;
            parent?.children.Add(this);
            // Kept where it was, or laid out one unit below the parent's previous child, as a layout group does.
            if (worldPositionStays)
            {
                position = world;
            }
            else
            {
                offset = previous is null ? Vector3.zero : previous.offset + new Vector3(0f, -1f, 0f);
            }
            PlayerLoop.RefreshTree(go);
        }
    }
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
}

// Which fields Unity serializes: the ones Instantiate copies and JsonUtility writes.
internal static class Serial
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly ConcurrentDictionary<(Type, bool), FieldInfo[]> cache = new ConcurrentDictionary<(Type, bool), FieldInfo[]>();

    internal static FieldInfo[] Fields(Type type, bool objects) => cache.GetOrAdd((type, objects), k =>
    {
        List<FieldInfo> list = new List<FieldInfo>();
        for (Type t = k.Item1; t != null && t != typeof(object); t = t.BaseType)
        {
            list.InsertRange(0, t.GetFields(All).Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly
                && !f.IsDefined(typeof(NonSerializedAttribute)) && Ok(f.FieldType, k.Item2)));
        }
        return list.ToArray();
    });

    static bool Ok(Type t, bool objects)
    {
        if (t.IsArray)
        {
            return t.GetArrayRank() == 1 && Ok(t.GetElementType(), objects);
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            return Ok(t.GetGenericArguments()[0], objects);
        }
        if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
        {
            return objects;
        }
        return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract
            && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
    }

    internal static object New(Type t) => t.IsValueType || t.GetConstructor(All & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null
        ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
}

// Instantiate: copies the tree; references into the original tree point at the matching copies.
internal static class Cloner
{
    internal static Object Clone(Object original)
    {
        if (original is null)
        {
            throw new ArgumentException("The Object you want to instantiate is null.");
        }
        Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject src = original as GameObject ?? ((Component)original).go;
        GameObject copy = Build(src, map);
        copy.objName = src.objName + "(Clone)";
        foreach (KeyValuePair<object, object> pair in map.ToArray())
        {
            if (pair.Key is Component c)
            {
                Copy(c, pair.Value, map, 0);
            }
        }
        PlayerLoop.RefreshTree(copy);
        return (Object)map[original];
    }

    static GameObject Build(GameObject src, Dictionary<object, object> map)
    {
        GameObject g = new GameObject(src.objName) { active = src.active };
        map[src] = g;
        map[src.transform] = g.transform;
        foreach (Component c in src.components)
        {
            if (!(c is Transform) && !c.destroyed)
            {
                map[c] = g.Attach(c.GetType());
            }
        }
        foreach (Transform t in src.transform.children)
        {
            Transform child = Build(t.go, map).transform;
            child.parentT = g.transform;
            g.transform.children.Add(child);
        }
        return g;
    }

    static void Copy(object from, object to, Dictionary<object, object> map, int depth)
    {
        foreach (FieldInfo f in Serial.Fields(from.GetType(), true))
        {
            f.SetValue(to, Remap(f.GetValue(from), map, depth));
        }
    }

    static object Remap(object v, Dictionary<object, object> map, int depth)
    {
        if (v is null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || depth > 10)
        {
            return v;
        }
        if (v is Object o)
        {
            return map.TryGetValue(o, out object m) ? m : o;
        }
        if (v is UnityEventBase e)
        {
            return e.Clone(x => Remap(x, map, depth));
        }
        if (v is Array a)
        {
            Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++)
            {
                r.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
            }
            return r;
        }
        if (v is IList list)
        {
            IList r = (IList)Activator.CreateInstance(v.GetType());
            foreach (object x in list)
            {
                r.Add(Remap(x, map, depth + 1));
            }
            return r;
        }
        object c = Serial.New(v.GetType());
        Copy(v, c, map, depth + 1);
        return c;
    }
}
