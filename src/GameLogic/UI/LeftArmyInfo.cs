/*
 * Controls one army entry in a side list: a hero portrait, a caption, a hurt overlay, a selection
 * highlight and a lock tint on the background. The whole entry is its root Button, which OnStart
 * hides until a caller activates it. A click bubbles event 1007 with the army id parsed from that
 * button's name, unless the entry is locked.
 */
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Helpers; 

namespace Civilization.GameLogic.UI
{
    public class LeftArmyInfo: ISubUI
    {
        private CPhotoImage mImageArmyInfo;
        private CText mTextArmyInfo;
        private Button mBtnArmyInfo;
        private GameObject mObjArmyChoose;
        private CImage mImageBg;
        private CImage mHurtStateImg;

        public LeftArmyInfo(GameObject go) 
            : base(go,0,false,false)
        {
        }

        public override void OnStart()
        {
            mImageArmyInfo = this.GetChild<CPhotoImage>("Mask/image");
            mImageArmyInfo.gameObject.SetActive(false);
            mTextArmyInfo = this.GetChild<CText>("txt");
            // The button is on the root object, so hiding it on the next lines hides the whole
            // entry.
            mBtnArmyInfo = this.GetComponent<Button>();
            mBtnArmyInfo.onClick.AddListener(OnClickArmyInfo);
            mBtnArmyInfo.gameObject.SetActive(false);
            mObjArmyChoose = GetChild("BeChosen");
            mImageBg = this.GetChild<CImage>("bg");
            mHurtStateImg = this.GetChild<CImage>("Mask/HurtState");
        }

        public void SetLock(bool bFlag)
        {
            // The lock is stored only as the background colour: white means usable and gray means
            // locked. OnClickArmyInfo checks for gray, so changing these colours changes how
            // clicks behave.
            if (mImageBg != null)
            {
                if (bFlag)
                {
                    mImageBg.color = Color.white;
                }
                else
                {
                    mImageBg.color = Color.gray;
                }
            }
        }

        public void SetActiveChoose(bool bFlag)
        {
            if (mObjArmyChoose != null)
            {
                mObjArmyChoose.SetActive(bFlag);
            }
        }
       
        public void SetText(string str)
        {
            if (mTextArmyInfo != null)
            {
                mTextArmyInfo.text = str;
            }
        }

        public void SetEmpty()
        {
            // Resets to a blank entry: overlay hidden, portrait hidden and caption cleared.
            SetHurtPercentState(0);
            SetImage(string.Empty);
            SetText(string.Empty);
        }

        public void SetHurtPercentState(float percent)
        {
            if (mHurtStateImg != null)
            {
                // Any positive value shows the overlay with that fill, so 0.4 fills 40 percent.
                // Zero or a negative value hides it.
                if (percent > 0)
                {
                    mHurtStateImg.gameObject.SetActive(true);
                    mHurtStateImg.fillAmount = percent;
                }
                else
                {
                    mHurtStateImg.gameObject.SetActive(false);
                }
            }
        }

        public void SetImage(string generID)
        {
            // An empty id hides the portrait and also clears the caption. A non-empty id loads the
            // hero texture by path.
            if (string.IsNullOrEmpty(generID))
            {
                mImageArmyInfo.gameObject.SetActive(false);
                SetText(string.Empty);
            }
            else
            {
                mImageArmyInfo.gameObject.SetActive(true);
                mImageArmyInfo.SetTexture(API.UITools.GetHeroPath(generID), null);
            }
        }

        private void OnClickArmyInfo()
        {
            // A locked entry shows the army-limit message and dispatches nothing.
            if (mImageBg.color == Color.gray)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateArmyMaxCount"), Civilization.Lanuch.SystemText.SystemType.Text);
                return;
            }
            // The army id is parsed from the button object's name, so each entry must be named
            // with its id.
            int armyID = API.StringHelper.IntParse(mBtnArmyInfo.name);
            VarStore data = VarStore.CreateVarStore();
            data.AddInt(armyID);
            DispatchEvent(new BubbleEvent(1007,data));
        }

        public override void OnDestroy()
        {
            mImageArmyInfo = null;
            mTextArmyInfo = null;
            mObjArmyChoose = null;

            if (mBtnArmyInfo != null)
            {
                mBtnArmyInfo.onClick.RemoveListener(OnClickArmyInfo);
                mBtnArmyInfo = null;
            }
            base.OnDestroy();
        }
    }
}
