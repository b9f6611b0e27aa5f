/*
 * Holds the string names of UI layers and the short depth bands that GuiSystem uses to order
 * panels.
 */
namespace Civilization.Core.UI
{
    public class GUILayer
    {
        public const string UIMain = "UIMain";

        public const string UI = "UI";

        public const string UI2 = "UIEffect";

        public const string UIDialogue = "Dialogue";//特殊层级 解决粒子被对话盖住的问题 放在EarlyZ之上

        public const string EarlyZ = "EarlyZ";

        /// <summary>
        /// 基础Prompt，用于提示信息，如Toast等
        /// </summary>
        public const string UIPrompt = "UIPrompt";

        /// <summary>
        /// UIModel，用于物体旋转，没有3D相机
        /// </summary>
        public const string UIModel = "UIModel";

        /// <summary>
        /// 过场动画
        /// </summary>
        public const string UICG = "CG";
    }

    public class Depth
    {
        /// <summary>
        /// Exit equals short.MaxValue and Lowest2 equals short.MinValue. GuiSystem.SetPanelDeep
        /// uses Exit, Guide, Highest and Lowest as fixed depths. It uses Higher, High, Middle and
        /// Low as bases with a growing offset, and leaves any other value, Lowest2 included,
        /// unchanged.
        /// </summary>
        public const short Deep_Exit = 32767;
        public const short Deep_Guide = 32766;
        public const short Deep_Highest = 29767;
        public const short Deep_Higher = 27767;
        public const short Deep_High = 22767;
        public const short Deep_Middle = 0;
        public const short Deep_Low = -12768;
        public const short Deep_Lowest = -30768;

        public const short Deep_Lowest2 = -32768;
    }
}
