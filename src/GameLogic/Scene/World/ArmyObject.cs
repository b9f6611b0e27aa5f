/*
 * Declares a base army object whose constructor and every Play overload (by animation name,
 * direction, or current and target positions) have empty bodies, so any behaviour comes from
 * derived types.
 */
namespace Civilization.GameLogic.Scene.World
{
    using Civilization.Launch.Define;
    using UnityEngine;

    public class ArmyObject
    {
        public ArmyObject()
        {
        }

        public virtual void Play(string strAnimation)
        {
        }

        public virtual void Play(string strAnimation, GameDefine.Direction dire)
        {
        }

        public virtual void Play(Vector3 cPos, Vector3 tPos)
        {
        }

        public virtual void Play(Vector3 cPos, Vector3 tPos, string strAnimation)
        {
        }

        public virtual void Play(GameDefine.Direction dire)
        {
        }
    } 
}
