// Receiver of the events that ListenerManager sends.
namespace RennoTro
{
    public interface IListener
    {
        bool HandleEvent(string eventName, object data);
    }
}
