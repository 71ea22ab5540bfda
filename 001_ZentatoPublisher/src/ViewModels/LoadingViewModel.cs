/*
 * Holds the text for a loading display. It starts from the localized Loading resource and notifies
 * bindings only when a different string is assigned.
 */
using Zentato.Publisher.Resources.PublisherResources;

namespace Zentato.Publisher.ViewModels
{
    internal class LoadingViewModel : ViewModelBase
    {
        private string _loadingText;

        public string LoadingText
        {
            get => _loadingText;

            set
            {
                if (value != _loadingText)
                {
                    _loadingText = value;
                    this.RaisePropertyChanged(() => LoadingText);
                }
            }
        }

        public LoadingViewModel()
        {
            _loadingText = PublisherResources.Loading;
        }
    }
}
