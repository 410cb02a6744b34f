using RalroVel.Base;

namespace RalroVel.Presentation
{
    /// <summary>
    /// An item with a name to show, such as a Link.
    /// </summary>
    public abstract class Displayable : NotifyPropertyChanged
    {
        private string displayName;

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                if (displayName != value)
                {
                    displayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }
    }
}
