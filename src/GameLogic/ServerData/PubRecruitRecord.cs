/*
 * Loads recruit cards from the pub recruit record, one PubRecuitCard per row, and finds a card by
 * the number stored in its nIndex field.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using System;

namespace Civilization.GameLogic.ServerData
 {
	public class PubRecuitCard
	{
		public int nIndex;
		public string strConfig;
		public string strInterAct;
		public string strDialog;
        public GameLogic.Service.PubRecruitPanelService.CARD_STATUS cardStatus;

		public PubRecuitCard()
		{

		}
		public void SetData( VarStore varStore)
		{
            // A null store leaves every field at its default, so nIndex stays 0 and the strings
            // stay null.
            if (varStore != null)
            {
                nIndex      =  varStore.GetShort(0) ;
                strConfig   =  varStore.GetString( 1 ) ;
                strInterAct =  varStore.GetString( 2 ) ;
                strDialog   =  varStore.GetString( 3 ) ;
                // The short in column 4 is cast straight to CARD_STATUS with no range check, so a
                // number without a named member becomes an unnamed enum value.
                cardStatus  =  (Service.PubRecruitPanelService.CARD_STATUS)varStore.GetShort( 4 ) ;
            }
		}
	}

/// <summary>
/// 卡牌数据客户端记录表
/// </summary>
	public class PubRecuitRecord : Record<PubRecuitCard>
	{
		public PubRecuitRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_PUBRECRUIT_RECORD)
		{

		}
		protected override void ReadItemData(int row, PubRecuitCard item, VarStore varStore)
		{
			item.SetData( varStore );
		}
		
		/// <summary>
		/// 根据索引获取卡片
		/// </summary>
		/// <returns>The card by index.</returns>
		/// <param name="index">Index.</param>
		public PubRecuitCard GetCardByIndex( int index )
		{
			// Matches against the nIndex field, not the list position, and returns the first hit,
			// or null when no card matches.
			PubRecuitCard curCard = null;
			for(int nIdx = 0;nIdx < Data.Count;nIdx ++)
			{
				if( index == Data[nIdx].nIndex )
				{
					curCard = Data[nIdx];
					break;
				}
			}
			return curCard;
		}
	}
}
