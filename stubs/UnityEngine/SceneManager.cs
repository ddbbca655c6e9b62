// Stand-in for the Unity engine: the host's part (start a scene, run a frame, press a key, hand in a prefab),
// the copying of prefabs, the messages to behaviours, coroutines and a plain physics of falling boxes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    internal static List<GameObject> objects = new List<GameObject>();
    static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
    static List<(MonoBehaviour owner, IEnumerator body, double[] wake)> routines = new List<(MonoBehaviour, IEnumerator, double[])>();
    static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
    static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
    static bool running;
    static double time, fixedTime;
    const BindingFlags AllFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // Clears the earlier scene, lets build make the new one, then wakes its behaviours in the order they were made.
    public static void LoadScene(Action build)
    {
        objects.Clear();
        behaviours.Clear();
        started.Clear();
        routines.Clear();
        contacts.Clear();
        Resources.prefabs.Clear();
        running = false;
        time = fixedTime = 0;
        build();
        running = true;
        behaviours.ToArray().ForEach(Awake);
    }

    // Takes an object and its children out of the scene, to be copied by Instantiate and loaded by name.
    public static GameObject Prefab(GameObject prefab)
    {
        Remove(prefab, false);
        Resources.prefabs[prefab.name] = prefab;
        return prefab;
    }

    // The key is down during the next frame.
    public static void Press(KeyCode key) => pressed.Add(key);

    public static void RunFrame()
    {
        Input.down = pressed;
        pressed = new HashSet<KeyCode>();
        // deltaTime is a fixed step taken from targetFrameRate, or 0.02 s when none is set, while
        // Unity measures the real time of each frame.
        Time.deltaTime = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 0.02f;
        time += Time.deltaTime;
        behaviours.RemoveAll(b => b.destroyed);
        behaviours.ToArray().ForEach(b => Run(b, "Update"));
        routines.ToArray().ForEach(r => { if (time > r.wake[0]) Step(r); });
        // FixedUpdate and the physics step run after Update and the coroutines here, while Unity
        // runs them before Update in each frame.
        while (fixedTime + Time.fixedDeltaTime <= time)
        {
            fixedTime += Time.fixedDeltaTime;
            behaviours.ToArray().ForEach(b => Run(b, "FixedUpdate"));
            Simulate(Time.fixedDeltaTime);
        }
        Input.down.Clear();
    }

    static void ForEach<T>(this T[] items, Action<T> action) => Array.ForEach(items, action);

    internal static void Added(MonoBehaviour behaviour)
    {
        if (behaviour != null)
        {
            behaviours.Add(behaviour);
            if (running)
            {
                Awake(behaviour);
            }
        }
    }

    internal static void Remove(GameObject gameObject, bool destroy)
    {
        objects.Remove(gameObject);
        gameObject.inScene = false;
        gameObject.destroyed |= destroy;
        gameObject.components.ForEach(c => c.destroyed |= destroy);
        gameObject.transform.children.ForEach(child => Remove(child.gameObject, destroy));
    }

    // Copies a whole tree into the scene; fields that point inside it are pointed at the copy's own objects.
    internal static GameObject Copy(GameObject original, Transform parent, Vector3? position)
    {
        Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
        GameObject copy = Clone(original, copies);
        copy.transform.parent = parent;
        parent?.children.Add(copy.transform);
        copy.transform.position = position ?? copy.transform.position;
        foreach (Component component in copies.Values.OfType<Component>())
        {
            for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(AllFields | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(component);
                    if (value is Object[] array)
                    {
                        Array pointed = (Array)array.Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            pointed.SetValue(array[i] is Object inside && copies.ContainsKey(inside) ? copies[inside] : array[i], i);
                        }
                        value = pointed;
                    }
                    field.SetValue(component, value is Object one && copies.ContainsKey(one) ? copies[one] : value);
                }
            }
        }
        copies.Values.OfType<MonoBehaviour>().ToList().ForEach(Added);
        return copy;
    }

    static GameObject Clone(GameObject original, Dictionary<Object, Object> copies)
    {
        GameObject copy = new GameObject(original.name) { tag = original.tag };
        copy.SetActive(original.activeSelf);
        copy.transform.localPosition = original.transform.localPosition;
        copy.transform.eulerAngles = original.transform.eulerAngles;
        copies[original.transform] = copy.transform;
        foreach (Component component in original.components)
        {
            Component made = component.Clone();
            made.gameObject = copy;
            copy.components.Add(made);
            copies[component] = made;
        }
        foreach (Transform child in original.transform.children)
        {
            Transform made = Clone(child.gameObject, copies).transform;
            made.parent = copy.transform;
            copy.transform.children.Add(made);
        }
        copies[original] = copy;
        return copy;
    }

    static void Awake(MonoBehaviour behaviour)
    {
        // Only presence in the scene is checked, so a behaviour on an inactive object is woken
        // too; Unity calls Awake only once its object is active.
        if (behaviour.gameObject.inScene)
        {
            Send(behaviour, "Awake");
        }
    }

    // Start comes once, before the first Update or FixedUpdate.
    static void Run(MonoBehaviour behaviour, string message)
    {
        if (!behaviour.destroyed && behaviour.gameObject.inScene && behaviour.gameObject.Active)
        {
            if (started.Add(behaviour))
            {
                Send(behaviour, "Start");
            }
            Send(behaviour, message);
        }
    }

    static void Send(Component target, string message, object argument = null)
    {
        MethodInfo method = target.GetType().GetMethod(message, AllFields);
        if (method != null && !target.destroyed)
        {
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { argument }, null);
        }
    }

    internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
    {
        routines.Add((owner, body, new double[1]));
        Step(routines[routines.Count - 1]);
    }

    static void Step((MonoBehaviour owner, IEnumerator body, double[] wake) routine)
    {
        // A routine stops only when its owner is destroyed or the routine ends; in Unity,
        // deactivating the owner's object stops it as well.
        if (routine.owner.destroyed || !routine.body.MoveNext())
        {
            routines.Remove(routine);
            return;
        }
        routine.wake[0] = time + ((routine.body.Current as WaitForSeconds)?.seconds ?? 0);
    }

    // A body that is not kinematic falls and stops on top of a solid box that it meets from above;
    // each new contact, and each new overlap with a trigger, is told once to both sides.
    static void Simulate(float deltaTime)
    {
        List<Collider> colliders = objects.FindAll(o => o.Active && o.GetComponent<Collider>() != null).ConvertAll(o => o.GetComponent<Collider>());
        HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        foreach (Collider box in colliders)
        {
            Rigidbody body = box.GetComponent<Rigidbody>();
            // A kinematic body is never moved or checked as the mover, so it meets a trigger only
            // through a falling body; Unity also sends trigger messages when a kinematic body
            // enters a trigger.
            if (body == null || body.isKinematic)
            {
                continue;
            }
            Vector3 position = box.transform.position;
            float bottom = position.y - box.size.y / 2;
            body.velocity -= body.useGravity ? 9.81f * deltaTime : 0;
            position.y += body.velocity * deltaTime;
            Collider floor = null;
            float floorTop = 0;
            foreach (Collider other in colliders)
            {
                Vector3 there = other.transform.position;
                float top = there.y + other.size.y / 2;
                if (other == box || !Overlap(position.x - there.x, box.size.x, other.size.x) || !Overlap(position.z - there.z, box.size.z, other.size.z))
                {
                    continue;
                }
                if (other.isTrigger || box.isTrigger)
                {
                    if (Overlap(position.y - there.y, box.size.y, other.size.y))
                    {
                        touching.Add((box, other));
                    }
                }
                else if (top <= bottom + 0.001f && top >= position.y - box.size.y / 2 - 0.001f && (floor == null || top > floorTop))
                {
                    floor = other;
                    floorTop = top;
                }
            }
            if (floor != null)
            {
                position.y = floorTop + box.size.y / 2;
                body.velocity = 0;
                touching.Add((box, floor));
            }
            box.transform.position = position;
        }
        foreach ((Collider a, Collider b) in touching)
        {
            if (!contacts.Contains((a, b)))
            {
                bool trigger = a.isTrigger || b.isTrigger;
                // The Collision passed is empty and only enter messages are sent, while Unity's
                // Collision carries the other collider and contact points, and Unity also sends
                // stay and exit messages.
                a.gameObject.components.ForEach(c => Send(c, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? b : new Collision()));
                b.gameObject.components.ForEach(c => Send(c, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? a : new Collision()));
            }
        }
        contacts = touching;
    }

    static bool Overlap(float distance, float size, float otherSize) => Math.Abs(distance) < (size + otherSize) / 2;
}
