/*
 * Holds process-wide static settings: UI resolution scaling, per-tier particle values, URL
 * prefixes, and root paths for asset bundles, source resources and streaming resources. All of
 * them are public mutable statics with no locking. Callers read and write them directly or through
 * the paired getters and setters.
 */
using UnityEngine;
using Civilization.Launch.Helpers;

namespace Civilization.Core.Helpers
{
    //UI渲染分辨率配置
    public class ConfigHelper
    {
        public static bool mbUseResolution = false;
        public static float mfResolutionScale = 1.0f;
        public static int MinWidthResolution = 1024;

        public static bool RoleParticle = true;
        public static int ParticleHigh = 40;
        public static int ParticleMiddle = 40;
        public static int ParticleLow = 40;

        public static string mstrPreSuffix = "File://";
        public static string mstrStreamSuffix = "File://";

        public static string mstrAssetBundleRootPath = string.Empty;
        public static string mstrSourceResRootPath = string.Empty;
        public static string mstrStreamResRootPath = string.Empty;

        /// <summary>
        /// These getters and setters wrap fields that are also public, so both ways of access read
        /// and write the same value.
        /// </summary>
        public static string GetSourceRootPath()
        {
            return mstrSourceResRootPath;
        }

        public static void SetSourceRootPath(string strRootPath)
        {
            mstrSourceResRootPath = strRootPath;
        }

        public static string GetStreamRootPath()
        {
            return mstrStreamResRootPath;
        }

        public static void SetStreamRootPath(string strRootPath)
        {
            mstrStreamResRootPath = strRootPath;
        }
    }
}
