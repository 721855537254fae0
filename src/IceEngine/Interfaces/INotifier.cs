/*
 * Posts a notification by id with an optional body; Facade implements it.
 */
namespace IceEngine.Interfaces
{
    public interface INotifier
    {
        void SendNotification(int id, object body = null);
    }
}
