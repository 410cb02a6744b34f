/*
 * Holds a link target Uri on a Displayable item and raises a change notification named Source only
 * when a different Uri is assigned.
 */
using System;
using RalroVel.Presentation;

namespace RalroVel
{
    public class Link : Displayable
    {
        private Uri source;

        public Uri Source
        {
            get
            {
                return source;
            }
            set
            {
                if (source != value)
                {
                    source = value;

                    OnPropertyChanged("Source");
                }
            }
        }
    }
}
