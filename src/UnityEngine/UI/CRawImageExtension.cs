using System;
using Civilization.Core.Var;

namespace UnityEngine.UI
{
    public static class CRawImageExtension
    {
        /// <summary>
        /// Loads strPath + fileName into the image (strPath + defFileName when that fails).
        /// </summary>
        public static void SetRawImage(this CRawImage rawImage, string strPath, string fileName, string defFileName = "default", bool nativeSize = false, Action<bool, VarStore> CallBack = null)
        {
            Civilization.GameLogic.API.UITools.SetRawImage(rawImage, strPath, fileName, defFileName, nativeSize, CallBack);
        }
    }
}
