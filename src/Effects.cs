/*
 * Hands out pooled visual effects by integer type and returns them to the pool when done. A
 * request takes an object from the pool, or on a miss instantiates the prefab for the coin type.
 * Show places and activates it, and for coins tweens it upward. The tween's completion calls
 * Recover.
 */
using UnityEngine;
using IceEngine;
using IceEngine.Utils;

public sealed class Effects
{
    /// <summary>
    /// ECoin 金币
    /// </summary>
    public const int E_COIN = 101;

    private const string COIN_FORMAT = "+{0}";

    #region privite methods
    private Effects()
    {
    }
    #endregion

    #region public methods
    public static GameObject GetEffect(int type)
    {
        // Pool lookup comes first; on a miss only E_COIN has a prefab to load, so any other type
        // leaves obj null.
        GameObject obj = SafeObjPool<GameObject>.Get(type);


        if(obj == null)
        {
            switch (type)
            {
                case E_COIN:
                    obj = GameObject.Instantiate(Resources.Load("Effects/E_COIN")) as GameObject;
                    break;
            }
        }
        return obj;
    }

    /// <summary>
    /// 显示效果
    /// </summary>
    /// <param name="type">类型</param>
    /// <param name="position">位置</param>
    /// <param name="args">参数（暂不知意义）</param>
    public static void Show(int type, Vector3 position, params object[] args)
    {
        GameObject fx = GetEffect(type);
        fx.transform.position = position;
        fx.SetActiveRecursively(true);

        switch(type)
        {
            case E_COIN:
                // The coin rises 3 units and moves 1 forward over 0.5 seconds, then the completion
                // callback hands it back to the pool.
                position.y += 3f;
                position.z += 1f;
                Go.to(fx.transform, 0.5f, new GoTweenConfig()
					.position(position, false)
						.onComplete(delegate(AbstractGoTween c)
                        {
                            Recover(type,fx);
                        })
                    );


                break;
        }
    }

    /// <summary>
    /// 让效果停止回收到对象池
    /// </summary>
    /// <param name="type"></param>
    /// <param name="obj"></param>
    public static void Recover(int type, GameObject obj)
    {
        // The object is deactivated before pooling so a reused one stays hidden until Show
        // activates it again.
        obj.SetActiveRecursively(false);
        SafeObjPool<GameObject>.Add(type, obj);
    }
    #endregion
}
