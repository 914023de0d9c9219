using System.Windows;
using System.Windows.Controls;

namespace GatewayUI.Views
{
    /// <summary>
    /// PasswordBox.Password cannot be bound: the attached Password carries it both ways.
    /// </summary>
    public static class PasswordHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string),
            typeof(PasswordHelper), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        static PasswordHelper()
        {
            // Typing in any PasswordBox copies its text to the attached property, and so to the binding's source.
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent,
                new RoutedEventHandler((s, e) => ((PasswordBox)s).SetCurrentValue(PasswordProperty, ((PasswordBox)s).Password)));
        }

        public static string GetPassword(DependencyObject d) => (string)d.GetValue(PasswordProperty);

        public static void SetPassword(DependencyObject d, string value) => d.SetValue(PasswordProperty, value);

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (PasswordBox)d;
            var password = (string)e.NewValue ?? string.Empty;
            if (box.Password != password)
            {
                box.Password = password;
            }
        }
    }
}
