/*
 * Code-behind for the running-publication user control. It only loads its XAML-defined content
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Zentato.Publisher.Views.UserControlViews
{
    /// <summary>
    /// Interação lógica para RunningPublicationView.xaml
    /// </summary>
    public partial class RunningPublicationView : UserControl
    {
        public RunningPublicationView()
        {
            InitializeComponent();
        }
    }
}
