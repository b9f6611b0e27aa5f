/*
 * Holds one task definition from the task XML. The constructor parses every attribute once, using
 * 0 or false as the fallback passed to the parse helpers. The properties are read-only views of
 * those values, apart from NeedLoc, which also depends on GoToID.
 */
using System;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    [Serializable]
    public class TaskMainInfo
    {
        [SerializeField]
        int taskID;
        [SerializeField]
        int type;
        [SerializeField]
        int criteriaType;
        [SerializeField]
        string criteriaInfo;
        [SerializeField]
        int totalCount;
        [SerializeField]
        string awardID;
        [SerializeField]
        bool autoSubmit;
        [SerializeField]
        bool needLoc;
        [SerializeField]
        int position;
        [SerializeField]
        bool show;
        [SerializeField]
        string panelName;
        [SerializeField]
        int clientGuideID;


        /// <summary>
        /// These two fields lack SerializeField, so Unity serialization skips them even though they
        /// are filled in the constructor.
        /// </summary>
        private int worldType;
        private int goToID;
        public TaskMainInfo(XMLNode table)
        {
            taskID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
            type = API.StringHelper.IntParse(table.GetValue("@Type"), 0);
            criteriaType = API.StringHelper.IntParse(table.GetValue("@CriteriaType"), 0);
            criteriaInfo = table.GetValue("@CriteriaInfo");
            totalCount = API.StringHelper.IntParse(table.GetValue("@TotalCount"), 0);
            awardID = table.GetValue("@AwardID");
            autoSubmit = API.StringHelper.BoolParse(table.GetValue("@AutoSubmit"), false);
            needLoc = API.StringHelper.BoolParse(table.GetValue("@NeedLoc"), false);
            position = API.StringHelper.IntParse(table.GetValue("@Position"), 0);
            show = API.StringHelper.BoolParse(table.GetValue("@Show"), false);
            panelName = table.GetValue("@PanelName");
            clientGuideID = API.StringHelper.IntParse(table.GetValue("@ClientGuideID"), 0);
            this.goToID = API.StringHelper.IntParse(table.GetValue("@GoToID"), 0);
            this.worldType = API.StringHelper.IntParse(table.GetValue("@WorldType"), 0);
        }

        public int TaskID { get { return taskID; } }
        public int Type { get { return type; } }
        public int CriteriaType { get { return criteriaType; } }
        public string CriteriaInfo { get { return criteriaInfo; } }
        public int TotalCount { get { return totalCount; } }
        public string AwardID { get { return awardID; } }
        public bool AutoSubmit { get { return autoSubmit; } }
        /// <summary>
        /// True when the NeedLoc flag is set or when a positive GoToID exists. For example, NeedLoc
        /// false with GoToID 12 gives true.
        /// </summary>
        public bool NeedLoc { get { return needLoc || GoToID > 0; } }
        public int Position { get { return position; } }
        public bool Show { get { return show; } }
        public string PanelName { get { return panelName; } }
        public int ClientGuideID { get { return clientGuideID; } }

        /// <summary>
        /// 查询任务的模块ID 0公用任务//1，2家园世界任务
        /// </summary>
        public int WorldType { get { return this.worldType; } }

        /// <summary>
        /// Read from the GoToID attribute. Any value above 0 also makes NeedLoc true.
        /// </summary>
        public int GoToID { get { return this.goToID; } }
    }
}
