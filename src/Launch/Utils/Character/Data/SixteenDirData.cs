/*
 * Adds nothing to MultidireData, so controllers that cast to MultidireData accept it unchanged.
 */
using Civilization.Launch.Define;
using UnityEngine;
using UnityEngine.Serialization;

namespace Civilization.Launch.Utils.Character.Data
{
    public class SixteenDirData : MultidireData
    {
        public SixteenDirData()
        {
        }
    }
}
