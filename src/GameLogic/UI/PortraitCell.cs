/*
 * Shows one hero portrait cell. OnStart caches the text, image and star nodes under the cell's
 * GameObject. Open then reads a PortraitFrame from slot 0 of the VarStore and fills the name,
 * level, team number, portrait texture, soldier-type sprite, stars and owner labels. OnStart has
 * to run before Open, because Open and its helpers work only through the cached references and the
 * star list. OnDestroy drops the label references and removes the cell's object from ButtonCool.
 */
using System;
using System.Collections.Generic;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
	public class PortraitCell : ISubUI
	{
		private CText mName = null;
		private CText mLvl = null;
		private CText mTeamNum = null;
		private CPhotoImage mIcon = null;
		private CImage mSoilderIcon = null;
		
		private GameObject mStarFather;
		/// <summary>
		/// Child count of the "stars" node, read once in OnStart; both star loops run up to this
		/// count.
		/// </summary>
		private int starChildCount;
		/// <summary>
		/// Star transforms in child order, so index i is the (i+1)th star.
		/// </summary>
		private List<Transform> mStarsList = new List<Transform>();
		
		private CText mlbRoleName;
		private CText mlbAlianceName;
		private GameObject mNameNode;
		
		public PortraitCell(GameObject go) : base(go, 0, false, false)
		{
			
		}

		public override void OnStart()
		{
			base.OnStart();
			
			mName = API.UITools.GetChild<CText>("name", mGo);
			mLvl = API.UITools.GetChild<CText>("lvl", mGo);
			mTeamNum = API.UITools.GetChild<CText>("teamNum", mGo);
			mIcon = API.UITools.GetChild<CPhotoImage>("portrait", mGo);
			mSoilderIcon = API.UITools.GetChild<CImage>("type", mGo);
			
			
			mStarFather = API.UITools.GetChild("stars", mGo);
			starChildCount = mStarFather.transform.childCount;
			for (int i = 0; i < starChildCount; i++)
			{
				mStarsList.Add(mStarFather.transform.GetChild(i));
			}
			
			mlbRoleName = GetChild<CText>("namenode/roleName");
			mlbAlianceName = GetChild<CText>("namenode/AlianceName");
			mNameNode = GetChild("namenode");
		}

		public override void Open(VarStore store)
		{
			base.Open(store);
			
			// Slot 0 must hold a PortraitFrame; a null or a different type makes Open return
			// before any label, image or star is touched.
			PortraitFrame portrait = store.GetObject(0) as PortraitFrame;

			if (portrait == null)
			{
				return;
			}

			if (mName != null)
			{
				string tName = string.Empty;
				
				// GeneralId is both the text key for the name and the texture id passed to the
				// portrait below.
				tName = API.Text.GetUIString(portrait.GeneralId);
				
				mName.text = tName;
			}

			if (mLvl != null)
			{
				mLvl.text = API.Text.GetUIString("UI_Level", portrait.Level);
			}

			if (mTeamNum != null)
			{
				mTeamNum.text = API.StringHelper.StringBuilder(portrait.TeamNum);
			}

			if (mIcon != null)
			{
				mIcon.SetTexture(portrait.GeneralId, null);
			}

			if (mSoilderIcon != null)
			{
				mSoilderIcon.ChangeSprite(portrait.soilderTypeIcon);
			}

			ShowStarInfo(portrait);
			
			ShowRoleName(portrait);
		}
		
		private void ShowRoleName(PortraitFrame portrait)
		{
			// For the same main role the whole name node is hidden and the role and alliance
			// labels keep their old text.
			if(portrait.mIsSameMainRole)
			{
				mNameNode.SetActive(false);
				return;
			}
			
			if(!mNameNode.activeSelf)
				mNameNode.SetActive(true);
				
			// A null or empty role name falls back to the localized "UIBattleReport_Shoujun"
			// string.
			if(!String.IsNullOrEmpty(portrait.mRoleName))
			{
				mlbRoleName.text = portrait.mRoleName;
			}
			else
			{
				mlbRoleName.text = API.Text.GetUIString("UIBattleReport_Shoujun");
			}
			
			// The alliance label is shown only when there is a name, so an empty value leaves no
			// blank label.
			if(!String.IsNullOrEmpty(portrait.mAlianceName))
			{
				mlbAlianceName.gameObject.SetActive(true);
				mlbAlianceName.text = portrait.mAlianceName;
			}
			else
			{
				mlbAlianceName.gameObject.SetActive(false);
			}
		}

		private void ShowStarInfo(PortraitFrame portrait)
		{
			if (portrait != null)
			{
				// Stars with index below RankLevel are shown and the rest hidden; with 5 stars and
				// RankLevel 3, stars 0–2 are active and 3–4 inactive. The Count check keeps the
				// index inside mStarsList.
				for (int i = 0; i < starChildCount; i++)
				{
					if (mStarsList.Count > i)
					{
						if (i < portrait.RankLevel)
						{
							mStarsList[i].gameObject.SetActive(true);
						}
						else
						{
							mStarsList[i].gameObject.SetActive(false);
						}
						
					}
				}
				
				// The first redRankLevel stars turn red only when 0 < redRankLevel <
				// starChildCount. With 5 stars, a value of 2 reddens stars 0 and 1, and a value of
				// 0 or of 5 or more changes no colour.
				int tempCount = portrait.redRankLevel;
				if (tempCount > 0 && tempCount < starChildCount)
				{
					for (int i = 0; i < portrait.redRankLevel; i++)
					{
						CImage imgl = mStarsList[i].GetComponent<CImage>();
						imgl.color = Color.red;
					}
				}
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			mName = null;
			mLvl = null;
			mTeamNum = null;
			if (mIcon != null)
			{
				mIcon = null;
			}
			
			// Removes this cell's object from ButtonCool as the cell is torn down.
			API.ButtonCool.Remove(this.gameObject);
		}
		
		/// <summary>
		/// Scans HeroSerializer.mHeros in order and returns the first entry whose ID equals heroId.
		/// It returns null when the serializer is missing or nothing matches.
		/// </summary>
		private HeroInfo GetHeroInfoById(string heroId)
		{
			HeroInfo tInfo = null;
			HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();
			
			if (serializer != null)
			{
				for (int i = 0; i < serializer.mHeros.Length; i++)
				{
					if (serializer.mHeros[i].ID == heroId)
					{
						tInfo = serializer.mHeros[i];
						break;
					}
				}
			}
			return tInfo;
		}
	}
}
