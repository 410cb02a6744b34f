/*
 * One row of the information list: a display label and its value, both starting as empty strings,
 * and each setter raises OnPropertyChanged with the property name so bound views refresh.
 */
namespace SyraTro.Base
{
    public class ItemModel : ModelBase
    {
        private string itemName = string.Empty;
        public string ItemName
        {
            get
            {
                return itemName;
            }
            set
            {
                itemName = value;
                OnPropertyChanged("ItemName");
            }
        }

        private string result = string.Empty;
        public string Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
                OnPropertyChanged("Result");
            }
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
