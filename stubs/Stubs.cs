// Stand-ins for Unity and BepInEx, and a small replacement for ModelReplacementAPI.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            // The copy keeps the original's name, while Unity's Instantiate names the copy after
            // the original with "(Clone)" appended.
            var copy = (GameObject)original.MemberwiseClone();
            copy.components = original.components.Select(c => (Component)c.MemberwiseClone()).ToList();
            copy.components.ForEach(c => c.gameObject = copy);
            copy.children = original.children.Select(Instantiate).ToList();
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Renderer : Component
    {
    }

    public class Transform : Component
    {
        public Vector3 localScale = Vector3.one;
    }

    public class Animator : Component
    {
        public Avatar avatar;
    }

    public class Avatar : Object
    {
        public bool isValid, isHuman;
    }

    public class GameObject : Object
    {
        internal List<Component> components = new();
        internal List<GameObject> children = new();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent(typeof(Transform));
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(true).FirstOrDefault();

        /// <summary>
        /// The includeInactive argument is ignored and the search always includes every descendant,
        /// because objects in this stub have no active state. Unity skips inactive objects when it
        /// is false, and the parameterless GetComponentInChildren in Unity skips them too.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            components.OfType<T>().Concat(children.SelectMany(c => c.GetComponentsInChildren<T>(true))).ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Awake runs at once, as in the engine.
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            ((Action)type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.CreateDelegate(typeof(Action), component))?.Invoke();
            return component;
        }
    }

    // Text: one object a line, its path, then its components, as Animator:avatarName:valid:human.
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, GameObject> objects = new();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            var bundle = new AssetBundle();
            foreach (string[] words in File.ReadAllLines(path).Select(l => l.Split(' ')))
            {
                int slash = words[0].LastIndexOf('/');
                var gameObject = bundle.objects[words[0]] = new GameObject(words[0].Substring(slash + 1));
                if (slash > 0)
                {
                    bundle.objects[words[0].Substring(0, slash)].children.Add(gameObject);
                }

                foreach (string[] parts in words.Skip(1).Select(w => w.Split(':')))
                {
                    Component component = gameObject.AddComponent(Type.GetType("UnityEngine." + parts[0]));
                    if (parts.Length > 1)
                    {
                        ((Animator)component).avatar = new Avatar { name = parts[1], isValid = parts.Contains("valid"), isHuman = parts.Contains("human") };
                    }
                }
            }

            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => objects.GetValueOrDefault(name) as T;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 zero => default;
        public static Vector3 one => new(1f, 1f, 1f);

        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }
}

namespace BepInEx
{
    public class BepInPlugin(string guid, string name, string version) : Attribute
    {
        public readonly string GUID = guid, Name = name, Version = version;
    }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency
        }

        /// <summary>
        /// Both arguments are dropped and nothing checks the dependency, while the BepInEx loader
        /// refuses to load a plugin whose hard dependency is missing.
        /// </summary>
        public BepInDependency(string guid, DependencyFlags flags)
        {
        }
    }

    public class PluginInfo
    {
        public string Location;
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public readonly PluginInfo Info;
        protected readonly ManualLogSource Logger;
        public readonly ConfigFile Config;

        protected BaseUnityPlugin()
        {
            var plugin = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Info = new PluginInfo { Location = GetType().Assembly.Location };
            Logger = new ManualLogSource(plugin.Name);
            Config = new ConfigFile("BepInEx/config/" + plugin.GUID + ".cfg");
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        public void LogInfo(object data) => Console.WriteLine("[Info:" + sourceName + "] " + data);

        public void LogError(object data) => Console.WriteLine("[Error:" + sourceName + "] " + data);
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile(string path)
    {
        private readonly string[] lines = File.Exists(path) ? File.ReadAllLines(path) : [];

        /// <summary>
        /// The description is ignored and the file is only read, never written, while BepInEx's
        /// Bind records the entry and by default saves the file with the default value when the key
        /// is absent.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { Value = defaultValue };
            string current = "";
            foreach (string[] parts in lines.Select(l => l.Split('=').Select(p => p.Trim()).ToArray()))
            {
                current = parts[0].StartsWith("[") ? parts[0] : current;
                if (current == "[" + section + "]" && parts[0] == key)
                {
                    entry.Value = (T)Convert.ChangeType(parts[1], typeof(T), CultureInfo.InvariantCulture);
                }
            }

            return entry;
        }
    }

    public class ConfigEntry<T>
    {
        public T Value;
    }
}

namespace ModelReplacement
{
    public static class ModelReplacementAPI
    {
        internal static readonly Dictionary<string, Type> suitModels = new();
        internal static Type overrideModel;

        public static void RegisterSuitModelReplacement(string suitName, Type type) => suitModels[suitName] = type;

        public static void RegisterModelReplacementOverride(Type type) => overrideModel = type;

        // The game's part: a player puts on a suit.
        public static BodyReplacementBase PutOnSuit(GameObject player, string suitName)
        {
            Type type = overrideModel ?? suitModels.GetValueOrDefault(suitName);
            return type == null ? null : (BodyReplacementBase)player.AddComponent(type);
        }
    }

    public abstract class BodyReplacementBase : MonoBehaviour
    {
        public GameObject replacementModel, replacementViewModel;

        protected abstract GameObject LoadAssetsAndReturnModel();

        protected abstract Scripts.Player.ViewModelUpdater GetViewModelUpdater();

        protected virtual void Awake()
        {
            GameObject model = LoadAssetsAndReturnModel();
            replacementModel = Instantiate(model);
            if (model.GetComponentInChildren<AvatarBodyUpdater.OffsetBuilder>()?.GenerateViewModel == true)
            {
                replacementViewModel = Instantiate(model);
                GetViewModelUpdater().AssignViewModelReplacement(gameObject, replacementViewModel);
            }
        }
    }
}

namespace ModelReplacement.AvatarBodyUpdater
{
    public class OffsetBuilder : MonoBehaviour
    {
        public Vector3 rootPositionOffset, rootScale, itemPositonOffset;
        public Quaternion itemRotationOffset;
        public bool UseNoPostProcessing, GenerateViewModel, RemoveHelmet;
    }
}

namespace ModelReplacement.Scripts.Player
{
    public class ViewModelUpdater
    {
        private GameObject viewModel;

        public virtual void AssignViewModelReplacement(GameObject player, GameObject replacementViewModel) => viewModel = replacementViewModel;

        public Transform GetViewModelTransformFromBoneName(string boneName) =>
            viewModel.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.gameObject.name == boneName);
    }
}
