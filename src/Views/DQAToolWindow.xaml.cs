/*
 * Window whose code-behind only loads its XAML layout.
 */
using System.Windows;

namespace BT910.Views
{
    public partial class DQAToolWindow : Window
    {
        public DQAToolWindow()
        {
            InitializeComponent();
        }
    }
}
