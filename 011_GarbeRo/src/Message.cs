/*
 * Pairs an integer code with an arbitrary payload object.
 */
namespace GarbeRo
{
    public class Message
    {
        public Message(int what, object obj)
        {
            this.What = what;
            this.Obj = obj;
        }

        public int What { get; set; }

        public object Obj { get; set; }
    }
}
