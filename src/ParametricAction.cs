/*
 * Bundles a one-object callback with the argument meant for it, so both can be stored or passed as
 * one value.
 */
using UnityEngine;

public struct ParametricAction
{
    /// <summary>
    /// A default instance of this struct leaves this null, so check it before invoking.
    /// </summary>
    public System.Action<System.Object> TheAction;
    public System.Object Parameter;

    public ParametricAction(System.Action<System.Object> action, System.Object parameter)
        
    {
        this.TheAction = action;
        this.Parameter = parameter;
    }
}
