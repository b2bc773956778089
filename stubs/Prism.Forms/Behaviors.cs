// Stand-in for Prism.Forms (Prism.Behaviors): EventToCommandBehavior runs Command when the named event fires.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public IValueConverter EventArgsConverter { get => (IValueConverter)GetValue(EventArgsConverterProperty); set => SetValue(EventArgsConverterProperty, value); }

        VisualElement _owner;
        EventInfo _event;
        Delegate _handler;

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _owner = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnOwnerContextChanged;
            _event = bindable.GetType().GetRuntimeEvent(EventName);
            // An unknown EventName leaves _event null, so this line throws NullReferenceException,
            // whereas Prism checks it and throws ArgumentException.
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _event.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnOwnerContextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnOwnerContextChanged(object sender, EventArgs e) => BindingContext = _owner.BindingContext;

        void OnEvent(object sender, object args)
        {
            // The converter always gets null as its parameter, while Prism's behavior also has an
            // EventArgsConverterParameter property to pass there.
            var parameter = CommandParameter ?? EventArgsConverter?.Convert(args, typeof(object), null, CultureInfo.CurrentUICulture);
            if (Command?.CanExecute(parameter) == true) Command.Execute(parameter);
        }
    }
}
