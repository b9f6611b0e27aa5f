namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A Toggle that carries an index, so that its CToggleGroup can tell which one changed and
    /// select one by index. A toggle given no group joins the CToggleGroup it sits under. Its
    /// listeners are handed the toggle itself.
    /// </summary>
    [AddComponentMenu("UI/Extends/CToggle", 31)]
    public class CToggle : Toggle
    {
        [System.Serializable]
        public class CToggleEvent : Events.UnityEvent<CToggle>
        {
        }

        /// <summary>
        /// Raised with this toggle whenever its state changes.
        /// </summary>
        public new CToggleEvent onValueChanged = new CToggleEvent();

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
            base.onValueChanged.AddListener(OnToggleValueChanged);
        }

        private void OnToggleValueChanged(bool isOn)
        {
            onValueChanged.Invoke(this);
            CToggleGroup toggleGroup = group as CToggleGroup;
            if (toggleGroup != null)
            {
                toggleGroup.OnToggleChanged(this);
            }
        }
    }
}
