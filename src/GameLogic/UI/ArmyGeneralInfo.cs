/*
 * Fills one general card: OnStart binds the portrait button, the labels and five star objects, and
 * SetData writes a General's name, level, star count, station label and portrait into them. A
 * positive recruit time starts a countdown timer under this instance's own key, and OnRecruitTimer
 * formats each tick as hours, minutes and seconds while the portrait stays grey. Clicking the
 * portrait dispatches a UIEvent with code OnClickHero that carries the current General. OnDestroy
 * drops the click listener and the countdown before the base cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Security.Policy;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;


namespace Civilization.GameLogic.UI
{
    public class ArmyGeneralInfo : ISubUI
    {
        /// <summary>
        /// This event code is raised with the shown General as the only object in the store.
        /// </summary>
        public const int OnClickHero = 10001;
        #region
        private CPhotoImage mRawImageGeneral;
        private CText mTextGeneralName;
        private List<GameObject> mObjStartList;
        private CText mTextGeneralLv;
        private GameObject mObjRecruit;
        private CText mTextRecruitTime;
        /// <summary>
        /// Base of the timer key; each instance appends its own number, so every card keeps its own timer.
        /// </summary>
        const string mKeyTime = "ArmyGeneralInfo";
        private static int sTimerKeyIndex;
        /// <summary>
        /// Because of the static counter, the first card created gets key ArmyGeneralInfo0, the
        /// next ArmyGeneralInfo1, and so on.
        /// </summary>
        private readonly string mTimerKey = mKeyTime + (sTimerKeyIndex++);
        private CText txtPosition;
        private Button mButton;
        private General mGeneral;
        #endregion
        public ArmyGeneralInfo(GameObject go)
            : base(go)
        {

        }

        private DFormationSer _formationSerializer;
        /// <summary>
        /// Loaded on first access with an empty-string argument, then cached for the life of the
        /// instance.
        /// </summary>
        private DFormationSer formationSerializer
        {
            get
            {
                if (_formationSerializer == null)
                {
                    _formationSerializer = API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);
                }
                return _formationSerializer;
            }
        }

        public override void OnStart()
        {
            // The same child named image supplies both the click button and the portrait.
            mButton = GetChild<Button>("image");
            mButton.onClick.AddListener(OnClickHeroHandler);
            mRawImageGeneral = GetChild<CPhotoImage>("image");
            mTextGeneralName = GetChild<CText>("NameBg/name");
            mTextGeneralLv = GetChild<CText>("LevelBG/Lv");
            mTextRecruitTime = GetChild<CText>("Time/TxtTime");
            mObjRecruit = GetChild("Time");
            txtPosition = GetChild<CText>("txtPosition");
            mObjStartList = new List<GameObject>();
            // Stars are looked up as Stars/0 through Stars/4, and SetData indexes this list over
            // the same 0 to 4 range.
            for (int i = 0; i < 5; i++)
            {
                GameObject objStart = GetChild("Stars/" + i);
                mObjStartList.Add(objStart);
            }
        }

        void OnClickHeroHandler()
        {
            VarStore store = VarStore.CreateVarStore();
            // mGeneral holds whatever the last SetData stored, so a click before any SetData sends
            // null.
            store.AddObject(mGeneral);
            DispatchEvent(new UIEvent(OnClickHero, store));
        }

        /// <summary>
        /// 当前的站位
        /// </summary>
        public void SetData(General general, string stationName)
        {
            mGeneral = general;
            mTextGeneralName.text = API.Text.GetUIString(general.strID);
            mTextGeneralLv.text = API.Text.GetUIString("UI_Level", general.nLevel);
            for (int i = 0; i < 5; i++)
            {
                // A star is lit when nColor exceeds its index, so nColor 3 lights stars 0, 1 and 2
                // and hides 3 and 4.
                if (general.nColor > i)
                {
                    mObjStartList[i].SetActive(true);
                }
                else
                {
                    mObjStartList[i].SetActive(false);
                }
            }
            string artPath = ResourceDefine.GeneralPicPathMid;
            if (general.lRecruitTime > 0)
            {
                // An existing timer under this card's key is destroyed first, so a card being
                // reused never gets two ticking countdowns.
                if (Helper.Timer.IsHaveTimer(mTimerKey))
                {
                    Helper.Timer.DestroyTimer(mTimerKey);
                }
                // Counts down from lRecruitTime and calls OnRecruitTimer on every tick with the
                // remaining count.
                Helper.Timer.CreateCountTimer(mTimerKey, general.lRecruitTime, OnRecruitTimer);
                mTextRecruitTime.gameObject.SetActive(true);
                mObjRecruit.SetActive(true);
                mRawImageGeneral.color = Color.grey;
            }
            else
            {
                mRawImageGeneral.color = Color.white;
                mObjRecruit.SetActive(false);
            }

            txtPosition.text = API.Text.GetUIString(stationName);

            mRawImageGeneral.SetTexture(API.UITools.GetHeroPath(general.strID));
        }

        /// <summary>
        /// 更新计时器
        /// </summary>
        void OnRecruitTimer(int iCount, VarStore varStore)
        {
            int token = varStore.GetInt(0);
            if (mTextRecruitTime != null)
            {
                // The seconds are added to a zero DateTime so its hour, minute and second fields
                // give the display; 3725 becomes 01:02:05.
                System.DateTime datetime20 = new System.DateTime();
                System.DateTime datetime = datetime20.AddSeconds(iCount); //多少秒  
                mTextRecruitTime.text = datetime.Hour.ToString("00") + ":" + datetime.Minute.ToString("00") + ":" + datetime.Second.ToString("00");
            }
            // At zero or below, the time text is hidden.
            if (iCount <= 0)
            {
                mTextRecruitTime.gameObject.SetActive(false);
            }
        }

        public override void OnDestroy()
        {
            // The listener and timer are removed before base.OnDestroy, so no click or tick
            // reaches this card afterward.
            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnClickHeroHandler);
            }
            if (Helper.Timer.IsHaveTimer(mTimerKey))
            {
                Helper.Timer.DestroyTimer(mTimerKey);
            }
            base.OnDestroy();
        }
    }
}
