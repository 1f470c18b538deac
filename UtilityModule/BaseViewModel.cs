/*
 * Base of the view models: raises PropertyChanged by name and disposes once through the
 * Dispose(bool) pattern, which derived classes override.
 */
using System;
using System.ComponentModel;

namespace UtilityModule
{
    public abstract class BaseViewModel : INotifyPropertyChanged, IDisposable
    {
        protected bool _disposed;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            _disposed = true;
        }
    }
}
