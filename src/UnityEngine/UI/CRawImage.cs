/*
 * Shows a raw texture with the shared UI default material, lets callers drop the texture through
 * Discrete, and draws an empty mesh while no texture is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Raw CImage", 12)]
    public class CRawImage : RawImage,Extends.IDiscrete
    {
        public override Material defaultMaterial
        {
            get
            {
                return UIGraphicExtension.s_defaultMaterial;
            }
        }

        /// <summary>
        /// Returns true only when a texture was actually released, so the caller can tell whether
        /// anything changed.
        /// </summary>
        public bool Discrete()
        {
            bool res = false;
            if(texture != null)
            {
                texture = null;
                res = true;
            }
            return res;
        }

        protected override void OnPopulateMesh( VertexHelper toFill)
        {
            if (texture == null)
            {
                toFill.Clear();
                return;
            }
            base.OnPopulateMesh(toFill);
        }
    }
}
