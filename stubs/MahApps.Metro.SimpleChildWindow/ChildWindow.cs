// Stand-in for MahApps.Metro.SimpleChildWindow, which is not served here: a dialog shown over the
// page that holds it while IsOpen is true.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MahApps.Metro.SimpleChildWindow
{
    public class ChildWindow : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(ChildWindow), new PropertyMetadata(false, OnIsOpenChanged));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(ChildWindow));

        /// <summary>
        /// A dimmed layer over the page with the title and the content in a box at its centre.
        /// </summary>
        private static readonly ControlTemplate template = (ControlTemplate)XamlReader.Parse(
            "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' TargetType='ContentControl'>" +
            "<Grid Background='#80000000'><Border Background='White' Padding='10' HorizontalAlignment='Center' VerticalAlignment='Center'>" +
            "<StackPanel><TextBlock FontWeight='Bold' Text='{Binding Title, RelativeSource={RelativeSource TemplatedParent}}'/>" +
            "<ContentPresenter/></StackPanel></Border></Grid></ControlTemplate>");

        /// <summary>
        /// Raised when IsOpen turns false; cancelling it keeps the dialog open.
        /// </summary>
        public event CancelEventHandler Closing;

        public ChildWindow()
        {
            Template = template;
            Visibility = Visibility.Collapsed;
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChildWindow window = (ChildWindow)d;
            if (!(bool)e.NewValue)
            {
                CancelEventArgs args = new CancelEventArgs();
                window.Closing?.Invoke(window, args);
                if (args.Cancel)
                {
                    window.IsOpen = true;
                    return;
                }
            }
            window.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
