/*
 * Base for data-contract models that raise PropertyChanged with a trimmed property name so bound
 * views refresh; a subclass may pass another object as the sender.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GarbeRo.Base
{
    [DataContract(IsReference = true)]
    public abstract class ModelBase : INotifyPropertyChanged
    {
        protected void OnPropertyChanged(string propertyName)
        {
            // propertyName must not be null, as it is trimmed.
            OnPropertyChanged(this, propertyName.Trim());
        }

        protected void OnPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName.Trim()));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
