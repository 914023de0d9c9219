using System.Windows;
using System.Windows.Controls;

namespace GatewayUI.Views
{
    /// <summary>
    /// MyTabItem was implemented because the TabItem does not propagate the IsEnabled property
    /// normally
    /// </summary>
    public class MyTabItem : TabItem
    {
        /// <summary>
        /// The static constructor runs once, before the first MyTabItem is used, so the override
        /// applies to every instance.
        /// </summary>
        static MyTabItem()
        {
            IsEnabledProperty.OverrideMetadata(typeof(MyTabItem), new FrameworkPropertyMetadata(OnIsEnabledChanged));
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MyTabItem tabItem = d as MyTabItem;
            // Only the content itself is toggled, and only when it is a UIElement; other content
            // is left unchanged.
            UIElement element = tabItem.Content as UIElement;
            if (element != null)
            {
                element.IsEnabled = tabItem.IsEnabled;
            }
        }
    }
}
