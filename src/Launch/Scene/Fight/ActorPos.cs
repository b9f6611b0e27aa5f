using System.Runtime.InteropServices;
using UnityEngine;

namespace Civilization.Launch.Scene.Fight
{
    /// <summary>
    /// A position (or velocity) of a battle unit as the battle library reads and writes it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ActorPos
    {
        public Vector3 position;

        public ActorPos(Vector3 position)
        {
            this.position = position;
        }
    }
}
