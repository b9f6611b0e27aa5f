/*
 * Holds the button look for one troop type in the redeploy view: its number, its name and two
 * image names. All of these are read-only after Unity fills the serialized fields.
 */
using System;
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 部队转职按钮配置表类
    /// </summary>
    [Serializable]
    public class RedeployButtonInfo
    {
        [SerializeField]
        private int id;//	兵种编号
        [SerializeField]
        private string name;//	兵种名称：
        /// <summary>
        /// Per the notes, icon is the base image and bgIcon is the foreground one; keep that
        /// pairing when swapping art.
        /// </summary>
        [SerializeField]
        private string icon;//	按钮底图表现
        [SerializeField]
        private string bgIcon;//	按钮前景图表现

        public RedeployButtonInfo() { }

        /// <summary>
        /// 兵种编号
        /// </summary>
        public int ID
        {
            get { return id; }
        }

        /// <summary>
        /// 兵种名称：
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// 按钮底图表现
        /// </summary>
        public string Icon
        {
            get { return icon; }
        }

        /// <summary>
        /// 按钮前景图表现
        /// </summary>
        public string BgIcon
        {
            get { return bgIcon; }
        }
    }
}
