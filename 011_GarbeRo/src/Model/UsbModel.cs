/*
 * Bindable USB test state. Each property setter stores its value and then raises OnPropertyChanged
 * from ModelBase under the property's own name, so bound views refresh on every assignment.
 * Setters raise the event even when the new value equals the old one. SencondValue is the one
 * exception, since it rejects null.
 */
using GarbeRo.Base;

namespace GarbeRo.Model
{
    public class UsbModel : ModelBase
    {
       /// <summary>
       /// The two counters start at 0 until a caller assigns them.
       /// </summary>
       private int txtusbsuMNum;
       private string sencondValue;
       private int usbsuessNum; 
       /// <summary>
       /// The three string fields start as empty strings. sencondValue starts as null, and because
       /// its setter rejects null it can never return to null once set.
       /// </summary>
       string itemName = string.Empty;
       string result = string.Empty;
       string progress = string.Empty;

        public string usbItemName
        {
            get { return itemName; }
            set
            {
                itemName = value;
                OnPropertyChanged("usbItemName");
            }
        }

        public string usbResult
        {
            get { return result; }
            set
            {
                result = value;
                OnPropertyChanged("usbResult");
            }
        }
       
       public string usbProgress
        {
            get { return progress; }
            set
            {
                progress = value;
                OnPropertyChanged("usbProgress");
            }
        }

       public int TxtusbsuMNum
        {
            get { return this.txtusbsuMNum; }
            set {
                this.txtusbsuMNum = value;
                OnPropertyChanged("TxtusbsuMNum");
            }
        }

        public string SencondValue
        {
            get { return this.sencondValue; }
            set
            {
                // A null assignment is ignored: the old value stays and no change notification is
                // raised.
                if (value != null)
                {
                    this.sencondValue = value;

                    OnPropertyChanged("SencondValue");
                }
            }
        }
        public int UsbsuessNum
        {
            get { return this.usbsuessNum; }
            set
            {
                this.usbsuessNum = value;
                OnPropertyChanged("UsbsuessNum");
            }
        }
        public override string ToString()
        {
            return base.ToString();
           
        }
    }
}
