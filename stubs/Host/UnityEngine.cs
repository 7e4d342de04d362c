// Stand-in for UnityEngine: only what the plugin and its libraries call. No engine, no renderer.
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
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new();

        public GameObject(string name = "GameObject") => this.name = name;

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // As Unity does: calls the named method, public or not, on every component that has it.
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToList())
            {
                // A message that no component takes does nothing here; Unity's SendMessage by
                // default logs an error that it has no receiver.
                component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(component, null);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    // The bundle's art is missing: its placeholder is text, one prefab a line, "Name: Component, Component",
    // the components being the game's types of this stand-in.
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, string[]> prefabs = new();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            AssetBundle bundle = new();
            foreach (string line in new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Where(l => !l.StartsWith('#')))
            {
                string[] parts = line.Split(':');
                bundle.prefabs[parts[0].Trim()] = parts[1].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!prefabs.TryGetValue(name, out string[] componentNames)) return null;
            GameObject prefab = new(name);
            foreach (string componentName in componentNames)
            {
                prefab.AddComponent(typeof(AssetBundle).Assembly.GetType(componentName, true));
            }
            return prefab as T;
        }
    }

    public class Texture2D : Object
    {
        public byte[] bytes;
        /// <summary>
        /// Keeps the bytes as given and always returns true; Unity decodes PNG or JPG data and
        /// returns false when it can't.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            bytes = data;
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public static Sprite Create(Texture2D texture) => new() { texture = texture, name = texture.name };
    }
}
