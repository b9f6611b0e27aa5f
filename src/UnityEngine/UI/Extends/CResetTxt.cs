using UnityEngine;
#if UGUIEXTEND
namespace UnityEngine.UI.Extends{
    [AddComponentMenu("UI/Extends/CResetTxt",52)]
    public class CResetTxt : MonoBehaviour
    {
        [SerializeField]
        Text mText;

        public void Start()
        {
            mText = GetComponent<Text>();
            if (mText != null)
            {
                mText.text = mText.text;
            }
        }
    }
}
#endif
