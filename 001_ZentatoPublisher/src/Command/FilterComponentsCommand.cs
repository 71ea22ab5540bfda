/*
 * Builds the filtered list anew from the full component list on each run that has components, so a
 * search never narrows an earlier result. FilteredComponents gets a new collection each time
 * instead of being changed in place.
 */
namespace Zentato.Publisher.Command
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Zentato.Publisher.Resources.PublisherResources;
    using Zentato.Publisher.ViewModels;

    /// <summary>
    /// Fills FilteredComponents with the components whose name or friendly name holds TextSearch;
    /// a blank text or the search placeholder shows them all.
    /// </summary>
    public class FilterComponentsCommand : CommandBase
    {
        private readonly ComponentsViewModel _componentsViewModel;

        public FilterComponentsCommand(ComponentsViewModel componentsViewModel)
        {
            _componentsViewModel = componentsViewModel;
        }

        public override void Execute(object parameter)
        {
            // Before components are loaded, the command does nothing and FilteredComponents keeps
            // its value.
            if (_componentsViewModel.Components == null)
            {
                return;
            }

            var text = _componentsViewModel.TextSearch;
            if (string.IsNullOrWhiteSpace(text) || text == PublisherResources.SearchComponent)
            {
                _componentsViewModel.FilteredComponents = new ObservableCollection<ComponentViewModel>(_componentsViewModel.Components);
                return;
            }

            // Matching ignores case, and a null name or friendly name counts as no match. Example:
            // the text "ord" keeps a component named "Orders" even when its friendly name is null.
            _componentsViewModel.FilteredComponents = new ObservableCollection<ComponentViewModel>(
                _componentsViewModel.Components.Where(c =>
                    (c.ComponentName?.Contains(text, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    (c.ComponentFriendlyName?.Contains(text, StringComparison.OrdinalIgnoreCase) ?? false)));
        }
    }
}
