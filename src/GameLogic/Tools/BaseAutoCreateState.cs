/*
 * Creates a blank 256-style state texture of the given size in code, RGBA32 with no mipmaps, and
 * destroys it when the state is destroyed, so pixels written by id stay exact.
 */
using System;
using Civilization.GameLogic.Scene.World;
using UnityEngine;
using Civilization.Launch.Helpers;
using Civilization.Core;

namespace Civilization.GameLogic.Tools
{
    /// <summary>
    /// 脚本自动生成贴图
    /// </summary>
    public class BaseAutoCreateState : BaseState
    {
        public BaseAutoCreateState(int width, int height) : base()
        {
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGBA32, false);
            // Point filtering stops neighbouring pixels from blending when sampled, so each pixel
            // keeps the exact color written for its area id.
            tex.filterMode = FilterMode.Point;
            tex.wrapMode = TextureWrapMode.Clamp;
            SetTexture2d(tex);
        }

        public override void Destroy()
        {
            base.Destroy();
            UnityEngine.Object.Destroy(m_texture);
        }
    }
}
