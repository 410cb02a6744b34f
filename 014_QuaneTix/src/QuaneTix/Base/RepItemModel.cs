/*
 * Holds one report row as bindable properties: five text fields and thirteen boolean image flags.
 * Every setter stores the value and then passes the property's exact name to the inherited
 * OnPropertyChanged. QuaneTixViewModel.LoadData fills one instance per XML record, copying four of
 * the text fields and setting at most one image flag. The view model's sorting methods then order
 * instances by those text fields.
 */
using System;

namespace QuaneTix.Base
{
    public class RepItemModel : SyraTro.Base.ModelBase
    {

        #region プロパティ

        //Item名
        private String itemName = String.Empty;
        public String ItemName
        {
            get { return itemName; }
            set
            {
                itemName = value;
                // The string passed here must match the property name exactly, or a binding on
                // ItemName is not told of the change. The setter does no equality check first, so
                // assigning the same value notifies again; the other setters below behave the same
                // way.
                OnPropertyChanged("ItemName");
            }
        }

        //日時
        private String datetime = String.Empty;
        /// <summary>
        /// Kept as text, so sorting on it in QuaneTixViewModel compares characters, not dates.
        /// Descending, "2021/10/01" precedes "2021/09/30" because '1' is greater than '0' at the
        /// sixth character. Without zero padding, "2021/9/30" precedes "2021/10/01" because '9' is
        /// greater than '1'.
        /// </summary>
        public String Datetime
        {
            get { return datetime; }
            set
            {
                datetime = value;
                OnPropertyChanged("Datetime");
            }
        }

        // カテゴリ
        private String itemcategory = String.Empty;
        /// <summary>
        /// Sort key for sortItem index 1; it defaults to an empty string, not null, so an unset
        /// value still compares without a null.
        /// </summary>
        public String ItemCategory
        {
            get { return itemcategory; }
            set
            {
                itemcategory = value;
                OnPropertyChanged("ItemCategory");
            }
        }

        private String manual = String.Empty;
        /// <summary>
        /// Sort key for sortItem index 2, filled from the fourth child node of each XML record.
        /// </summary>
        public String Manual
        {
            get { return manual; }
            set
            {
                manual = value;
                OnPropertyChanged("Manual");
            }
        
        }

        private String result=String.Empty;
        /// <summary>
        /// Sort key for sortItem index 3, filled from the fifth child node of each XML record.
        /// </summary>
        public String Result
        {
            get { return result; }
            set
            {
                result = value;
                OnPropertyChanged("Result");
            }
        }

        /// <summary>
        /// Flags 1 to 13 act as one-of-thirteen indicators. LoadData sets only the flag whose
        /// number is the record's code minus 100, so code "101" sets ItemImage1 and "113" sets
        /// ItemImage13. Any other code leaves every flag false, and nothing in the shown code sets
        /// a flag back to false.
        /// </summary>
        private bool itemImage1 = false;
        public bool ItemImage1
        {
            get { return itemImage1; }
            set
            {
                itemImage1 = value;
                OnPropertyChanged("ItemImage1");
            }
        }
        private bool itemImage2 = false;
        public bool ItemImage2
        {
            get { return itemImage2; }
            set
            {
                itemImage2 = value;
                OnPropertyChanged("ItemImage2");
            }
        }
        private bool itemImage3 = false;
        public bool ItemImage3
        {
            get { return itemImage3; }
            set
            {
                itemImage3 = value;
                OnPropertyChanged("ItemImage3");
            }
        }
        private bool itemImage4 = false;
        public bool ItemImage4
        {
            get { return itemImage4; }
            set
            {
                itemImage4 = value;
                OnPropertyChanged("ItemImage4");
            }
        }
        private bool itemImage5 = false;
        public bool ItemImage5
        {
            get { return itemImage5; }
            set
            {
                itemImage5 = value;
                OnPropertyChanged("ItemImage5");
            }
        }
        private bool itemImage6 = false;
        public bool ItemImage6
        {
            get { return itemImage6; }
            set
            {
                itemImage6 = value;
                OnPropertyChanged("ItemImage6");
            }
        }
        private bool itemImage7 = false;
        public bool ItemImage7
        {
            get { return itemImage7; }
            set
            {
                itemImage7 = value;
                OnPropertyChanged("ItemImage7");
            }
        }
        private bool itemImage8 = false;
        public bool ItemImage8
        {
            get { return itemImage8; }
            set
            {
                itemImage8 = value;
                OnPropertyChanged("ItemImage8");
            }
        }
        private bool itemImage9 = false;
        public bool ItemImage9
        {
            get { return itemImage9; }
            set
            {
                itemImage9 = value;
                OnPropertyChanged("ItemImage9");
            }
        }
        private bool itemImage10 = false;
        public bool ItemImage10
        {
            get { return itemImage10; }
            set
            {
                itemImage10 = value;
                OnPropertyChanged("ItemImage10");
            }
        }
        private bool itemImage11 = false;
        public bool ItemImage11
        {
            get { return itemImage11; }
            set
            {
                itemImage11 = value;
                OnPropertyChanged("ItemImage11");
            }
        }
        private bool itemImage12 = false;
        public bool ItemImage12
        {
            get { return itemImage12; }
            set
            {
                itemImage12 = value;
                OnPropertyChanged("ItemImage12");
            }
        }
        private bool itemImage13 = false;
        public bool ItemImage13
        {
            get { return itemImage13; }
            set
            {
                itemImage13 = value;
                OnPropertyChanged("ItemImage13");
            }
        }
        #endregion プロパティ
    }
}
