// Stand-in for UrhoSharp's ResourceCache and resources: files looked up in the app's resource-path asset folders.
using System;
using System.IO;

namespace Urho
{
    public class Resource { public string Name { get; internal set; } }
    public class Model : Resource { }
    public class Material : Resource { }

    public class ResourceCache
    {
        readonly string[] paths;
        internal ResourceCache(string[] resourcePaths) { paths = resourcePaths ?? new string[0]; }

        T Get<T>(string name) where T : Resource, new()
        {
            foreach (var p in paths)
            {
                var file = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", p, name);
                // Only the file's existence is checked, and the resource holds just its name,
                // unlike UrhoSharp, which loads and parses the file's content.
                if (System.IO.File.Exists(file)) return new T { Name = name };
            }
            return null;
        }

        public IO.File GetFile(string name) => Get<IO.File>(name);
        public Model GetModel(string name) => Get<Model>(name);
        public Material GetMaterial(string name) => Get<Material>(name);
        public Audio.Sound GetSound(string name) => Get<Audio.Sound>(name);
    }
}

namespace Urho.IO { public class File : Resource { } }

namespace Urho.Audio
{
    public class Sound : Resource { }

    public class SoundSource : Component
    {
        public float Gain { get; set; } = 1f;
        public AutoRemoveMode AutoRemoveMode { get; set; }
        public bool Playing { get; private set; }
        public void Play(Sound sound) { Playing = sound != null; Console.WriteLine($"[urho] play sound {sound?.Name}"); }
        public void Stop() { Playing = false; Console.WriteLine("[urho] sound stopped"); }
    }
}
