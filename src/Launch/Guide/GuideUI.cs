using Civilization.Launch.Define;
using Civilization.Launch.Delegate;
using UnityEngine;
using UnityEngine.UI;

namespace Civilization.Launch.Guide
{
    /// <summary>
    /// The launch layer's own screen, shown before the game's panels exist: the update progress
    /// (an info line, a rate bar and the two content versions) and a message box with up to two
    /// buttons.
    /// </summary>
    public class GuideUI
    {
        public enum GuideState
        {
            Updater = 0,
        }

        private static GuideUI mInstance;

        public static GuideUI Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new GuideUI();
                }
                return mInstance;
            }
        }

        public GuideState State { get; private set; }

        private GameObject mPanel;
        private GameObject mBox;

        /// <summary>
        /// Shows the screen for the given step.
        /// </summary>
        public void Create(GuideState state)
        {
            State = state;
            if (mPanel == null)
            {
                mPanel = Make(LocalDefine.GuidePanel);
            }
            mPanel.SetActive(true);
        }

        public void Hide()
        {
            if (mPanel != null)
            {
                Object.Destroy(mPanel);
                mPanel = null;
            }
            CloseBox();
        }

        public void ShowInfo(string info)
        {
            SetText(Panel(), "Info", info);
        }

        public void ShowRate(bool show)
        {
            Child(Panel(), "Rate").SetActive(show);
        }

        /// <summary>
        /// rate is a percentage.
        /// </summary>
        public void SetRate(int rate)
        {
            Slider slider = Child(Panel(), "Rate").GetComponent<Slider>();
            if (slider != null)
            {
                slider.value = Mathf.Clamp01(rate / 100f);
            }
            SetText(Panel(), "Rate/Text", rate + "%");
        }

        public void SetVersion(string localVersion, string serverVersion)
        {
            SetText(Panel(), "Version", localVersion + " / " + serverVersion);
        }

        /// <summary>
        /// Shows text in the message box; each button closes the box, then runs its callback. A
        /// button with no callback is hidden; buttonText names the second button.
        /// </summary>
        public void ShowMBox(int type, string text, OnActionCallback onYes, OnActionCallback onNo, string buttonText)
        {
            CloseBox();
            mBox = Make(LocalDefine.MessageBox);
            SetText(mBox, "Content", text);
            Bind("BtnYes", onYes);
            Bind("BtnNo", onNo);
            if (!string.IsNullOrEmpty(buttonText))
            {
                SetText(mBox, "BtnNo/Text", buttonText);
            }
        }

        private void Bind(string path, OnActionCallback callback)
        {
            GameObject go = Child(mBox, path);
            go.SetActive(callback != null);
            if (callback == null)
            {
                return;
            }
            Button button = go.GetComponent<Button>();
            if (button == null)
            {
                button = go.AddComponent<Button>();
            }
            button.onClick.AddListener(() =>
            {
                CloseBox();
                callback();
            });
        }

        private void CloseBox()
        {
            if (mBox != null)
            {
                Object.Destroy(mBox);
                mBox = null;
            }
        }

        private GameObject Panel()
        {
            if (mPanel == null)
            {
                Create(State);
            }
            return mPanel;
        }

        private static GameObject Make(string path)
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            GameObject go = prefab != null ? Object.Instantiate(prefab) : new GameObject(path);
            Object.DontDestroyOnLoad(go);
            return go;
        }

        /// <summary>
        /// The object at path under parent, made when the screen's prefab has none there.
        /// </summary>
        private static GameObject Child(GameObject parent, string path)
        {
            Transform t = parent.transform;
            foreach (string name in path.Split('/'))
            {
                Transform child = t.Find(name);
                if (child == null)
                {
                    GameObject go = new GameObject(name);
                    go.transform.SetParent(t, false);
                    child = go.transform;
                }
                t = child;
            }
            return t.gameObject;
        }

        private static void SetText(GameObject parent, string path, string text)
        {
            GameObject go = Child(parent, path);
            Text label = go.GetComponent<Text>();
            if (label == null)
            {
                label = go.AddComponent<Text>();
            }
            label.text = text;
        }
    }
}
