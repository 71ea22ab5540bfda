/*
 * Code-behind for a message dialog that opens centred in the screen work area and becomes topmost
 * once loaded. It reports the OK button as true and the close button as false through
 * DialogResult.
 */
using System.Windows;

namespace Zentato.Publisher.Views.UserControlViews
{
    /// <summary>
    /// Interação lógica para MessageWindowView.xaml
    /// </summary>
    public partial class MessageWindowView : Window
    {
        public MessageWindowView()
        {
            InitializeComponent();
            CenterWindow();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is valid only when the window was opened with ShowDialog, and
            // the false value becomes that call's return.
            DialogResult = false;
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            Topmost = true;
        }

        /// <summary>
        /// WorkArea excludes the taskbar. For example, with a 1920×1040 work area and a 400×200
        /// window, Top is (1040−200)/2 = 420 and Left is (1920−400)/2 = 760.
        /// </summary>
        private void CenterWindow()
        {
            double screenHeight = SystemParameters.WorkArea.Height;
            double screenWidth = SystemParameters.WorkArea.Width;

            // Calcula a posição centralizada
            this.Top = (screenHeight - this.Height) / 2;
            this.Left = (screenWidth - this.Width) / 2;
        }
    }
}
