/*
 * Code-behind for the components list: when the search box gains focus while it still shows the
 * placeholder text from resources, the box is cleared so the user can type.
 */
using System.Windows;
using System.Windows.Controls;
using Zentato.Publisher.Resources.PublisherResources;

namespace Zentato.Publisher.Views.UserControlViews;

/// <summary>
/// Interação lógica para ComponentsView.xaml
/// </summary>
public partial class ComponentsView : UserControl
{
    public ComponentsView()
    {
        InitializeComponent();
    }

    private void txtSearch_GotFocus(object sender, RoutedEventArgs args)
    {
        if (txtSearch.Text == PublisherResources.SearchComponent && txtSearch.IsFocused)
            txtSearch.Text = string.Empty;
    }
}
