/*
 * Holds one dialogue by ID plus an array of its nodes. The XML constructor reads only the ID. The
 * nodes arrive later, row by row, through OnEditorExportXml, and each becomes a DiaNodeInfo that
 * parses its own attributes. The array stays null until the first such call.
 */
using System.Xml;
using UnityEngine;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DOldDialogueInfo : DInfoBase
    {
        private int mID;
        public int ID
        {
            get { return mID; }
        }

        /// <summary>
        /// Null until OnEditorExportXml runs; its length is the iMaxRows of the first call.
        /// </summary>
        public DiaNodeInfo[] DiaNodeInfoArr { get; private set; }

        public DOldDialogueInfo(Lanuch.XML.XMLNode table)
            : base()
        {
            mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
        }

        /// <summary>
        /// The first call allocates the array with iMaxRows slots; later calls reuse it and ignore
        /// iMaxRows. iRow must lie in 0 to length-1, or the store throws IndexOutOfRangeException.
        /// For example, calls (3,0), (3,1) and (3,2) fill a three-node dialogue in order.
        /// </summary>
        public void OnEditorExportXml(int iMaxRows, int iRow, Lanuch.XML.XMLNode table)
        {
            if (DiaNodeInfoArr == null)
            {
                DiaNodeInfoArr = new DiaNodeInfo[iMaxRows];
            }
            DiaNodeInfoArr[iRow] = new DiaNodeInfo(table);
        }




        /// <summary>
        /// One dialogue node: speaker name and model, model rotation, pivot, mirroring, dialog
        /// position, text and alignment, mask alpha, background and effect. All values are read
        /// once from an XML row.
        /// </summary>
        public class DiaNodeInfo
        {
            private int id;
            private string npcName;
            private string npcModel;
            private Vector3 npcModelRotation;
            private Vector2 npcPivot;
            private bool npcMirror;
            private Vector2 dialogPos;
            private Vector2 npcImageScaleRatio;
            private string content;
            private int contentAli;
            private float blackMaskAlpha;
            private string bg;
            private int showNPCName;
            private string effect;

            public DiaNodeInfo(Lanuch.XML.XMLNode table)
            {
                id = API.StringHelper.IntParse(table.GetValue("@Id"), 0);
                npcName = table.GetValue("@NPCName");
                showNPCName = API.StringHelper.IntParse(table.GetValue("@ShowNPCName"), 0);
                npcModel = table.GetValue("@NPCModel");
                // Rotation uses ParseVector3, while positions and pivot use ParseVector2.
                npcModelRotation = API.StringHelper.ParseVector3(table.GetValue("@NPCModelRotation"));
                dialogPos = API.StringHelper.ParseVector2(table.GetValue("@DialogPos"));
                npcPivot = API.StringHelper.ParseVector2(table.GetValue("@NPCPivot"));
                // A missing or unparsable "@NPCMirror" gives false.
                npcMirror = API.StringHelper.BoolParse(table.GetValue("@NPCMirror"), false);
                // The scale ratio is not read from XML; it is always Vector2.one.
                npcImageScaleRatio = Vector2.one;
                content = table.GetValue("@Content");
                contentAli = API.StringHelper.IntParse(table.GetValue("@ContentAli"), 0);
                // Mask alpha is a float with fallback 0.
                blackMaskAlpha = API.StringHelper.FloatParse(table.GetValue("@BlackMaskAlpha"), 0f);
                bg = table.GetValue("@BG");
                effect = table.GetValue("@Effect");
            }

            public int Id { get { return id; } }
            public string NPCName { get { return npcName; } }
            public string NPCModel { get { return npcModel; } }
            public Vector3 NPCModelRotation { get { return npcModelRotation; } }
            public Vector2 NPCPivot { get { return npcPivot; } }
            public bool NpcMirror { get { return npcMirror; } }
            public Vector2 DialogPos { get { return dialogPos; } }
            public Vector2 NPCImageScaleRatio { get { return npcImageScaleRatio; } }
            public string Content { get { return content; } }
            public int ContentAli { get { return contentAli; } }
            public float BlackMaskAlpha { get { return blackMaskAlpha; } }
            public string BG { get { return bg; } }
            public int ShowNPCName { get { return showNPCName; } }
            public string Effect { get { return effect; } }
        }

    }
}
