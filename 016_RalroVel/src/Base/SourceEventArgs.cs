using System;

namespace RalroVel.Base
{
    /// <summary>
    /// Carries the new source Uri of TLPWindow.SelectedSourceChanged.
    /// </summary>
    public class SourceEventArgs : EventArgs
    {
        public SourceEventArgs(Uri source)
        {
            Source = source;
        }

        public Uri Source { get; private set; }
    }
}
