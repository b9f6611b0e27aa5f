namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A Toggle that carries an index, so that its CToggleGroup can tell which one changed and
    /// select one by index. A toggle given no group joins the CToggleGroup it sits under, or, as
    /// a row of a list that is its own content, the one on the list's Content. Its listeners are
    /// handed the toggle itself.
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
            // A row of a list that is its own content joins the group of the list's Content, where
            // the list's rows stand in the engine.
            for (int i = 0; group == null && transform.parent != null && i < transform.parent.childCount; i++)
            {
                Transform sibling = transform.parent.GetChild(i);
                if (sibling.name == "Content" && sibling.GetComponents<CToggleGroup>().Length > 0)
                    group = sibling.GetComponents<CToggleGroup>()[0];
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
