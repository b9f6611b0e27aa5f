// Stand-in for NGUI's widgets (UIWidget, UISprite, UITexture, UILabel, UIAtlas, NGUI for Unity). There is
// no renderer: widgets keep their size, depth, colour, atlas and sprite, and know the panel above them.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth = 0;
    public int width = 100;
    public int height = 100;

    private UIPanel mPanel;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    /// <summary>
    /// The nearest panel on this object or above it; looked up again after RemoveFromPanel.
    /// </summary>
    public UIPanel panel
    {
        get
        {
            if (mPanel == null && enabled && gameObject.activeInHierarchy)
            {
                for (Transform t = transform; t != null && mPanel == null; t = t.parent)
                {
                    mPanel = t.GetComponent<UIPanel>();
                }
            }
            return mPanel;
        }
    }

    public void RemoveFromPanel()
    {
        mPanel = null;
    }

    /// <summary>
    /// Re-reads the widget's place after it was moved: the panel is looked up from its new parent.
    /// </summary>
    public void FourceUpdate()
    {
        mPanel = null;
        UIPanel p = panel;
    }

    public virtual void MakePixelPerfect() { }
}

public class UISpriteData
{
    public string name = "Sprite";
    public int x = 0;
    public int y = 0;
    public int width = 0;
    public int height = 0;
}

public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial;
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public Texture texture
    {
        get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; }
    }

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        for (int i = 0; i < spriteList.Count; ++i)
        {
            if (spriteList[i].name == name) return spriteList[i];
        }
        return null;
    }
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;

    public Texture mainTexture
    {
        get { return atlas != null ? atlas.texture : null; }
    }

    /// <summary>
    /// Takes the size of the sprite's rectangle in the atlas.
    /// </summary>
    public override void MakePixelPerfect()
    {
        UISpriteData sp = atlas != null ? atlas.GetSprite(spriteName) : null;
        if (sp == null) return;
        width = sp.width;
        height = sp.height;
    }
}

public class UITexture : UIWidget
{
    private Texture mTexture;

    /// <summary>The texture set on the widget, or else its material's.</summary>
    public Texture mainTexture
    {
        get { return mTexture != null ? mTexture : material != null ? material.mainTexture : null; }
        set { mTexture = value; }
    }
    public Material material;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UILabel : UIWidget
{
}

/// <summary>
/// Stand-in for NGUI's UISpriteAnimation: steps the sprite of the UISprite beside it through the atlas's
/// sprites, in name order, at framesPerSecond.
/// </summary>
public class UISpriteAnimation : MonoBehaviour
{
    public int framesPerSecond = 30;
    private bool loop = true;

    private UISprite mSprite;
    private float mDelta = 0f;
    private int mIndex = 0;
    private bool mActive = true;
    private List<string> mSpriteNames = new List<string>();

    protected virtual void Start()
    {
        RebuildSpriteList();
    }

    protected virtual void Update()
    {
        if (!mActive || mSpriteNames.Count < 2 || framesPerSecond <= 0) return;
        mDelta += Mathf.Min(1f, RealTime.deltaTime);
        float rate = 1f / framesPerSecond;
        while (rate < mDelta)
        {
            mDelta -= rate;
            if (++mIndex >= mSpriteNames.Count)
            {
                mIndex = 0;
                mActive = loop;
            }
            if (mActive) mSprite.spriteName = mSpriteNames[mIndex];
        }
    }

    public void RebuildSpriteList()
    {
        if (mSprite == null) mSprite = GetComponent<UISprite>();
        mSpriteNames.Clear();
        if (mSprite != null && mSprite.atlas != null)
        {
            List<UISpriteData> sprites = mSprite.atlas.spriteList;
            for (int i = 0; i < sprites.Count; ++i) mSpriteNames.Add(sprites[i].name);
            mSpriteNames.Sort();
        }
    }
}
