using UnityEngine;
using UnityEngine.Events;
using System;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
#if UGUIEXTEND
namespace UnityEngine.UI.Extends{
[AddComponentMenu("UI/Extends/CPhotoImage",51)]
public class CPhotoImage : Image , IReconstruct , IDiscrete
{

    public override Material defaultMaterial
    {
        get
        {
            return UIGraphicExtension.s_defaultMaterial;
        }        
    }
    [SerializeField]
    private Texture m_Texture;
    [SerializeField]
    private string m_TextureName;
    [SerializeField]
    protected string m_SpriteName;

    protected string CurSpriteName;
    protected string CurAtlasName;

    protected Action<bool, VarStore> mLoadedCallBack;

    public string TextureName
    {
        get { return CurAtlasName; }
    }

    public string SpriteName
    {
        get { return CurSpriteName; }
    }

    protected override void Awake()
    {
        base.Awake();
        Reconstruct();
    }

    protected override void OnDestroy()
    {
        destroied = true;
        base.OnDestroy();
    }

    public void SetTexture(string textureName, string spriteName, Action<bool, VarStore> CallBack = null)
    {
        var varStore = VarStore.CreateVarStore();
        varStore.AddString(spriteName);
        varStore.AddString(textureName);
        varStore.AddDelegate(CallBack);
        varStore.AddObject(this);

        // 去掉贴图
        if (string.IsNullOrEmpty(textureName) || string.IsNullOrEmpty(spriteName))
        {
            CurAtlasName = textureName;
            CurSpriteName = spriteName;
            mLoadedCallBack = CallBack;
			SetNull();
			if (mLoadedCallBack != null)
			{
				mLoadedCallBack (false, varStore);
			}
        } else
        if ((CurAtlasName != textureName) || (spriteName != CurSpriteName))
        {
            CurAtlasName = textureName;
            CurSpriteName = spriteName;
            mLoadedCallBack = CallBack;
            AtlasManager.Instance.GetTextureAtlasAsync(textureName, OnLoadedAtlasComplete, varStore);
        }
        else
        {
            mLoadedCallBack = CallBack;
            if (mLoadedCallBack != null)
            {
                mLoadedCallBack(true, varStore);
            }
        }

    }

    void OnLoadedAtlasComplete(TextureAtlas textureAtlas, VarStore varStore)
    {
        if (destroied)
        {
            return;
        }
        if(gameObject ==null || transform == null)
        {
            //Canvas Deatched
            return;
        }
        if (varStore != null)
        {
            var SpriteName = varStore.GetString();
            var TextureName = varStore.GetString();
            var CallBack = varStore.GetDelegate() as Action<bool, VarStore>;
            if (CurAtlasName == TextureName)
            {
                if (CallBack != null)
                {
                    CallBack(true, varStore);
                }
                if (textureAtlas != null)
                {
                    bool res = ChangeSprite(textureAtlas, CurSpriteName);
                }
                else
                {
					Civilization.Launch.Helpers.LogHelper.LogError("CPhotoImage::OnLoadedAtlasComplete textureAtlas is null. textureName = " , TextureName);
                    SetTexture("default");
                }
            }
        }
    }

    public void SetTexture(string textureName, Action<bool, VarStore> CallBack = null)
    {
        SetTexture(textureName, CurSpriteName, CallBack);
    }

    private bool ChangeSprite(TextureAtlas textureAtlas, string spriteName)
    {
        Sprite spriteValue = textureAtlas.GetSprite(spriteName);
        if (spriteValue != null)
        {
            overrideSprite = spriteValue;
            CurSpriteName = spriteName;
            return true;
        }
        return false;
    }
    public virtual void ChangeSprite(string spriteName)
    {
        if (CurSpriteName != spriteName)
        {
            if (string.IsNullOrEmpty(spriteName))
            {
                SetNull();
            }
            else
            {
                var textureAtlas = AtlasManager.Instance.GetTextureAtlas(CurAtlasName);
                if (textureAtlas != null)
                {
                    overrideSprite = textureAtlas.GetSprite(spriteName);
                }
            }
            CurSpriteName = spriteName;
        }
    }

    void SetNull()
    {
        this.sprite = null;
        this.overrideSprite = null;
    }

    public bool Discrete()
    {
        bool res = false;
        if (sprite != null)
        {
            sprite = null;
            res = true;
        }
        if (m_Texture != null)
        {
            m_Texture = null;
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
        //资源有更新
        if (CurSpriteName != m_SpriteName || CurAtlasName != m_TextureName)
        {
            if (!string.IsNullOrEmpty(m_TextureName) && !string.IsNullOrEmpty(m_SpriteName))
            {
                var textureAtlas = AtlasManager.Instance.GetTextureAtlas(m_TextureName);
                if (textureAtlas != null)
                {
                    var spriteValue = textureAtlas.GetSprite(m_SpriteName);

                    if (spriteValue != null)
                    {
                        CurSpriteName = m_SpriteName;
                        CurAtlasName = m_TextureName;
                        sprite = spriteValue;
                        m_Texture = sprite.texture;
                    }
                }
                //这里采用Destroy有引擎段错误
                return true;
            }
            sprite = null;
        }
        return false; 
    }

    static Material globalGrayMat;
    bool isGray;
    public void SetGray(bool isGray)
    {
        this.isGray = isGray;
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
        protected bool destroied;
    }
}
#endif
