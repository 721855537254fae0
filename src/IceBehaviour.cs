/*
 * Helpers for behaviours: an Invoke that takes a delegate, a GetComponent typed to an interface,
 * and a scene-wide search for components that implement an interface.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class IceBehaviour : MonoBehaviour  {

    public delegate void Task();

    public void Invoke(Task task, float time)
    {
        // Only the method name is passed on, so Unity calls a method of that name on this
        // component, not on the delegate's target.
        base.Invoke(task.Method.Name, time);
    }

    public I GetInterfaceComponent<I>() where I : class
    {
        return GetComponent(typeof(I)) as I;
    }

    public static List<I> FindObjectsOfInterface<I>() where I : class
    {
       
        MonoBehaviour[] monoBehaviours = FindObjectsOfType(typeof(MonoBehaviour)) as MonoBehaviour[];
        List<I> list = new List<I>();
        
        foreach(MonoBehaviour behaviour in monoBehaviours){
            I component = behaviour.GetComponent(typeof(I)) as I;
            if(component != null){
                list.Add(component);
            }
        }

        return list;
    }

}
