/*
 * Wraps a GameObject as an ISubUI, passing 0, false and false to the base constructor; each
 * lifecycle override only calls the base implementation.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.EventSystems;

public class CollectPosUI : ISubUI
{
    public CollectPosUI(GameObject go) : base(go, 0, false, false)
    {
    }
    public override void OnStart()
    {
        base.OnStart();
    }

    public override void Open(VarStore store)
    {
        base.Open(store);
    }

    public override void Close()
    {
        base.Close();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
