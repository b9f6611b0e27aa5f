/*
 * Lets the player choose a new role name. While the player types, the input is cut back whenever
 * the filter manager reports it as too long. On click, the name is checked by the filter manager's
 * GetFilterType. A name that passes goes into an OK/Cancel confirmation, and confirming sends the
 * change-name custom message with the name as a wide string. Each rejected kind shows its own
 * system text and empties the field. OnStart attaches the button and input listeners, and
 * OnDestroy detaches them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Task;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Manager;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class RenamePart : ISubUI    // 重命名
    {
        private CButton mBtnGet = null;
        private CInputField mInput = null;

        public RenamePart(GameObject go)
            : base(go)
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            mBtnGet = this.GetChild<CButton>("BtnGet");
            if (mBtnGet != null)
            {
                mBtnGet.onClick.AddListener(OnClick);
            }

            mInput = this.GetChild<CInputField>("InputField/Input");
            mInput.onValueChanged.AddListener(OnInputChanged);
        }

        public override void Open(VarStore store = null)
        {
            base.Open(store);
        }

        public override void Close()
        {
            base.Close();
        }

        public override void OnDestroy()
        {
            if (mBtnGet != null)
            {
                mBtnGet.onClick.RemoveListener(OnClick);
                mBtnGet = null;
            }

            mInput.onValueChanged.RemoveListener(OnInputChanged);

            base.OnDestroy();
        }

        /// <summary>
        /// The handler reads mInput.text rather than its argument. An over-long value is shortened
        /// in place by SubStringByMax and written back to the field.
        /// </summary>
        private void OnInputChanged(string vaule)
        {
            if (!string.IsNullOrEmpty(mInput.text))
            {
                string content = mInput.text;
                if (API.mFilterManager.IsOverMaxLength(content))
                {
                    API.mFilterManager.SubStringByMax(ref content);
                    mInput.text = content;
                }
            }
        }

        private void OnClick()
        {
            if (mInput != null )
            {
                // Copied into a local so the confirmation callback sends the name that was checked
                // here, even if the field is edited while the box is open.
                string mTempCreateName = mInput.text;
                FilterManager.NameFilterType ft = API.mFilterManager.GetFilterType(mTempCreateName);
                switch (ft)              //等于0表示名字正常
                {
                    case FilterManager.NameFilterType.OK:
                        // The prompt is formatted with the current role name first and the new
                        // name second.
                        string msg = API.Text.GetUIString("UI_Rename_003", API.Role.Name, mTempCreateName);
                        MessagePanel.MsgOkCallBack callBack = delegate(VarStore args)
                        {
                            // Runs only when the player confirms; cancelling sends nothing.
                            VarStore sendArgs = VarStore.CreateVarStore();
                            sendArgs.AddWideStr(mTempCreateName);
                            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CHANGE_NAME, sendArgs);
                        };
                        API.CommonUI.ShowMsgBox(msg, MessageBoxType.OK_CANCEL, callBack);
                        break;
                    case FilterManager.NameFilterType.Illegality:             //非法字段
                        API.CommonUI.ShowSystemText(API.Text.GetSysString("ErrorCode21109"), SystemType.Text);
                        // Each rejected case clears the field, so the player retypes from empty.
                        mInput.text = string.Empty;
                        break;
                    case FilterManager.NameFilterType.LengthZero:             //名字不能为空
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_NameZero"), SystemType.Text);
                        mInput.text = string.Empty;
                        break;
                    case FilterManager.NameFilterType.LengthMax:              //名字过长
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_NameMax"), SystemType.Text);
                        mInput.text = string.Empty;
                        break;
                    // Any other filter result does nothing and leaves the text in place.
                    default:
                        break;
                }
            }
        }
    }
}
