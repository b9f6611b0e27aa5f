namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A text that shows a whole number drawn with the digit sprites whose names start with
    /// Prefix (Prefix + "0" .. Prefix + "9").
    /// </summary>
    [AddComponentMenu("UI/Extends/NumText", 50)]
    public class NumText : CText
    {
        [SerializeField]
        private string m_Prefix = string.Empty;

        private int mNum;

        public string Prefix
        {
            get { return m_Prefix; }
            set { m_Prefix = value; }
        }

        public int Num
        {
            get { return mNum; }
            set
            {
                mNum = value;
                text = value.ToString();
            }
        }
    }
}
