// Plain stand-in for the Unity engine's Resources: text files shipped with the game, blank placeholders for art.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// A text file embedded as "Resources/path.ext" in a loaded assembly becomes a TextAsset; a texture is a
        /// blank placeholder with the name asked for.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (typeof(TextAsset).IsAssignableFrom(systemTypeInstance))
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic)
                    {
                        continue;
                    }
                    foreach (string resource in assembly.GetManifestResourceNames())
                    {
                        if (resource.StartsWith("Resources/") && Path.ChangeExtension(resource.Substring(10), null) == path)
                        {
                            using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(resource)))
                            {
                                return new TextAsset(reader.ReadToEnd()) { name = Path.GetFileName(path) };
                            }
                        }
                    }
                }
                return null;
            }
            if (typeof(Texture).IsAssignableFrom(systemTypeInstance))
            {
                return new Texture2D(1, 1) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }
}
