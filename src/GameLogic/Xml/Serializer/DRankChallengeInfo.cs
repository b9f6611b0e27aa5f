/*
 * Reads one rank challenge row from XML. The IDs and Terrian are parsed to integers, FormationNo
 * is kept as an integer list, and SoldierNo is converted element by element into
 * SoldierSubClassEnum values.
 */
using System;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using UnityEngine;
using System.Collections.Generic;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DRankChallengeInfo : DInfoBase 
	{
        int mID;
        int mRoundID;
        int mNpcGroupID;
        int mTerrian;
        List<int> mFormationNo;
        List<SoldierSubClassEnum> mSoldierNo;

		public DRankChallengeInfo(XMLNode table) 
		{
            mID = API.StringHelper.IntParse(table.GetValue("@ID"));
            mRoundID = API.StringHelper.IntParse(table.GetValue("@RoundID"));
            mNpcGroupID = API.StringHelper.IntParse(table.GetValue("@NpcGroupID"));
            mTerrian = API.StringHelper.IntParse(table.GetValue("@Terrian"));
            mFormationNo = ParseInt32List(table.GetValue("@FormationNo"));
            // SoldierNo is parsed to integers first, and each value is then cast to
            // SoldierSubClassEnum in the same order. A parsed list [1, 3] becomes the enum values
            // 1 and 3. A number with no named member is still stored as its raw value.
            List<int> tempList = ParseInt32List(table.GetValue("@SoldierNo"));
            mSoldierNo = new List<SoldierSubClassEnum>(tempList.Count);
            if(tempList != null)
            {
                for (int i = 0; i < tempList.Count; i++)
                {
                    mSoldierNo.Add((SoldierSubClassEnum)tempList[i]);
                }
            }
		}

        public int ID
        {
            get { return mID; }
        }

        public int RoundID
        {
            get { return mRoundID; }
        }

        public int NpcGroupID
        {
            get { return mNpcGroupID; }
        }

        public int Terrian
        {
            get { return mTerrian; }
        }

        public List<int> FormationNo
        {
            get { return mFormationNo; }
        }

        public List<SoldierSubClassEnum> SoldierNo
        {
            get { return mSoldierNo; }
        }
	}
}
