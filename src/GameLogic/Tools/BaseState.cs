/*
 * Owns a texture whose pixels hold one color per area id and writes colors into it, mapping an id
 * to the pixel (id % 256, id / 256). Materials that ask for the texture before it exists are
 * queued in waitMaterials, and a subclass binds them by calling SetMaterialLoaded after
 * SetTexture2d. Start, Stop and Destroy are empty hooks for subclasses, which pair event
 * subscription and cleanup through them.
 */
using Civilization.Core.Interface;
using System.Collections.Generic;
using Civilization.GameLogic.Scene.World;
using UnityEngine;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Tools
{
    public class BaseState : IDestroy
    {
        /// <summary>
        /// Keyed by material, so a material is queued at most once and keeps the shader property
        /// name it was first queued with.
        /// </summary>
        private Dictionary<Material, string> waitMaterials = null; //由于加载顺序的问题导致，贴图未加载时设置种子

        protected int height;

        protected int width;

        public BaseState() : base()
        {
            waitMaterials = new Dictionary<Material, string>();
        }

        #region 自动生成地图贴图的State的属性以及方法
        protected Texture2D m_texture { get; private set; }

        /// <summary>
        /// A null texture is ignored, so the previous texture and the cached width and height stay
        /// in place.
        /// </summary>
        public void SetTexture2d(Texture2D tex)
        {
            if (tex != null)
            {
                m_texture = tex;
                height = m_texture.height;
                width = m_texture.width;
            }
        }

        public Texture2D texture
        {
            get
            {
                return m_texture;
            }
        }

        /// <summary>
        /// Does nothing while there is no texture. Example: id 63000 gives x = 63000 % 256 = 24 and
        /// y = 63000 / 256 = 246.
        /// </summary>
        protected void SetTextureState(int id, Color color, bool apply = false)
        {
            if (texture != null)
            {
                int x = id % 256;
                int y = id / 256;
                SetTextureState(x, y, color, apply);
            }
        }

        /// <summary>
        /// Apply is requested only for the last entry, so the texture is uploaded once per batch
        /// instead of once per pixel; an empty dictionary writes and uploads nothing.
        /// </summary>
        protected void SetTextureState(Dictionary<int, Color> units)
        {
            int count = units.Count;
            int index = 1;
            foreach (var item in units)
            {
                SetTextureState(item.Key, item.Value, index == count);
                index++;
            }
        }

        /// <summary>
        /// The pixel write and the Apply are independent: a requested Apply still runs when the
        /// coordinate fails the bounds check.
        /// </summary>
        protected void SetTextureState(int x, int y, Color color, bool apply = false)
        {
            if (x <= width && y <= height)
            {
                texture.SetPixel(x, y, color);
            }
            if (apply)
            {
                texture.Apply();
            }
        }
        #endregion
        #region 基本库方法
        public virtual void Start()
        {

        }

        public virtual void Stop()
        {

        }

        public virtual void Destroy()
        {

        }
        #endregion

        #region 
        /// <summary>
        /// Binds at once when the texture exists; otherwise queues the material for
        /// SetMaterialLoaded, and a second call for an already queued material is ignored.
        /// </summary>
        public void SetMaterial(Material material, string Key)
        {
            if (m_texture != null)
            {
                material.SetTexture(Key, m_texture);
            }
            else if (waitMaterials != null && waitMaterials.ContainsKey(material) == false)
            {
                waitMaterials.Add(material, Key);
            }
        }

        /// <summary>
        /// Does nothing until a texture is set. It then binds every queued material under its key,
        /// skipping entries whose material is null or destroyed, and empties the queue so later
        /// calls bind nothing again.
        /// </summary>
        protected void SetMaterialLoaded()
        {
            if (texture != null)
            {
                foreach (var item in waitMaterials)
                {
                    if (item.Key != null)
                    {
                        item.Key.SetTexture(item.Value, texture);
                    }
                }
                waitMaterials.Clear();
            }
        }
        #endregion
    }
}
