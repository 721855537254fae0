using System;
using System.Collections.Generic;
using IceEngine.Interfaces;

namespace IceEngine.Patterns
{
    /// <summary>
    /// Handles the notifications it lists; registered with the Facade.
    /// </summary>
    public abstract class Mediator
    {
        public abstract int[] ListNotificationInterests();

        public abstract void HandleNotification(int id, object body);
    }

    /// <summary>
    /// Delivers each notification to every registered mediator that lists its id.
    /// </summary>
    public class Facade : INotifier
    {
        private static Facade _instance;
        private readonly List<Mediator> mediators = new List<Mediator>();

        public static Facade Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Facade();
                return _instance;
            }
        }

        /// <summary>
        /// A mediator of the same class replaces the one registered before, so a reloaded scene
        /// leaves no stale handler.
        /// </summary>
        public void RegisterMediator(Mediator mediator)
        {
            mediators.RemoveAll(m => m.GetType() == mediator.GetType());
            mediators.Add(mediator);
        }

        public void SendNotification(int id, object body = null)
        {
            // A snapshot, so a handler may register mediators meanwhile.
            foreach (Mediator mediator in mediators.ToArray())
            {
                if (Array.IndexOf(mediator.ListNotificationInterests(), id) >= 0)
                    mediator.HandleNotification(id, body);
            }
        }
    }
}
