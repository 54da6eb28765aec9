/*
 * Base for view models: OnPropertyChanged raises PropertyChanged with the given name so WPF
 * bindings reread that property; Dispose is an empty virtual hook.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BT910.ViewModels;

public class ViewModelBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public virtual void Dispose()
    {
    }
}
