// Stand-in for UrhoSharp's Urho.Actions: each action applies its end state to the node when run.
namespace Urho.Actions
{
    public abstract class FiniteTimeAction { internal abstract void Apply(Node node); }

    public class MoveBy : FiniteTimeAction
    {
        readonly Vector3 delta;
        public MoveBy(float duration, Vector3 position) { delta = position; }
        internal override void Apply(Node node) => node.Position += delta;
    }

    public class ScaleTo : FiniteTimeAction
    {
        readonly float scale;
        public ScaleTo(float duration, float scale) { this.scale = scale; }
        internal override void Apply(Node node) => node.SetScale(scale);
    }

    public class Hide : FiniteTimeAction { internal override void Apply(Node node) => node.Enabled = false; }
}
