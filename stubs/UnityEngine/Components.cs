// Stand-in for the Unity engine: components as plain fields. Nothing is drawn or played.
using System;

namespace UnityEngine;

public class Material
{
    public Color color;
}

public class MeshRenderer : Component
{
    public Material[] materials = { new Material() };

    // Each copy gets its own materials.
    internal override Component Clone()
    {
        MeshRenderer copy = (MeshRenderer)base.Clone();
        copy.materials = Array.ConvertAll(materials, m => new Material { color = m.color });
        return copy;
    }
}

public class SpriteRenderer : Component
{
    public Color color;
}

public class Camera : Component
{
    public Color backgroundColor;
}

public enum LightShadows
{
    None,
    Soft
}

public class Light : Component
{
    public LightShadows shadows;
}

public class AudioSource : Component
{
    public float pitch = 1;
    public bool mute;
}

public class Animator : Component
{
    internal string state;

    public void Play(string stateName)
    {
        state = stateName;
    }
}

public class ParticleSystem : Component
{
    public bool loop = true;
    MinMaxGradient startColor;

    public MainModule main => new MainModule { system = this };

    /// <summary>
    /// Play and Stop do nothing here, while in Unity they start and stop the system's emission.
    /// </summary>
    public void Play()
    {
    }

    public void Stop()
    {
    }

    public struct MainModule
    {
        internal ParticleSystem system;

        public MinMaxGradient startColor
        {
            get { return system.startColor; }
            set { system.startColor = value; }
        }
    }

    public struct MinMaxGradient
    {
        public Color colorMin, colorMax;

        public MinMaxGradient(Color min, Color max)
        {
            colorMin = min;
            colorMax = max;
        }
    }
}

public class Rigidbody : Component
{
    public float mass = 1;
    public bool isKinematic;
    public bool useGravity = true;
    /// <summary>
    /// This is only a vertical speed, whereas Unity's Rigidbody.velocity is a Vector3.
    /// </summary>
    internal float velocity;
}

// A box of a size, centred on its object.
public class Collider : Component
{
    public Vector3 size = new Vector3(1, 1, 1);
    public bool isTrigger;
}

public class Collision
{
}
