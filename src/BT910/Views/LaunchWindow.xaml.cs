using BT910.Services;
using System.Windows;

namespace BT910.Views
{

    public partial class LaunchWindow : Window
    {
        public LaunchWindow()
        {
            InitializeComponent();
        }
    }
}
