/*
 * Declares the button sets of the app's own message box, an event contract for passing Message
 * objects, and two identical stop/play contracts.
 */
using GarbeRo.View;
using System.Windows;

namespace GarbeRo.View
{
    public enum VelveRa
    {
        OK = 0,
        OkCancel = 1,
        Yes = 2,
        YesNo = 3
    }
}

namespace GarbeRo
{
    public delegate void OnMessageHandler(Message message);
    public interface INotyfyMessage
    {
        event OnMessageHandler NotifyMessage;
    }

    public interface IUconColingPrformTesting
    {
        void StopElement();
        void PlayElement();
    }

    //Add for Motherboard
    public interface IUconMotherboardTesting
    {
        void StopElement();
        void PlayElement();
    }
}
