using System.Collections.Generic;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A CImage with one sprite per state: SetState shows the sprite of that state, picked by its
    /// position in the list or by the name given to it.
    /// </summary>
    [AddComponentMenu("UI/Extends/CStateImage", 50)]
    public class CStateImage : CImage
    {
        [SerializeField]
        private List<string> m_StateSprites = new List<string>();
        [SerializeField]
        private List<string> m_StateNames = new List<string>();

        public void SetState(int state, bool nativeSize = true)
        {
            if (state < 0 || state >= m_StateSprites.Count)
            {
                return;
            }
            ChangeSprite(m_StateSprites[state]);
            if (nativeSize)
            {
                SetNativeSize();
            }
        }

        public void SetState(string stateName)
        {
            SetState(m_StateNames.IndexOf(stateName));
        }
    }
}
