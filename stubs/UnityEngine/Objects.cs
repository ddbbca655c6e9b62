// Stand-in for the Unity engine: objects, the scene tree and behaviours, as far as the game's scripts call them.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;

    // As in Unity, a destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b);

    public static bool operator !=(Object a, Object b) => !(a == b);

    static bool Gone(Object o) => ReferenceEquals(o, null) || o.destroyed;

    public static T Instantiate<T>(T original) where T : Object => (T)(Object)SceneManager.Copy(original as GameObject, null, null);

    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)(Object)SceneManager.Copy(original as GameObject, parent, null);

    /// <summary>
    /// The rotation is ignored here; Unity gives the copy that rotation.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)(Object)SceneManager.Copy(original as GameObject, null, position);

    /// <summary>
    /// The object leaves the scene at once and only a GameObject may be passed, while Unity
    /// destroys at the end of the frame and also accepts a single component.
    /// </summary>
    public static void Destroy(Object obj)
    {
        ((GameObject)obj).transform.SetParent(null);
        SceneManager.Remove((GameObject)obj, true);
    }
}

public class GameObject : Object
{
    public string name;
    public string tag = "Untagged";
    public Transform transform;
    internal List<Component> components = new List<Component>();
    internal bool inScene = true;

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        SceneManager.objects.Add(this);
    }

    public bool activeSelf { get; private set; } = true;

    // An object under an inactive parent is inactive.
    internal bool Active => activeSelf && (transform.parent == null || transform.parent.gameObject.Active);

    public void SetActive(bool value) => activeSelf = value;

    public T GetComponent<T>() where T : Component => components.Find(c => c is T) as T;

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        SceneManager.Added(component as MonoBehaviour);
        return component;
    }

    /// <summary>
    /// An undefined tag gives null here, while Unity throws.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) => SceneManager.objects.Find(o => o.tag == tag && o.Active);

    public static GameObject[] FindGameObjectsWithTag(string tag) => SceneManager.objects.FindAll(o => o.tag == tag && o.Active).ToArray();
}

public class Component : Object
{
    public GameObject gameObject;

    public Transform transform => gameObject.transform;

    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

    internal virtual Component Clone() => (Component)MemberwiseClone();
}

// Position in the world is the parent's position plus localPosition: no rotation or scale.
public class Transform : Component
{
    public Vector3 localPosition;
    public Vector3 eulerAngles;
    internal Transform parent;
    internal List<Transform> children = new List<Transform>();

    public Vector3 position
    {
        get { return parent == null ? localPosition : parent.position + localPosition; }
        set { localPosition = parent == null ? value : value - parent.position; }
    }

    public int childCount => children.Count;

    public Transform GetChild(int index) => children[index];

    public void SetParent(Transform newParent)
    {
        Vector3 world = position;
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
        position = world;
    }
}

public class RectTransform : Component
{
    public Vector2 anchoredPosition;
    public Vector3 anchoredPosition3D;
}

public class MonoBehaviour : Component
{
    public void StartCoroutine(IEnumerator routine) => SceneManager.StartCoroutine(this, routine);

    public static void print(object message) => Console.WriteLine(message);
}

public class WaitForSeconds
{
    internal float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}
