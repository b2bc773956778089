// Stand-in for Lottie.Forms (AnimationView): looks for the named animation JSON in the app's assets
// when Animation is set and reports one that is missing; nothing is played.
using System;
using System.IO;
using Xamarin.Forms;

namespace Lottie.Forms
{
    public enum RepeatMode { Infinite, Restart, Reverse }

    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView), null, propertyChanged: (b, o, n) => ((AnimationView)b).Load((string)n));
        public static readonly BindableProperty RepeatModeProperty = BindableProperty.Create(nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView), RepeatMode.Infinite);
        public static readonly BindableProperty RepeatCountProperty = BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(AnimationView), 0);
        public static readonly BindableProperty SpeedProperty = BindableProperty.Create(nameof(Speed), typeof(float), typeof(AnimationView), 1f);

        public string Animation { get => (string)GetValue(AnimationProperty); set => SetValue(AnimationProperty, value); }
        public RepeatMode RepeatMode { get => (RepeatMode)GetValue(RepeatModeProperty); set => SetValue(RepeatModeProperty, value); }
        public int RepeatCount { get => (int)GetValue(RepeatCountProperty); set => SetValue(RepeatCountProperty, value); }
        public float Speed { get => (float)GetValue(SpeedProperty); set => SetValue(SpeedProperty, value); }

        void Load(string name)
        {
            if (string.IsNullOrEmpty(name)) return;
            // The file is only looked up, never read or parsed, so a malformed animation JSON goes
            // unreported here.
            if (!File.Exists(Path.Combine(AppContext.BaseDirectory, "Assets", name))) Console.WriteLine($"[lottie] missing animation {name}");
        }
    }
}
