// Stand-in for UrhoSharp's scene graph (Scene, Node, components): plain data keeping what is set.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Urho.Actions;

namespace Urho
{
    public class UrhoContext { }
    public class RenderPath { }
    public enum LightType { Directional, Spot, Point }
    public enum AutoRemoveMode { Disabled, Component, Node }
    [AttributeUsage(AttributeTargets.All)] public sealed class PreserveAttribute : Attribute { }

    public class Component { public Node Node { get; internal set; } }

    public class Node
    {
        public string Name { get; set; }
        public bool Enabled { get; set; } = true;
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; } = new Quaternion(0, 0, 0);
        public Vector3 Scale { get; set; } = new Vector3(1, 1, 1);

        /// <summary>
        /// The child is not attached to this node, unlike UrhoSharp, where it joins the parent's
        /// children and moves with the parent's transform.
        /// </summary>
        public Node CreateChild(string name = null) => new Node { Name = name };

        public T CreateComponent<T>() where T : Component, new() => new T { Node = this };

        // Light direction is not kept: nothing is lit.
        public void SetDirection(Vector3 direction) { }
        public void SetScale(float scale) => Scale = new Vector3(scale, scale, scale);

        public Task RunActionsAsync(params FiniteTimeAction[] actions)
        {
            // The returned task has already completed when it comes back, unlike UrhoSharp, where
            // it completes only after the actions have run over their durations.
            foreach (var a in actions) a.Apply(this);
            return Task.CompletedTask;
        }
    }

    public class Scene : Node
    {
        internal readonly List<Node> Instantiated = new List<Node>();

        public Scene(UrhoContext context) { }

        // Scene content is not read: the node stands for the prefab the file holds.
        public Node InstantiateXml(IO.File file, Vector3 position, Quaternion rotation)
        {
            if (file == null) return null;
            var node = CreateChild(file.Name);
            node.Position = position;
            node.Rotation = rotation;
            Instantiated.Add(node);
            return node;
        }
    }

    public class Octree : Component { }
    public class Camera : Component { }
    public class Zone : Component { public Color AmbientColor { get; set; } }

    public class Light : Component
    {
        public float Range { get; set; }
        public LightType LightType { get; set; }
        public bool CastShadows { get; set; }
    }

    public class AnimatedModel : Component
    {
        public bool CastShadows { get; set; }
        public Model Model { get; set; }
        public Material Material { get; set; }
    }

    public class AnimationController : Component
    {
        public bool Play(string name, byte layer, bool looped, float fadeInTime)
        {
            Console.WriteLine($"[urho] animate {name}");
            return Application.Current?.ResourceCache.GetFile(name) != null;
        }
    }

    public class MonoDebugHud { public string AdditionalText { get; set; } }

    public class Viewport
    {
        internal readonly Scene Scene;
        public Viewport(UrhoContext context, Scene scene, Camera camera, RenderPath renderPath) { Scene = scene; }
    }

    // Shows the scene of viewport 0 to the phone.
    public class Renderer
    {
        internal Viewport Viewport;
        public int ShadowMapSize { get; set; } = 1024;
        public void SetViewport(uint index, Viewport viewport) { if (index == 0) Viewport = viewport; }
    }
}
