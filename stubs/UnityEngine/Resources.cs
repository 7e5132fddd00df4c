// Stand-in for Unity's Resources, TextAsset and Sprite: registered prefabs, text files from Resources/, ScriptableObjects from JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using StubEngine;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Only these four extensions are tried, in this order, so the first match wins. Unity also
        /// reads text assets such as .xml, .html and .yaml.
        /// </summary>
        private static readonly string[] textExtensions = { ".csv", ".txt", ".json", ".bytes" };
        private static readonly Dictionary<string, Object> loadedFiles = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// Here an untyped load can return only a registered prefab or a text file. A
        /// ScriptableObject comes back only when its own type is asked for, unlike Unity, where the
        /// untyped Load returns whatever asset is at the path.
        /// </summary>
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>
        /// A registered prefab (or the component of that type on its root), a TextAsset
        /// from Resources/&lt;path&gt;.csv|.txt|.json|.bytes, or a ScriptableObject of the type filled from
        /// Resources/&lt;path&gt;.json. The same object for the same path; null when nothing fits.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Engine.prefabs.TryGetValue(path, out GameObject prefab))
            {
                if (systemTypeInstance.IsInstanceOfType(prefab))
                {
                    return prefab;
                }
                if (typeof(Component).IsAssignableFrom(systemTypeInstance))
                {
                    return prefab.GetComponent(systemTypeInstance);
                }
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                return LoadText(path);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
            {
                return LoadJson(path, systemTypeInstance);
            }
            return null;
        }

        private static string FileFor(string path, string extension)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar) + extension);
            return File.Exists(file) ? file : null;
        }

        private static TextAsset LoadText(string path)
        {
            string key = "text:" + path;
            if (loadedFiles.TryGetValue(key, out Object cached))
            {
                return (TextAsset)cached;
            }
            foreach (string extension in textExtensions)
            {
                string file = FileFor(path, extension);
                if (file != null)
                {
                    TextAsset text = new TextAsset(File.ReadAllBytes(file));
                    text.name = Path.GetFileName(path);
                    loadedFiles[key] = text;
                    return text;
                }
            }
            return null;
        }

        private static Object LoadJson(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (loadedFiles.TryGetValue(key, out Object cached))
            {
                return cached;
            }
            string file = FileFor(path, ".json");
            if (file == null)
            {
                return null;
            }
            // IncludeFields brings in public fields only. Unity also fills private fields marked
            // for serialization, but here those keep their defaults, and the asset is read from
            // JSON rather than from Unity's own asset format.
            JsonSerializerOptions options = new JsonSerializerOptions
            {
                IncludeFields = true,
                AllowTrailingCommas = true,
                ReadCommentHandling = JsonCommentHandling.Skip
            };
            options.Converters.Add(new JsonStringEnumConverter());
            Object asset = (Object)JsonSerializer.Deserialize(File.ReadAllText(file), type, options);
            asset.name = Path.GetFileName(path);
            loadedFiles[key] = asset;
            return asset;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        /// <summary>
        /// UTF-8, a leading byte-order mark dropped.
        /// </summary>
        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');

        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>
    /// An empty class: no Load path ever returns a Sprite, so Resources.Load for a sprite gives
    /// null here, where Unity would load one from an image.
    /// </summary>
    public class Sprite : Object
    {
    }
}
