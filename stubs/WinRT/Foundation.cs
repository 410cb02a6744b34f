// Stand-in for Windows.Foundation (the Windows Runtime, whose contract package is not served
// here): the event handler type the toast events use.
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
