using BT910.Messenges;
using BT910.Services;
using System.Windows;
using System.Windows.Controls;

namespace BT910.Views
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
