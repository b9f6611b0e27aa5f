using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The war fog of a tile map: for each tile whether fog covers it and whether it is shown. Fog
/// changes are collected and take effect together on AppyFogChange; the fog fades in over
/// frames after a change (UpdateFogLerp).
/// </summary>
public class WarFog
{
    private int mWidth;
    private int mHeight;
    private TileMap mMap;
    private bool mActive = true;

    private HashSet<int> mFog = new HashSet<int>();
    private HashSet<int> mHidden = new HashSet<int>();
    private Dictionary<int, bool> mPendingFog = new Dictionary<int, bool>();

    private int mCenterX = -1;
    private int mCenterY = -1;
    public float fogLerp = 1f;

    public WarFog(int width, int height, TileMap map)
    {
        mWidth = width;
        mHeight = height;
        mMap = map;
    }

    private int Key(int tileX, int tileY)
    {
        return tileY * mWidth + tileX;
    }

    public void SetActive(bool value)
    {
        mActive = value;
    }

    public void SetFog(int tileX, int tileY, bool value)
    {
        mPendingFog[Key(tileX, tileY)] = value;
    }

    public void SetVisible(int tileX, int tileY, bool value)
    {
        if (value)
        {
            mHidden.Remove(Key(tileX, tileY));
        }
        else
        {
            mHidden.Add(Key(tileX, tileY));
        }
    }

    public void AppyFogChange()
    {
        if (mPendingFog.Count == 0)
        {
            return;
        }
        foreach (KeyValuePair<int, bool> pair in mPendingFog)
        {
            if (pair.Value)
            {
                mFog.Add(pair.Key);
            }
            else
            {
                mFog.Remove(pair.Key);
            }
        }
        mPendingFog.Clear();
        fogLerp = 0f;
    }

    /// <summary>
    /// Whether fog covers the tile (changes not yet applied are not counted).
    /// </summary>
    public bool GetWarFogValue(int tileX, int tileY)
    {
        return mFog.Contains(Key(tileX, tileY));
    }

    public bool IsVisible(int tileX, int tileY)
    {
        return !mHidden.Contains(Key(tileX, tileY));
    }

    /// <summary>
    /// Follows the view to the tile at its centre; a forced update restarts the fade as after a
    /// change.
    /// </summary>
    public void Update(int tileX, int tileY, bool force)
    {
        if (!mActive)
        {
            return;
        }
        if (force || tileX != mCenterX || tileY != mCenterY)
        {
            mCenterX = Mathf.Clamp(tileX, 0, mWidth - 1);
            mCenterY = Mathf.Clamp(tileY, 0, mHeight - 1);
            if (force)
            {
                fogLerp = 0f;
            }
        }
    }

    public void UpdateFogLerp()
    {
        if (mActive && fogLerp < 1f)
        {
            fogLerp = Mathf.Min(1f, fogLerp + Time.deltaTime);
        }
    }
}
