// Stand-in for Xceed.Wpf.Toolkit, which is not served here: only IconButton, a plain button.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class IconButton : Button
    {
    }
}
