namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// An Image whose sprite is named in an ImageAtlas: the atlas and sprite names are serialized,
    /// and ChangeSprite swaps the shown sprite by name within the current atlas.
    /// </summary>
    [AddComponentMenu("UI/Extends/CImage", 50)]
    public class CImage : Image, IDiscrete, IReconstruct
    {
        public override Material defaultMaterial
        {
            get
            {
                return UIGraphicExtension.s_defaultMaterial;
            }
        }

        [SerializeField]
        protected string m_AtlasName;
        [SerializeField]
        protected string m_SpriteName;

        protected string CurAtlasName;
        protected string CurSpriteName;

        public string SpriteName
        {
            get { return m_SpriteName; }
            set { m_SpriteName = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            Reconstruct();
        }

        /// <summary>
        /// Shows the named sprite of the current atlas over the serialized one; an empty name goes
        /// back to the serialized sprite. The same name twice does nothing.
        /// </summary>
        public virtual void ChangeSprite(string spriteName)
        {
            if (CurSpriteName == spriteName)
            {
                return;
            }
            CurSpriteName = spriteName;
            if (string.IsNullOrEmpty(spriteName))
            {
                overrideSprite = null;
                return;
            }
            ImageAtlas imageAtlas = AtlasManager.Instance.GetAtlas(string.IsNullOrEmpty(CurAtlasName) ? m_AtlasName : CurAtlasName);
            if (imageAtlas != null)
            {
                overrideSprite = imageAtlas.GetSprite(spriteName);
            }
        }

        public void ChangeAtlasSprite(string atlasName, string spriteName)
        {
            if (CurAtlasName != atlasName)
            {
                CurAtlasName = atlasName;
                CurSpriteName = null;
            }
            ChangeSprite(spriteName);
        }

        public bool Discrete()
        {
            bool res = false;
            if (sprite != null)
            {
                sprite = null;
                res = true;
            }
            if (overrideSprite != null)
            {
                overrideSprite = null;
                res = true;
            }
            CurSpriteName = string.Empty;
            CurAtlasName = string.Empty;
            return res;
        }

        public bool Reconstruct()
        {
            if (string.IsNullOrEmpty(m_AtlasName) || string.IsNullOrEmpty(m_SpriteName))
            {
                return false;
            }
            if (CurSpriteName == m_SpriteName && CurAtlasName == m_AtlasName)
            {
                return false;
            }
            ImageAtlas imageAtlas = AtlasManager.Instance.GetAtlas(m_AtlasName);
            if (imageAtlas != null)
            {
                sprite = imageAtlas.GetSprite(m_SpriteName);
            }
            CurAtlasName = m_AtlasName;
            CurSpriteName = m_SpriteName;
            return true;
        }

        static Material globalGrayMat;

        public void SetGray(bool isGray)
        {
            if (material.IsGray() != isGray)
            {
                if (isGray)
                {
                    if (globalGrayMat == null)
                    {
                        globalGrayMat = new Material(defaultMaterial);
                        globalGrayMat.SetGray(true);
                    }
                    material = globalGrayMat;
                }
                else
                {
                    material = defaultMaterial;
                }
            }
        }

        /// <summary>
        /// Drops any material set on the image (grey or an effect), back to the default one.
        /// </summary>
        public void ResetMaterials()
        {
            material = defaultMaterial;
        }
    }
}
