using System.Windows.Controls;

namespace Zentato.Publisher.Views.UserControlViews
{
    /// <summary>
    /// Interação lógica para SaveCopyView.xaml
    /// </summary>
    public partial class SaveCopyView : UserControl
    {
        /// <summary>
        /// Code-behind only; folder choice and publishing are left to the bound view model.
        /// </summary>
        public SaveCopyView()
        {
            InitializeComponent();
        }
    }
}
