using BT910.Common;
using BT910.Dtos;
using BT910.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace BT910.Views
{
    /// <summary>
    /// ViewTestResultPage.xaml 的交互逻辑
    /// </summary>
    public partial class ViewTestResultPage : Page
    {
        public ViewTestResultPage()
        {
            InitializeComponent();
        }
    }
}
