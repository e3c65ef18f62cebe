using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MyLibrary.ViewModels
{
    /// <summary>
    /// Base of the view models: property change notification and the last exception a command
    /// logged.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Exception LastException { get; protected set; }

        protected void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
