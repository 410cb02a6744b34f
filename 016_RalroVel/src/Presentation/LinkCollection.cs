using System.Collections.ObjectModel;

namespace RalroVel.Presentation
{
    public class LinkCollection : ObservableCollection<Link>
    {
    }
}
