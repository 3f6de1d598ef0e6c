// Stand-in for the engine's (UnityEngine) renderers, materials, resources, log, keyboard and UI text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        public bool enabled = true;
    }

    public class LineRenderer : Renderer
    {
        public float startWidth;
        public float endWidth;
        Vector3[] itsPositions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            itsPositions[index] = position;
        }
    }

    public static class Resources
    {
        static Dictionary<string, Material> itsLoaded = new Dictionary<string, Material>();

        // A material for a file of that name in the program's Resources folder, else null.
        public static Object Load(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!itsLoaded.ContainsKey(path) && Directory.Exists(folder) && Directory.GetFiles(folder).Any(f => Path.GetFileNameWithoutExtension(f) == path))
            {
                itsLoaded[path] = new Material { name = path };
            }
            return itsLoaded.GetValueOrDefault(path);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Unity's Debug.Log writes to its own console and log, but this stub prints the
            // message to standard output, so a test can catch it by redirecting Console.
            Console.WriteLine(message);
        }
    }

    public enum KeyCode
    {
        A,
        D,
        S,
        W
    }

    public static class Input
    {
        // The keys held, set by the host.
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}
