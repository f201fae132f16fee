// DevExpress WPF(DevExpress.Xpf.Core) 대체(stand-in): RenbeNor가 쓰는 형식과 멤버만 WPF 기본 컨트롤로 둔다.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/docking", "DevExpress.Xpf.Docking")]

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window
    {
    }

    public class SimpleButton : Button
    {
    }

    public static class DXMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // This stub shows the standard WPF message box, unlike DevExpress, whose DXMessageBox
            // draws its own themed dialog.
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }

    public static class ApplicationThemeHelper
    {
        /// <summary>
        /// 대체품에는 테마 엔진이 없으므로 아무것도 하지 않는다.
        /// </summary>
        public static void UpdateApplicationThemeName()
        {
        }
    }
}
