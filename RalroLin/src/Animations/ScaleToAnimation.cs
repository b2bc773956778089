/*
 * Scales the target to 1.5 times its size over one second with cubic easing, then runs the bound
 * command; inside a story board the next animation starts only after both are done.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RalroLin.Animations
{
    /// <summary>
    /// Grows the target, then runs the command.
    /// </summary>
    public class ScaleToAnimation : AnimationBase
    {
        const double Scale = 1.5;
        const uint Duration = 1000;

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(ScaleToAnimation));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public override async Task Begin()
        {
            if (Target != null)
            {
                await Target.ScaleTo(Scale, Duration, Easing.CubicInOut);
            }

            // Reached even when there is no target, so the command still runs; CanExecute and
            // Execute both get null as parameter.
            if (Command?.CanExecute(null) == true)
            {
                Command.Execute(null);
            }
        }
    }
}
