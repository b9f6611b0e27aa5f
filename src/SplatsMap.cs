/*
 * Gives static access to the splat map texture, its pixel array and a per-pixel flag array, each
 * loaded on first use and then kept. GetPixel and GetPixelInvert read pixels by raw or flipped
 * row. The flag getters build the flags through PreProcess on their first call. w and h are set
 * only in GetTexture, so every reader goes through it first.
 */
using Civilization.Launch.Define;
using Civilization.Launch.Utils;
using UnityEngine;


public class SplatsMap
{
    private static Texture2D m_Tex;
    private static Color[] m_Pixels;

    /// <summary>
    /// Bit 1 marks river pixels; no other bit is set here.
    /// </summary>
    private static byte[] m_Flags;

    private static int w;
    private static int h;


    public static Texture2D GetTexture()
    {
        if (m_Tex == null)
        {
           m_Tex = DelegateProxy.Instance.OnLoadAsset(TileMapResDefine.SplatsMap) as Texture2D;
            w = m_Tex.width;
            h = m_Tex.height;
        }
        return m_Tex;
    }

    public static Color[] GetPixels()
    {
        if(m_Pixels == null)
        {
            m_Pixels = GetTexture().GetPixels();
        }
        return m_Pixels;
    }

    public static Color GetPixel(int x,int y)
    {
        if (m_Pixels == null)
        {
           GetPixels();
        }

        // Unlike the flag getters, this has no bounds check.
        return m_Pixels[y * w + x];
    }

    public static Color GetPixelInvert(int x, int y)
    {
        if (m_Pixels == null)
        {
            GetPixels();
        }

        return m_Pixels[(h-y-1) * w + x];
    }

    /// <summary>
    /// Gives 0 outside the map. y is flipped so y 0 is the top row; GetFlagFlip below uses the raw
    /// row order instead.
    /// </summary>
    public static byte GetFlag(int x, int y)
    {
        if (m_Flags == null)
        {
            PreProcess();
        }
        if(x < 0 || x >= w)
        {
            return 0;
        }
        if(y < 0 || y >= h)
        {
            return 0;
        }

        return m_Flags[(h-y-1)*w + x];
    }


    public static byte GetFlagFlip(int x, int y)
    {
        if (m_Flags == null)
        {
            PreProcess();
        }
        if (x < 0 || x >= w)
        {
            return 0;
        }
        if (y < 0 || y >= h)
        {
            return 0;
        }

        return m_Flags[y * w + x];
    }


    /// <summary>
    /// ORs bit 1 into each pixel whose RGB matches the river colour. Other bits are kept, so
    /// running it again gives the same flags.
    /// </summary>
    public static void PreProcess()
    {
        if(m_Pixels == null)
        {
            GetPixels();
        }

        int i = 0, j = 0;
        int total = m_Pixels.Length;
        if (m_Flags == null)
        {
            m_Flags = new byte[total];
        }

        for (i = 0; i < total; i++)
        {
            Color c = m_Pixels[i];
            if (FMathf.RGBEqual(c, LayerSetting.E_River_Color))
            {
                m_Flags[i] = (byte)(m_Flags[i] | 1);
            }
        }
    }


}
