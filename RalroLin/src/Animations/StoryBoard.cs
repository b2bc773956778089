using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalroLin.Animations
{
    /// <summary>
    /// Runs its animations one after another; those without a target animate the story board's.
    /// </summary>
    public class StoryBoard : AnimationBase
    {
        public List<AnimationBase> Animations { get; } = new List<AnimationBase>();

        public override async Task Begin()
        {
            foreach (var animation in Animations)
            {
                animation.Target ??= Target;
                await animation.Begin();
            }
        }
    }
}
