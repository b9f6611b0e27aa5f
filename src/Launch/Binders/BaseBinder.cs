/*
 * A single callback that receives the finished GameObject.
 */
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;


namespace Civilization.Launch.Binders
{
    public delegate void FinishedCallback(UnityEngine.GameObject go);
}
