using System.Windows.Controls;

namespace Zentato.Publisher.Views.UserControlViews
{
    /// <summary>
    /// Code-behind only; what it shows and does is left to the bound view model.
    /// </summary>
    public partial class SourceFolderView : UserControl
    {
        public SourceFolderView()
        {
            InitializeComponent();
        }
    }
}
