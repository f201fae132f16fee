using DevExpress.Xpf.Core;
using System.Windows;

namespace RenbeNor
{
    /// <summary>
    /// App.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class App : Application
    {
        private void OnAppStartup_UpdateThemeName(object sender, StartupEventArgs e)
        {
            // Applies the DevExpress theme name saved for the application before the main window
            // in StartupUri opens.
            ApplicationThemeHelper.UpdateApplicationThemeName();
        }
    }
}
