/*
 * Forwards each PanUpdated event, from start through running to completed or canceled, to Command,
 * so a view model can follow a drag through a binding.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace RalroLin.Controls
{
    /// <summary>
    /// A pan gesture that hands each update (PanUpdatedEventArgs) to a bindable command.
    /// </summary>
    public class CustomPanGestureRecognizer : PanGestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(CustomPanGestureRecognizer));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public CustomPanGestureRecognizer()
        {
            // Attached once per instance; Command is read at every event, so a command bound later
            // is still used, and with no command the update is dropped.
            PanUpdated += (sender, e) =>
            {
                if (Command?.CanExecute(e) == true)
                {
                    Command.Execute(e);
                }
            };
        }
    }
}
