using System.Windows.Controls;

namespace Zentato.Publisher.Views.UserControlViews;

/// <summary>
///     Interaction logic for LoadingView.xaml
/// </summary>
public partial class LoadingView : UserControl
{
    /// <summary>
    /// All layout is defined in XAML, with no code-behind behavior.
    /// </summary>
    public LoadingView()
    {
        InitializeComponent();
    }
}
