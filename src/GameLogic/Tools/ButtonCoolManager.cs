/*
 * Two separate cooldown mechanisms, both timed in real seconds from API.GameTime.Time. Click
 * rate-limits any GameObject by its instance ID, accepting a click only if more than the given
 * seconds have passed since the last accepted one. SetCoolDownTime disables a Unity Button until a
 * deadline. Update, which must run every frame, re-enables expired buttons (optionally through a
 * callback) and drops them from tracking. Clear forgets both kinds of state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Civilization.GameLogic.Tools
{

    public class ButtonCoolManager
    {//按钮冷却管理类
        private List<Button> removeBtnList = new List<Button>();
        private Dictionary<Button, float> coolBtns = new Dictionary<Button, float>();
        public delegate bool GetBtnInteractStateDel();//获取按钮状态的委托
        private Dictionary<Button, GetBtnInteractStateDel> coolBtnFuns = new Dictionary<Button, GetBtnInteractStateDel>();
        /// <summary>
        /// Last accepted click time per GameObject instance ID, used only by Click and Remove.
        /// </summary>
        private Dictionary<int, float> cools = new Dictionary<int, float>();

        public ButtonCoolManager()
        {
        }
        public void Clear()
        {
            if (cools != null)
                cools.Clear();
            if (this.coolBtns != null)
                this.coolBtns.Clear();
            if (this.coolBtnFuns != null)
                this.coolBtnFuns.Clear();
            if (this.removeBtnList != null)
                this.removeBtnList.Clear();
        }

        /// <summary>
        /// 用于统一管理任意button的点击冷却
        /// </summary>
        public bool Click(GameObject go, float time = 1f)
        {
            if (go == null)
                return false;
            float lastClickTime = 0;
            if (cools.TryGetValue(go.GetInstanceID(), out lastClickTime))
            {
                // The comparison is strictly greater: with a last click at 10.0 and time 1, a
                // click at 11.0 is refused and one at 11.01 is accepted. Refused clicks do not
                // move the stored time.
                if (API.GameTime.Time - lastClickTime > time)
                {
                    cools[go.GetInstanceID()] = API.GameTime.Time;
                    return true;
                }
                else
                    return false;
            }
            else
                cools[go.GetInstanceID()] = API.GameTime.Time;
            // A first click on an object is always accepted and starts its cooldown.
            return true;
        }

       /// <summary>
       /// Unity  UI 按钮使用
       /// </summary>
       /// <param name="btn">unity按钮</param>
       /// <param name="time">等待时间</param>
       /// <param name="btnStateFun">委托（会在时间到时，检查按钮可交互状态，）</param>
       /// <returns></returns>
        public bool SetCoolDownTime(Button btn, float time, GetBtnInteractStateDel btnStateFun = null)
        {
            if (btn == null)
                return false;
            // Calling again while a button is cooling restarts the deadline from now instead of
            // adding to it, and a null btnStateFun replaces any callback given earlier.
            btn.interactable = false;
            float coolDtime = 0;
            if (coolBtns.TryGetValue(btn, out coolDtime))
            {
                coolBtns[btn] = API.GameTime.Time + time;
            }
            else
            {
                coolBtns.Add(btn, API.GameTime.Time + time);
            }
            if (coolBtnFuns.ContainsKey(btn))
            {
                coolBtnFuns[btn] = btnStateFun;
            }
            else
            {
                coolBtnFuns.Add(btn, btnStateFun);
            }
           
            return true;
        }

        public bool ISInCoolDownState(Button btn)
        {
            if (btn == null)
                return false;
            float coolDtime = 0;
            if (coolBtns.TryGetValue(btn, out coolDtime))
            {
                // This check also disables the button while it is tracked for cooldown.
                btn.interactable = false;
                // Expired entries still count as tracked until Update removes them, so in that gap
                // this returns false but still disables the button.
                return coolDtime > API.GameTime.Time;
            }
            return false;
        }

        public void Remove(GameObject go)
        {
            if (go == null)
                return;
            // Only the Click table is affected; buttons cooled through SetCoolDownTime are
            // released only by Update or Clear.
            cools.Remove(go.GetInstanceID());
        }

        public void Update()
        {
            if (this.coolBtns != null && this.removeBtnList != null)
            {
                foreach (var item in coolBtns)
                {
                    // Expired entries are collected in removeBtnList and removed after the loop,
                    // because removing from a Dictionary while enumerating it throws.
                    if (item.Value < GameLogic.API.GameTime.Time)
                    {
                        if (item.Key != null)
                        {
                            if (this.coolBtnFuns.ContainsKey(item.Key))
                            {
                                GetBtnInteractStateDel btnStateFun = this.coolBtnFuns[item.Key];
                                // With a null callback the button is simply re-enabled after the
                                // cooldown ends.
                                if (btnStateFun != null)
                                {
                                    item.Key.interactable = (true && btnStateFun());
                                }
                                else
                                {
                                    item.Key.interactable = true;
                                }
                            }
                            else
                            {
                                item.Key.interactable = true;
                            }
                        }
                        // A destroyed button (Unity null) is skipped for re-enabling but is still
                        // dropped from tracking.
                        removeBtnList.Add(item.Key);
                    }
                }
                for (int i = 0; i < removeBtnList.Count; i++)
                {
                    coolBtns.Remove(removeBtnList[i]);
                    if (coolBtnFuns.ContainsKey(removeBtnList[i]))
                        coolBtnFuns.Remove(removeBtnList[i]);
                }
                removeBtnList.Clear();
            }
        }
    }
}
