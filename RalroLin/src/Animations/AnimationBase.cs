using System.Threading.Tasks;
using Xamarin.Forms;

namespace RalroLin.Animations
{
    /// <summary>
    /// An animation of one element, declared in markup and started by a trigger.
    /// </summary>
    public abstract class AnimationBase : BindableObject
    {
        public VisualElement Target { get; set; }

        public abstract Task Begin();
    }
}
