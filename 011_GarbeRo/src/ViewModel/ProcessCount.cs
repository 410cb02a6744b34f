/*
 * Holds a countdown of whole seconds: ProcessCountDown takes one second and reports whether any
 * remained, stopping at zero.
 */
namespace GarbeRo.ViewModel
{
    public class ProcessCount
    {
        private int _TotalSecond;
        public int TotalSecond
        {
            get { return _TotalSecond; }
            set { _TotalSecond = value; }
        }

        public ProcessCount(int totalSecond)
        {
            this._TotalSecond = totalSecond;
        }
        public bool ProcessCountDown()
        {
            if (this._TotalSecond == 0)
                return false;
            this._TotalSecond--;
            return true;
        }
        public string GetSecond()
        {
            // Seconds within the current minute as two digits: 75 gives "15", 5 gives "05".
            return string.Format("{0:D2}", this._TotalSecond % 60);
        }
    }
}
