/*
 * Stores the HeroEvolution table, building each row as a DHeroEvoInfo created with
 * EvoTypeEnum.Evo1. Lookups find a row by the starting hero, by the resulting hero or by the
 * consumed card. OnLogicExportXml allocates the array on its first call and fills one slot per
 * call. Each lookup scans in table order and returns the first match or null. Destroy clears the
 * array, and DataIsEmpty then reports true until rows are loaded again.
 */
using UnityEngine;
using Civilization.Lanuch.XML;
using Civilization.GameLogic.Xml.Serializer;

public class DHeroEvoSerializer : XmlSerializer
{
    [SerializeField]
    private DHeroEvoInfo[] mArrays;
    public const string FileName = "HeroEvolution";

    public DHeroEvoSerializer()
    {

    }

    public override bool DataIsEmpty()
    {
        return mArrays == null;
    }


    /// <summary>
    /// The array keeps the size given by the first call's iMaxRows, so iRow must be below that
    /// value on every later call.
    /// </summary>
    public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
    {
        if (mArrays == null)
        {
            mArrays = new DHeroEvoInfo[iMaxRows];
        }

        mArrays[iRow] =new DHeroEvoInfo(table,DHeroEvoInfo.EvoTypeEnum.Evo1);
    }

    //根据英雄获取信息
    public DHeroEvoInfo GetEvoInfoByHeroID(string heroID)
    {
        if (mArrays != null)
        {
            for (int i = 0; i < mArrays.Length; i++)
            {
                // String == compares text by value, so if two rows share a HeroID, only the
                // earlier one is ever returned.
                if (mArrays[i].HeroID == heroID)
                {
                    return mArrays[i];
                }
            }
        }
        return null;
    }

    //根据进化后英雄获取信息
    public DHeroEvoInfo GetEvoInfoByNewHeroID(string newheroID)
    {
        if (mArrays != null)
        {
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Same first-match scan, keyed on the hero produced by the evolution.
                if (mArrays[i].NewHeroID == newheroID)
                {
                    return mArrays[i];
                }
            }
        }
        return null;
    }

    //根据消耗的卡牌获取信息
    public DHeroEvoInfo GetEvoInfoByConsumeID(string consumeCardID)
    {
        if (mArrays != null)
        {
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Same first-match scan, keyed on the card consumed by the evolution.
                if (mArrays[i].ConsumeCardID == consumeCardID)
                {
                    return mArrays[i];
                }
            }
        }
        return null;
    }

    public override void Destroy()
    {
        mArrays = null;
    }


}
