using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Zentato.Publisher.ViewModels
{
    /// <summary>
    /// Base of every view model: change notification, disposal and the phase the phase bar shows.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The phase bar position (a ProcessPhase value) while this view model is shown.
        /// </summary>
        public int ProgressPhaseBarPhase { get; set; }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void Dispose()
        {
        }

        void IDisposable.Dispose()
        {
            Dispose();
        }
    }
}
