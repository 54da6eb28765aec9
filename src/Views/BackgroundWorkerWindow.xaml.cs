using System.ComponentModel;
using System.Windows;

namespace BT910.Views
{
    public partial class BackgroundWorkerWindow : Window
    {
        public BackgroundWorkerWindow(string message)
        {
            InitializeComponent();
            Title = LandarenTesterConstants.APPLICATION_NAME;
            Txt_Message.Text = message;
        }

        // called from worker threads too
        public void Worker_ProgressChanged(int percent)
        {
            // Invoke blocks the calling thread until the bar is updated on the UI thread.
            Dispatcher.Invoke(() => ProgressBar_Worker.Value = percent);
        }

        // callers show it again after Close: closing only hides it
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
