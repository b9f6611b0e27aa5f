/*
 * Sets up screen size for the game. AdjustResolution reads the screen size once, shrinks it to fit
 * within a 1600×1152 limit while keeping the aspect ratio, and applies it with
 * Screen.SetResolution. The chosen size is stored in currentResolution. The width and height
 * properties return that stored size once it is set and fall back to the live screen size before
 * that. InitUiCamera sizes an orthographic UI camera from those values against a 1280×720 design
 * canvas. The safe-area properties expose four static margins.
 */
using UnityEngine;
using Civilization.Launch.Helpers;

namespace Civilization.Launch.Utils
{
    /// <summary>
    /// 分辨率工具
    /// </summary>
    public class Resolution
    {
        /// <summary>
        /// UI原始画布高度
        /// </summary>
        private const float ORIGIN_UI_HEIGHT = 720f;
        /// <summary>
        /// UI原始画布宽度
        /// </summary>
        private const float ORIGIN_UI_WIDTH = 1280f;

        /// <summary>
        /// 适配分辨率
        /// </summary>
        public static void AdjustResolution()
        {
            LogHelper.LogWarning("before init Resolution = ", Screen.currentResolution, "  width = ", Screen.width, "  height = ", Screen.height, "  safeArea = ", Screen.safeArea);

            Vector2 originalresolution = new Vector2();
            originalresolution.x = Screen.width;
            originalresolution.y = Screen.height;

            originalResolution = originalresolution;

            Radio = originalresolution.x / originalresolution.y;

            // If either side is over the limit, the side that bounds the aspect ratio is clamped.
            // For example, 2560×1440 has ratio 1.78, which is above 1600/1152 = 1.39. Width is
            // then clamped to 1600 and height becomes 1600/1.78 = 900.
            if (originalresolution.x > LimitResolution.x || originalresolution.y > LimitResolution.y)
            {
                float limitRadio = LimitResolution.x / LimitResolution.y;

                float originalRadio = originalresolution.x / originalresolution.y;

                if (originalRadio > limitRadio)
                {
                    currentResolution.x = LimitResolution.x;
                    currentResolution.y = LimitResolution.x / originalRadio;
                }
                else
                {
                    currentResolution.y = LimitResolution.y;
                    currentResolution.x = LimitResolution.y * originalRadio;
                }
            }
            else
            {
                // Screens within the limit keep their size. They are still passed to SetResolution
                // below.
                Vector2 current = new Vector2();
                current.x = Screen.width;
                current.y = Screen.height;
                currentResolution = current;
            }
            // The values are cast to int, so fractions are truncated. The current full-screen mode
            // is kept.
            Screen.SetResolution((int)currentResolution.x, (int)currentResolution.y, Screen.fullScreen);
            LogHelper.LogWarning("currentResolution = ", currentResolution);
        }

        /// <summary>
        /// 初始化UI相机适配
        /// </summary>
        /// <param name="uiCamera"></param>
        public static void InitUiCamera(Camera uiCamera)
        {
            if (uiCamera != null)
            {
                // These are the width and height after adjustment, if AdjustResolution has run.
                float fScreenRatio = (float)width / height;
                float fStandardRatio = 16f / 9f;
                if (fScreenRatio >= fStandardRatio)
                {
                    // This simplifies to 720 / height. A 1920×1080 screen gives 0.667, so one
                    // world unit covers 1.5 pixels of the screen height.
                    uiCamera.orthographicSize = ORIGIN_UI_HEIGHT / 2f / height * 2f;
                }
                else
                {
                    // Narrower screens fit the 1280 design width instead, which works out to 1280
                    // / width.
                    uiCamera.orthographicSize = ORIGIN_UI_WIDTH / 2f / width * 2f;
                }
            }
        }

        /// <summary>
        /// 用于处理全面屏适配
        /// </summary>
        private static float fLeftSafeX = 0;
        private static float fRightSafeX = 0;
        private static float fTopSafeY = 0;
        private static float fBottomSafeY = 0;


        /// <summary>
        /// 用于处理全面屏适配
        /// </summary>
        public static bool HasSafe
        {
            // True as soon as any margin is positive.
            get { return fLeftSafeX > 0 || fRightSafeX > 0 || fBottomSafeY > 0 || fTopSafeY > 0; }
        }

        /// <summary>
        /// 用于处理全面屏适配
        /// </summary>
        public static float LeftSafe
        {
            get { return fLeftSafeX; }
        }


        /// <summary>
        /// 用于处理全面屏适配
        /// </summary>
        public static float RightSafe
        {
            get { return fRightSafeX; }
        }


        /// <summary>
        /// 用于处理全面屏适配
        /// </summary>
        public static float BottomSafe
        {
            get { return fBottomSafeY; }
        }


        /// <summary>
        /// 用于处理全面屏适配
        /// </summary>
        public static float TopSafe
        {
            get { return fTopSafeY; }
        }


        //当前屏幕分辨率
        private static Vector2 currentResolution = Vector2.zero;

        //限制的屏幕分辨率
        private static Vector2 LimitResolution = new Vector2(1600, 1152);

        //原始分辨率
        private static Vector2 originalResolution = Vector2.zero;

        //屏幕分辨率的宽
        public static int width
        {
            get
            {
                // Zero means AdjustResolution has not run yet, so the live Screen value is used.
                // height follows the same rule.
                if (currentResolution.x > 0)
                {
                    return (int)currentResolution.x;
                }
                else
                {
                    return Screen.width;
                }
            }
        }

        //屏幕分辨率的高
        public static int height
        {
            get
            {
                if (currentResolution.y > 0)
                {
                    return (int)currentResolution.y;
                }
                else
                {
                    return Screen.height;
                }
            }
        }

        private static float Radio;

    }

}
