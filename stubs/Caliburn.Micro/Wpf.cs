// Stand-in for the WPF part of Caliburn.Micro 1.x: the bootstrapper, the window manager, view
// location, the named-element conventions and Message.Attach, written from the shell's views.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Caliburn.Micro.Recipes.Filters.Framework;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]

namespace Caliburn.Micro
{
    public class Bootstrapper<TRootModel>
    {
        public Bootstrapper()
        {
            Application.Current.Startup += (sender, e) =>
            {
                var dispatcher = Application.Current.Dispatcher;
                Execute.Dispatch = action =>
                {
                    if (dispatcher.CheckAccess()) action();
                    else dispatcher.Invoke(action);
                };
                Configure();
                var windowManager = (IWindowManager)GetInstance(typeof(IWindowManager), null);
                windowManager.ShowWindow(GetInstance(typeof(TRootModel), null));
            };
        }

        protected virtual void Configure()
        {
        }

        protected virtual object GetInstance(Type serviceType, string key)
        {
            return Activator.CreateInstance(serviceType);
        }
    }

    public interface IWindowManager
    {
        void ShowWindow(object rootModel);
    }

    public class WindowManager : IWindowManager
    {
        public void ShowWindow(object rootModel)
        {
            // The view is cast to Window, so a view that is not a Window throws here;
            // Caliburn.Micro instead wraps such a view in a new Window. The title is also copied
            // once rather than bound to DisplayName as it is there.
            var window = (Window)ViewModelBinder.LocateView(rootModel);
            var screen = rootModel as IScreen;
            if (screen != null)
            {
                screen.Activate();
                window.Title = screen.DisplayName;
            }
            window.DataContext = rootModel;
            window.Show();
        }
    }

    /// <summary>
    /// Finds the view for a model by name (X.ViewModels.FooViewModel -> X.Views.FooView) and binds
    /// the view's named elements to the model's properties and methods. The view keeps the
    /// DataContext that it inherits.
    /// </summary>
    internal static class ViewModelBinder
    {
        internal static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(ViewModelBinder));

        internal static FrameworkElement LocateView(object model)
        {
            Type modelType = model.GetType();
            // Replacing every ViewModel in the full name maps ViewModels.UserSettingsViewModel to
            // Views.UserSettingsView. A missing view type throws here, while Caliburn.Micro's
            // ViewLocator returns a TextBlock saying the view cannot be found.
            var view = (FrameworkElement)Activator.CreateInstance(modelType.Assembly.GetType(modelType.FullName.Replace("ViewModel", "View"), true));
            view.SetValue(ModelProperty, model);

            var screen = model as Screen;
            if (screen != null)
            {
                RoutedEventHandler loaded = null;
                loaded = (sender, e) =>
                {
                    view.Loaded -= loaded;
                    screen.ViewLoaded(view);
                };
                view.Loaded += loaded;
            }

            foreach (PropertyInfo property in modelType.GetProperties())
            {
                Bind(model, property, view.FindName(property.Name));
            }
            foreach (MethodInfo method in modelType.GetMethods())
            {
                var button = view.FindName(method.Name) as ButtonBase;
                // Only the name links a button to a method. A Can-prefixed guard property does not
                // enable or disable the button, as it would in Caliburn.Micro.
                if (button != null) button.Click += (sender, e) => FilterManager.ExecuteAction(model, method.Name);
            }
            return view;
        }

        private static void Bind(object model, PropertyInfo property, object element)
        {
            var binding = new Binding(property.Name) { Source = model, Mode = BindingMode.OneWay };
            if (element is ToggleButton)
            {
                binding.Mode = BindingMode.TwoWay;
                ((ToggleButton)element).SetBinding(ToggleButton.IsCheckedProperty, binding);
            }
            else if (element is TextBox)
            {
                binding.Mode = BindingMode.TwoWay;
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                ((TextBox)element).SetBinding(TextBox.TextProperty, binding);
            }
            else if (element is TextBlock)
            {
                ((TextBlock)element).SetBinding(TextBlock.TextProperty, binding);
            }
            else if (element is ContentControl)
            {
                var control = (ContentControl)element;
                Action show = () =>
                {
                    object value = property.GetValue(model, null);
                    control.Content = value == null ? null : LocateView(value);
                };
                show();
                ((INotifyPropertyChanged)model).PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == property.Name) show();
                };
            }
            else if (element is FrameworkElement && property.PropertyType == typeof(bool))
            {
                binding.Converter = new BooleanToVisibilityConverter();
                ((FrameworkElement)element).SetBinding(UIElement.VisibilityProperty, binding);
            }
        }
    }

    /// <summary>
    /// Message.Attach: "Method", "Method('literal')" or "[Event E] = [Action Method($this.Property)]".
    /// The method is looked for on the nearest model up the tree that has it and runs through
    /// FilterManager; without an event, Click starts it.
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(OnAttachChanged));

        private static readonly Regex Syntax =
            new Regex(@"^(?:\[Event (\w+)\]\s*=\s*\[Action )?(\w+)(?:\((.*)\))?\]?$");

        public static string GetAttach(DependencyObject element)
        {
            return (string)element.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject element, string value)
        {
            element.SetValue(AttachProperty, value);
        }

        private static void OnAttachChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            Match match = Syntax.Match(((string)e.NewValue).Trim());
            EventInfo trigger = element.GetType().GetEvent(match.Groups[1].Success ? match.Groups[1].Value : "Click");
            var action = new ActionMessage(element, match.Groups[2].Value, match.Groups[3].Value);
            trigger.AddEventHandler(element, Delegate.CreateDelegate(trigger.EventHandlerType, action, typeof(ActionMessage).GetMethod("Invoke")));
        }

        private sealed class ActionMessage
        {
            private readonly DependencyObject m_source;
            private readonly string m_methodName;
            private readonly string m_parameter;

            public ActionMessage(DependencyObject source, string methodName, string parameter)
            {
                m_source = source;
                m_methodName = methodName;
                m_parameter = parameter.Trim();
            }

            public void Invoke(object sender, EventArgs e)
            {
                // When no model up the tree has the method, nothing happens, where Caliburn.Micro
                // throws for a missing target. A parameter also reaches the method as a string,
                // with no conversion to the parameter's type.
                for (DependencyObject node = m_source; node != null; node = LogicalTreeHelper.GetParent(node) ?? (node is Visual ? VisualTreeHelper.GetParent(node) : null))
                {
                    object model = node.GetValue(ViewModelBinder.ModelProperty);
                    if (model == null || model.GetType().GetMethod(m_methodName) == null) continue;

                    if (m_parameter.Length == 0) FilterManager.ExecuteAction(model, m_methodName);
                    else FilterManager.ExecuteAction(model, m_methodName, Argument());
                    return;
                }
            }

            private object Argument()
            {
                if (m_parameter.StartsWith("$this.", StringComparison.Ordinal))
                {
                    return m_source.GetType().GetProperty(m_parameter.Substring(6)).GetValue(m_source, null);
                }
                return m_parameter.Trim('\'');
            }
        }
    }
}
