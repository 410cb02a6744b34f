/*
 * Holds a category title and number, and raises PropertyChanged with the property's name on every
 * set, even when the value is unchanged, so WPF bindings refresh. The null check before raising
 * lets the setters run when nothing is subscribed.
 */
using System.Collections
.Generic;
using System.ComponentModel;

namespace GarbeRo
{
    public class Category : INotifyPropertyChanged
    {
        private string title;
        private int category_Num;
        public event PropertyChangedEventHandler PropertyChanged;


        public int Category_Num
        {

            get
            {
                return this.category_Num;

            }

            set
            {

                this.category_Num = value;

                if (this.PropertyChanged != null)
                {

                    this.PropertyChanged(this, new PropertyChangedEventArgs("Category_Num"));

                }

            }

        }

        public string Title
        {

            get
            {
                return this.title;

            }

            set
            {

                this.title = value;

                if (this.PropertyChanged != null)
                {

                    this.PropertyChanged(this, new PropertyChangedEventArgs("Title"));

                }

            }

        }
    }
}
