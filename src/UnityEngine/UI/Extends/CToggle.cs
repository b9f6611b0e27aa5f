namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A Toggle that carries an index, so that its CToggleGroup can tell which one changed and
    /// select one by index. A toggle given no group joins the CToggleGroup it sits under.
    /// </summary>
    [AddComponentMenu("UI/Extends/CToggle", 31)]
    public class CToggle : Toggle
    {
        [SerializeField]
        private int m_ToggleIndex;

        public int ToggleIndex
        {
            get { return m_ToggleIndex; }
        }

        public void SetToogleIndex(int index)
        {
            m_ToggleIndex = index;
        }

        protected override void Awake()
        {
            base.Awake();
            if (group == null && transform.parent != null)
            {
                group = transform.parent.GetComponentInParent<CToggleGroup>();
            }
            onValueChanged.AddListener(OnToggleValueChanged);
        }

        private void OnToggleValueChanged(bool isOn)
        {
            CToggleGroup toggleGroup = group as CToggleGroup;
            if (toggleGroup != null)
            {
                toggleGroup.OnToggleChanged(this);
            }
        }
    }
}
