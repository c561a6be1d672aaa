// Stand-in for Unity's engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            var copy = new GameObject(original.name + "(Clone)");
            // The copy shares the original's component objects and child list, whereas Unity
            // copies them. The original's transform is skipped, so the copy keeps its own.
            copy.components.AddRange(original.components.Skip(1));
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.children = original.transform.children;
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.name = name;
            component.gameObject = this;
            components.Add(component);
            // Only a non-public Awake is found here, whereas Unity also calls a public one.
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        /// <summary>
        /// Positions are stored as given and ignore parent position and scale, unlike Unity's world
        /// positions.
        /// </summary>
        public Vector3 position, localScale = new Vector3(1f, 1f, 1f);
        internal List<GameObject> children = new List<GameObject>();
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float Distance(Vector3 a, Vector3 b) => new System.Numerics.Vector3(a.x - b.x, a.y - b.y, a.z - b.z).Length();
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Time
    {
        static readonly DateTime start = DateTime.Now;
        public static float realtimeSinceStartup => (float)(DateTime.Now - start).TotalSeconds;
    }

    public class Shader : Object
    {
        /// <summary>
        /// This gives null for any name until a render pipeline is set, whereas Unity gives null
        /// only for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => Rendering.GraphicsSettings.renderPipelineAsset == null ? null : new Shader { name = name };
    }

    public class Renderer : Component { public Material[] sharedMaterials; }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader;
        public Texture2D mainTexture;
        public float GetFloat(string name) => floats[name];
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public enum TextureFormat { RGBA32, DXT5 }

    public class Texture2D : Object
    {
        public TextureFormat format;
        /// <summary>
        /// Always sets DXT5, whereas Unity picks DXT1 for textures without alpha.
        /// </summary>
        public void Compress(bool highQuality) => format = TextureFormat.DXT5;
    }

    // A line "name x y z [smoothness]" an object, the first holding the others.
    public class AssetBundle : Object
    {
        GameObject root;

        public static AssetBundle LoadFromFile(string path)
        {
            var bundle = new AssetBundle();
            foreach (string[] f in File.ReadAllLines(path).Select(l => l.Split(' ')))
            {
                var item = new GameObject(f[0]);
                float[] n = f.Skip(1).Select(float.Parse).ToArray();
                item.transform.position = new Vector3(n[0], n[1], n[2]);
                if (n.Length > 3)
                {
                    var material = new Material { mainTexture = new Texture2D() };
                    material.SetFloat("_Smoothness", n[3]);
                    item.AddComponent<Renderer>().sharedMaterials = new[] { material };
                }
                bundle.root?.transform.children.Add(item);
                bundle.root ??= item;
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => root.name == name ? root as T : null;
    }
}

namespace UnityEngine.Rendering
{
    public static class GraphicsSettings { public static object renderPipelineAsset; }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static void LoadScene(string sceneName) => sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
    }
}
