/*
 * Describes one style entry from the XML config. The constructor reads every attribute once into
 * fields and properties. Comma-separated strings become image-name arrays, and semicolon-separated
 * strings become per-entry offset and scale arrays. IntPrice, MaxLevel and CurrentLevel are worked
 * out again on each access, and CurrentLevel also asks ChangeSkinPanelService for the owned
 * style's level.
 */
using System;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    [Serializable]
    public class StyleConfInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mType;
        [SerializeField]
        private string mName;
        [SerializeField]
        private string mPrice;
        [SerializeField]
        private int mIsInit;
        [SerializeField]
        private string mBuff;
        [SerializeField]
        private int mEpoch;
        [SerializeField]
        private int mLevel;
        /// <summary>
        /// Without SerializeField, this private Vector3 is not included in Unity serialization,
        /// unlike its neighbours.
        /// </summary>
        private Vector3 mPos;
        [SerializeField]
        private string mImg;

        public StyleConfInfo(XMLNode table)
        {
            mID = API.StringHelper.IntParse(table.GetValue("@ID"),0);
            mType = API.StringHelper.IntParse(table.GetValue("@Type"), 0);
            // Name is taken from the Desc attribute.
            mName = table.GetValue("@Desc");
            mImg = table.GetValue("@Img");
            mPrice = table.GetValue("@Price");
            // IsInit holds the value of the ObtainMode attribute.
            mIsInit = API.StringHelper.IntParse(table.GetValue("@ObtainMode"), 0);
            mBuff = table.GetValue("@Buff");
            mEpoch = API.StringHelper.IntParse(table.GetValue("@Epoch"), 0);
            mLevel = API.StringHelper.IntParse(table.GetValue("@Level"), 0);
            mPos = API.StringHelper.Vector3Parse(table.GetValue("@Pos"));



            // BlueImgArray splits the same Img attribute as ImgArray. A null Img gives an empty
            // array here, but an empty string gives one empty entry. ImgArray, by contrast, gives
            // an empty array in both cases.
            this.BlueImgArray = mImg != null ? mImg.Split(',') : new string[0];
            string redImgStr = table.GetValue("@RedImg");
            if (!string.IsNullOrEmpty(redImgStr))
                this.RedImgArray = redImgStr.Split(',');
            else
                this.RedImgArray = new string[0];

            string img = table.GetValue("@Img");
            if (!string.IsNullOrEmpty(img))
                this.ImgArray = img.Split(',');
            else
                this.ImgArray = new string[0];

            // Offsets and scales are semicolon-separated lists. A missing attribute yields an
            // empty array rather than null.
            this.BlueOffsetArr = ParseVectorArr(table, "@BlueOffset");
            this.RedOffsetArr = ParseVectorArr(table, "@RedOffset");
            this.BlueScaleArr = ParseFloatArr(table, "@BlueScale");
            this.RedScaleArr = ParseFloatArr(table, "@RedScale");
            this.BeUpgrade = API.StringHelper.BoolParse(table.GetValue("@BeUpgrade"));
            this.ImageScale = API.StringHelper.FloatParse(table.GetValue("@ImageScale"));
            this.LandShowOffset = API.StringHelper.ParseVector3(table.GetValue("@LandShowOffset"));
            this.GridOffset = API.StringHelper.ParseVector2(table.GetValue("@GridOffset"));
            this.OrderInLayer = API.StringHelper.IntParse(table.GetValue("@Layer"), 0);
            this.ContinentStyle = API.StringHelper.IntParse(table.GetValue("@ContinentStyle"), 0);
            this.MoveSpeed = API.StringHelper.FloatParse(table.GetValue("@MoveSpeed"));
            this.IdleSpeed = API.StringHelper.FloatParse(table.GetValue("@IdleSpeed"));
        }

        public int ID
        {
            get { return mID; }
        }

        public int Type
        {
            get { return mType; }
        }

        public string Name
        {
            get { return mName; }
        }
        public string Price
        {
            get { return mPrice; }
        }

        public int[] IntPrice
        {
            get
            {
                // Parses Price on each read. Commas separate the values, and empty entries are
                // dropped: "10,,20" gives [10, 20].
                string[] strs = API.StringHelper.Split(Price, ',', StringSplitOptions.RemoveEmptyEntries);
                int[] ints = new int[strs.Length];
                for (int i = 0; i < strs.Length; i++)
                {
                    ints[i] = API.Tools.IntParse(strs[i]);
                }
                return ints;
            }
        }

        public int IsInit
        {
            get { return mIsInit; }
        }
        public string Buff
        {
            get { return mBuff; }
        }

        public int Epoch
        {
            get { return mEpoch; }
        }

        public int Level
        {
            get { return mLevel; }
        }

        public Vector3 Pos
        {
            get { return mPos; }
        }

        public string Img
        {
            get { return mImg; }
        }


        public string[] ImgArray { get; private set; }
        public string[] BlueImgArray { get; private set; }
        public string[] RedImgArray { get; private set; }
        
        public Vector2[] BlueOffsetArr { get; private set; }
        public float[] BlueScaleArr { get; private set; }
        
        public Vector2[] RedOffsetArr { get; private set; }
        public float[] RedScaleArr { get; private set; }


        public float ImageScale { get; private set; }
        public Vector3 LandShowOffset { get; private set; }
        public Vector2 GridOffset { get; private set; }
        public int OrderInLayer { get; private set; }
        public int ContinentStyle { get; private set; }

        public float MoveSpeed { get; private set; }
        public float IdleSpeed { get; private set; }


        /// <summary>
        /// A public field, set from the BeUpgrade attribute and writable by any caller.
        /// </summary>
        public bool BeUpgrade;

        /// <summary>
        /// Splits on ';' and parses each part with Vector2Parse. For example, "a;b" gives a
        /// length-2 array.
        /// </summary>
        private Vector2[] ParseVectorArr(XMLNode table, string key)
        {
            Vector2[] result = new Vector2[0];
            string tempVectorStr = table.GetValue(key);
            if (!string.IsNullOrEmpty(tempVectorStr))
            {
                string[] arr = tempVectorStr.Split(';');
                result = new Vector2[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    result[i] = API.StringHelper.Vector2Parse(arr[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Splits on ';' and parses each part with FloatParse. An empty or missing attribute gives
        /// an empty array.
        /// </summary>
        private float[] ParseFloatArr(XMLNode table, string key)
        {
            float[] result = new float[0];
            string tempFloatStr = table.GetValue(key);
            if (!string.IsNullOrEmpty(tempFloatStr))
            {
                string[] arr = tempFloatStr.Split(';');
                result = new float[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    result[i] = API.StringHelper.FloatParse(arr[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// 返回装扮最大等级
        /// </summary>
        public int MaxLevel
        {
            get
            {
                // Defaults to 4 when Img is null. Otherwise it is the number of comma-separated
                // image entries left after empty ones are removed: "a,b,c" gives 3.
                int level = 4;
                if (mImg != null)
                {
                    var levelArray = API.StringHelper.Split(mImg, ',', StringSplitOptions.RemoveEmptyEntries);
                    if (levelArray != null)
                    {
                        level = levelArray.Length;
                    }
                }
                return level;
            }
        }


        /// <summary>
        /// Starts from the configured Level. If the skin service is available and has an OuterStyle
        /// for this ID, that entry's level replaces it.
        /// </summary>
        public int CurrentLevel
        {
            get
            {
                int level = 1;
                level = Level;
                ChangeSkinPanelService changeSkinpanelService = API.UIService.Get<ChangeSkinPanelService>();
                if (changeSkinpanelService != null)
                {
                    ServerData.OuterStyle outer = changeSkinpanelService.GetOuterStyle(ID);
                    if (outer != null)
                    {
                        level = outer.Level;
                    }
                }
                return level;
            }
        }

    }
}
