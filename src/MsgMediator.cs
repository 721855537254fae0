using UnityEngine;

/// <summary>
/// Receives MsgFacade messages once registered with MsgFacade.registorMediator.
/// </summary>
public abstract class MsgMediator : MonoBehaviour
{
    public abstract void handleMsg(MsgFacade.MsgType msgId, object body, System.Action action);
}
