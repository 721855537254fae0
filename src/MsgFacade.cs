/*
 * Static message hub that delivers each message to every registered mediator, pruning null entries
 * as it goes.
 */
using UnityEngine;
using System.Collections.Generic;

public class MsgFacade
{
    #region enums
    public enum MsgType
    {
        UpdatePromotionUrl,
    }
    #endregion

    #region private vars
    static List<MsgMediator> mediators = new List<MsgMediator>();
    #endregion

    public static void sendMsg(MsgType msgId, object body = null, System.Action action = null)
    {
        // Iterates backwards so RemoveAt on a null entry does not shift the entries still to be
        // visited.
        for (int i = mediators.Count - 1; i >= 0; --i)
        {
            if (mediators[i] == null)
            {
                mediators.RemoveAt(i);
            }
            else
            {
                mediators[i].handleMsg(msgId, body, action);
            }
        }
    }

    /// <summary>
    /// Registering the same mediator twice has no effect, so each message reaches it only once.
    /// </summary>
    public static void registorMediator(MsgMediator mediator)
    {
        if (mediators.Contains(mediator)) return;

        mediators.Add(mediator);
    }

    public static void removeMediator(MsgMediator mediator)
    {
        mediators.Remove(mediator);
    }
}
