// Stand-in for MahApps.Metro, which is not served here: only the controls that the program's XAML
// and code use, as plain WPF controls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A plain window.
    /// </summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>
    /// A plain tab control.
    /// </summary>
    public class MetroTabControl : TabControl
    {
    }

    /// <summary>
    /// Shows an indeterminate progress bar while IsActive is true.
    /// </summary>
    public class ProgressRing : ContentControl
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(ProgressRing), new PropertyMetadata(true, OnIsActiveChanged));

        private readonly ProgressBar bar = new ProgressBar { IsIndeterminate = true, Width = 60, Height = 8 };

        public ProgressRing()
        {
            Content = bar;
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProgressRing)d).bar.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
