// Stand-in for the Unity engine and TextMesh Pro: a scene of live objects, with only what is called.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityEngine
{
    public class Object
    {
        protected static readonly List<Object> live = new List<Object>();
        private static int lastID;
        private readonly int instanceID = ++lastID;

        public Object(string name = null)
        {
            this.name = name;
            live.Add(this);
        }

        public virtual string name { get; set; }

        public int GetInstanceID() => instanceID;

        // The stand-in has no SetActive: a game object is active until it is destroyed.
        public static T[] FindObjectsOfType<T>() where T : Object =>
            live.OfType<T>().Where(o => !(o is Component c) || c.gameObject.activeInHierarchy).ToArray();

        public static void Destroy(Object target)
        {
            // This stub removes the object and runs OnDestroy at once, unlike Unity, which delays
            // destruction to the end of the frame. A second Destroy of the same object does
            // nothing here.
            if (live.Remove(target)) GameObject.Call(target, "OnDestroy");
        }
    }

    public class GameObject : Object
    {
        public GameObject(string name) : base(name) => transform = AddComponent<Transform>();

        public Transform transform { get; }

        public bool activeInHierarchy => live.Contains(this);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            Call(component, "Awake");
            return component;
        }

        public void SendMessage(string methodName)
        {
            foreach (Component component in FindObjectsOfType<Component>().Where(c => c.gameObject == this)) Call(component, methodName);
        }

        // The engine calls its message methods whatever their access.
        internal static void Call(object target, string methodName)
        {
            target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name => gameObject.name;
    }

    public class Transform : Component
    {
        public Transform parent { get; set; }
    }

    public class MonoBehaviour : Component
    {
    }

    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// This stub reads the clock on each access, unlike Unity, whose unscaledTime holds the
        /// time at the start of the current frame.
        /// </summary>
        public static float unscaledTime => (float)clock.Elapsed.TotalSeconds;
    }

    public class Shader(string name, bool isSupported) : Object(name)
    {
        public bool isSupported { get; } = isSupported;
    }

    public class Material(Shader shader) : Object
    {
        public Shader shader { get; } = shader;
    }

    public class Texture2D : Object
    {
    }

    public struct Color
    {
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
    }
}

namespace TMPro
{
    public class TMP_FontAsset(string name, Material material, Texture2D atlasTexture, string characters) : Object(name)
    {
        public Material material { get; } = material;

        public Texture2D atlasTexture { get; } = atlasTexture;

        public bool HasCharacter(char character) => characters.IndexOf(character) >= 0;
    }

    public static class TMP_Settings
    {
        public static TMP_FontAsset defaultFontAsset { get; set; }
    }

    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public abstract class TMP_Text : MonoBehaviour
    {
        public TMP_FontAsset font { get; set; }

        public Material fontSharedMaterial { get; set; }

        public string text { get; set; } = "";

        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();

        // A rebuilt mesh holds the characters of the text that the current font has.
        public void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing)
        {
            textInfo.characterCount = font == null ? 0 : text.Count(font.HasCharacter);
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
