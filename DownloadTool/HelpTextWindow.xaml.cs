/*
 * Code-behind for a WPF window whose content comes entirely from its XAML.
 */
using System.Windows;

namespace DownloadTool
{
    /// <summary>
    /// Логика взаимодействия для HelpTextWindow.xaml
    /// </summary>
    public partial class HelpTextWindow : Window
    {
        public HelpTextWindow()
        {
            InitializeComponent();
        }
    }
}
