/*
 * Holds one NPC row of configuration: its identity, city type, script, job, display assets, birth
 * area, birth point and facing, talk entry and a single-direction flag. Each value sits in a
 * private field marked for Unity serialization and is exposed through a get-only property. The row
 * can therefore only be filled by deserialization, and it stays read-only to the rest of the game.
 */
using Civilization.Launch.Define;
using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// NPC配置表类
    /// </summary>
    [Serializable]
    public class NpcInfo
    {
        /// <summary>
        /// Row key, read through NpcID.
        /// </summary>
        [SerializeField]
        private int mNpcID;
        [SerializeField]
        private int mCityType;//			NPC城市类型
        /// <summary>
        /// Read through ImmediatelyCreate, whose doc describes it as whether the city is created
        /// directly; it is false when the data leaves it unset.
        /// </summary>
        [SerializeField]
        private bool mImmediatelyCreate;
        [SerializeField]
        private string mScript;//			NPC脚本表示例
        [SerializeField]
        private int mJob;//				NPC职务
        [SerializeField]
        private string mHeadIcon;//		玩家头像
        [SerializeField]
        private string mName;//			NPC姓名
        [SerializeField]
        private string mModel;//			NPC模型
        [SerializeField]
        private int mBronAreaID;//			出生地
        [SerializeField]
        private int mBronPointID;//			出生位置
        [SerializeField]
        private int mTalkID;//			对话
        /// <summary>
        /// Has no trailing note here; the BronAction property documents it as a browse action name.
        /// </summary>
        [SerializeField]
        private string mBronAction;
        /// <summary>
        /// Stored as the GameDefine.Direction enum type rather than as a raw int.
        /// </summary>
        [SerializeField]
        private GameDefine.Direction mBronDirection;
        /// <summary>
        /// Read through SingleDir, which marks the model as having only one facing direction.
        /// </summary>
        [SerializeField]
        private bool mSingleDir;

        /// <summary>
        /// Sets nothing. Unity's serializer fills the private fields, and because no property has a
        /// setter, deserialization is the only way values get in.
        /// </summary>
        public NpcInfo() { }

        /// <summary>
        /// NPCID
        /// </summary>
        public int NpcID { get { return mNpcID; } }

        /// <summary>
        /// NPC城市类型
        /// </summary>
        public int CityType { get { return this.mCityType; } }

        /// <summary>
        /// 是否直接创建城池
        /// </summary>
        public bool ImmediatelyCreate { get { return this.mImmediatelyCreate; } }

        /// <summary>
        ///  NPC脚本表示例
        /// </summary>
        public string Script { get { return mScript; } }

        /// <summary>
        /// NPC职务
        /// </summary>
        public int Job { get { return this.mJob; } }

        /// <summary>
        /// 玩家头像
        /// </summary>
        public string HeadIcon { get { return this.mHeadIcon; } }

        /// <summary>
        /// NPC姓名
        /// </summary>
        public string Name { get { return this.mName; } }

        /// <summary>
        /// NPC模型
        /// </summary>
        public string Model { get { return mModel; } }

        /// <summary>
        /// 出生地
        /// </summary>
        public int BronAreaID { get { return mBronAreaID; } }

        /// <summary>
        /// 出生位置
        /// </summary>
        public int BronPointID { get { return mBronPointID; } }

        /// <summary>
        /// 对话
        /// </summary>
        public int TalkID { get { return this.mTalkID; } }

        /// <summary>
        /// 浏览动作
        /// </summary>
        public string BronAction
        {
            get { return this.mBronAction; }
        }

        /// <summary>
        /// 出生朝向
        /// </summary>
        public GameDefine.Direction BronDirection
        {
            get { return this.mBronDirection; }
        }

        /// <summary>
        /// 模型是否单方向模型
        /// </summary>
        public bool SingleDir
        {
            get { return this.mSingleDir; }
        }
    }
}
