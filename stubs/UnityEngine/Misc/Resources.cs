// Stand-in for UnityEngine.Resources, TextAsset, AssetBundle and AssetBundleRequest (Unity engine): the only
// resources are the text assets in the folder Resources next to the running program (<path>.xml or .txt);
// an asset bundle's assets are the prefabs Player registered under their names, else blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private byte[] m_bytes;

        internal TextAsset() : this("", new byte[0])
        {
        }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_bytes = bytes;
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }

        public string text
        {
            get
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }

    public sealed class Resources
    {
        private static readonly string[] s_extensions = { ".xml", ".txt" };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            foreach (string extension in s_extensions)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (File.Exists(file))
                {
                    return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                }
            }
            return null;
        }

        // Nothing is held that could be freed.
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.m_isDone = true;
            return operation;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        // Every live object of the type, inactive ones too, in an array of that type.
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(result);
            return result;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        private Object m_asset;

        internal AssetBundleRequest(Object asset)
        {
            m_asset = asset;
            m_isDone = true;
        }

        public Object asset
        {
            get { return m_asset; }
        }
    }

    public class AssetBundle : Object
    {
        public static AssetBundle CreateFromFile(string path)
        {
            AssetBundle bundle = new AssetBundle();
            bundle.name = Path.GetFileName(path);
            return bundle;
        }

        // The prefab registered under the name (with or without its file extension), else a blank placeholder.
        public Object Load(string name)
        {
            return Engine.FindPrefab(name) ?? Engine.FindPrefab(Path.GetFileNameWithoutExtension(name)) ?? Engine.Placeholder(name);
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return new AssetBundleRequest(Load(name));
        }

        // The loaded prefabs stay registered with Player.
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
