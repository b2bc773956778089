/*
 * Xamarin.Forms trigger action that starts the assigned animation on the visual element's trigger;
 * when no animation is set it does nothing.
 */
using System;
using RalroLin.Animations;
using Xamarin.Forms;

namespace RalroLin.Triggers
{
    public class BeginAnimation : TriggerAction<VisualElement>
    {
        /// <summary>
        /// Animation to execute.
        /// </summary>
        /// <value>The animation.</value>
        public AnimationBase Animation { get; set; }

        protected override async void Invoke(VisualElement sender)
        {
            if (Animation == null)
            {
                return;
            }

            await Animation.Begin();
        }
    }
}
