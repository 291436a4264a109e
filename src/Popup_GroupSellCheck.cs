/*
 * Sell confirmation popup that can widen a sale from one item to a group, for either equipment or
 * spell stones. The checkbox switches between the single sale and a group that is computed when
 * first needed. For equipment, the group is every item of the same set, at or below the selected
 * grade, not enchanted, equipped or held, and still in the account's items. For spell stones, it
 * is every owned stone with the same option at or below the selected grade. Confirm and Cancel
 * both pass the checkbox state and GroupSellLists to the callback.
 */
using System.Collections.Generic;

using UnityEngine;

public class Popup_GroupSellCheck : Singleton_AssetUI<Popup_GroupSellCheck>
{
    /// <summary>
    /// isCheck is the checkbox state and items is GroupSellLists, which is filled only in equipment
    /// mode.
    /// </summary>
    public delegate void ItemSellDelegate( bool bResult, bool isCheck, List<EquipmentInfo> items );
    
    private enum eType
    {
        Equipments,
        SpellStone,
    }

    // 객체
    public UILabel          LbDesc;             // 설명
    public UILabel          LbChkboxDesc;       // 체크박스 설명
    public GameObject       ChkMark;            // 체크마크

    // 동작
    // 창 정보들
    ItemSellDelegate        ItemSellCallback;   // 판매 콜백
    int                     iSellCostFirst;     // 한개만 팔때의 개개인 별로 가격
    int                     iSellCountFirst;    // 한개만 팔때의 개개인 별로 수량
    int                     iGroupSellCost;     // 그룹으로 팔때 받는 가격
    int                     iGroupSellCount;    // 그룹으로 팔때 받는 수량

    eType                   UI_Type;            // 현재 , 장비판매? 보석 판매?
    EquipmentInfo           SelectItem;         // 판매 대상 아이템
    List<EquipmentInfo>     GroupSellLists;     // 판매 대상 리스트
    Dictionary<long, EquipmentInfo>     DicTargetEquipData;     // 장착 옵션 대상 리스트

    ResSpellOption          SelectSpell;        // 판매 대상 보석

    /// <summary>
    /// Colour prefixes placed before the checkbox label text: one when checked, another when
    /// unchecked.
    /// </summary>
    readonly string         OnCheckLbColor = "[FFA82B]";
    readonly string         OffCheckLbColor = "[CCCCCC]";

    public void OnClickChkbox()
    {
        // The checkbox flips first, so the recalculation and the text use the new state; the group
        // data is computed even when the box is being turned off.
        ChkMark.SetActive( !ChkMark.activeSelf );

        switch(UI_Type)
        {
            case eType.Equipments:
                CalcGroupItemSellData();
                UpdateItemSellDesc();
                break;

            case eType.SpellStone:
                CalcGroupSpellSellData();
                UpdateSpellSellDesc();
                break;
        }
    }

    public void OpenPopup_Equip( EquipmentInfo InSelectItems, ItemSellDelegate Callback, Dictionary<long, EquipmentInfo> InTotalEquipDic )
    {
        UI_Type = eType.Equipments;

        // The list is created on first use and cleared on each open, which also resets the cache
        // check in CalcGroupItemSellData.
        if( GroupSellLists == null )
        {
            GroupSellLists = new List<EquipmentInfo>();
        }
        GroupSellLists.Clear();

        ItemSellCallback = Callback;
        SelectItem = InSelectItems;

        // A null dictionary keeps the one from an earlier open.
        if( InTotalEquipDic != null )
        {
            DicTargetEquipData = InTotalEquipDic;
        }

        ResItemSellingPrice sellingPrice = Singleton<ResourceManager>.instance.GetItemSellingPrice(SelectItem.grade, SelectItem.GetBonusGrade());

        // The single sale is one item priced by its grade and bonus grade.
        iSellCostFirst = sellingPrice.iSellingPrice;
        iSellCountFirst = 1;

        // Each open starts with the box unchecked.
        ChkMark.SetActive( false );
        UpdateItemSellDesc();

        OpenWindow();
    }

    void UpdateItemSellDesc()
    {
        bool isChk = ChkMark.activeSelf;
        ResSetOption setOption = Singleton<ResourceManager>.instance.GetItemSet(SelectItem.setNumber);

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append( isChk ? OnCheckLbColor : OffCheckLbColor );
        Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.GroupSellChkboxDesc ), SelectItem.grade, setOption.SetName );
        LbChkboxDesc.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;

        // The checked text shows count, grade, set name and total price. An extra line is added
        // only when Popup_AutoBattleResult has no instance.
        if( isChk )
        {
            Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.GroupSellDesc ), Utility.Game.GetMoneyFormatString(iGroupSellCount), SelectItem.grade, setOption.SetName, Utility.Game.GetMoneyFormatString(iGroupSellCost) );

            if( Popup_AutoBattleResult.IsInstantiate() == false )
                Utility.Game.sharedSB.Append( Localization.Get( LocKeys.GroupSellDesc2 ) );
        }
        else
        {
            Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.Msg_SellItem ), iSellCostFirst );
        }

        LbDesc.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
    }

    void CalcGroupItemSellData()
    {
        // A non-empty list means the group was already computed during this open, so toggling
        // again does not rescan; an empty result is rescanned on every toggle.
        if( GroupSellLists.Count > 0)
        {
            return;
        }

        iGroupSellCost = 0;

        using( Dictionary<long, EquipmentInfo>.Enumerator e = DicTargetEquipData.GetEnumerator() )
        {
            int baseGrade = SelectItem.grade;
            int baseSetNum = SelectItem.setNumber;

            while(e.MoveNext() )
            {
                // The grade test keeps items at or below the base grade; for example, base grade 3
                // keeps grades 1 to 3 of the same set.
                EquipmentInfo item = e.Current.Value;

                // 잠겨 있는 것도 제외
                if( (item.setNumber != baseSetNum) || 
                    (item.grade > baseGrade) || 
                    item.enchant > 0 || 
                    item.isEquip == true || 
                    item.isHold == true ||
                    Singleton<AccountInfo>.instance.Items.ContainsKey( item.uid ) == false
                    )
                {
                    continue;
                }

                GroupSellLists.Add( item );
                
                ResItemSellingPrice sellingPrice = Singleton<ResourceManager>.instance.GetItemSellingPrice(item.grade, item.GetBonusGrade());
                // Added to the total, which is reset before the scan.
                iGroupSellCost += sellingPrice.iSellingPrice;
            }
        }

        // The count is simply the size of the filtered list.
        iGroupSellCount = GroupSellLists.Count;
    }

    // 보석
    public void OpenPopup_Spell( ResSpellOption Spell, ItemSellDelegate Callback )
    {
        UI_Type = eType.SpellStone;

        ItemSellCallback = Callback;
        SelectSpell = Spell;
        // Reset so that CalcGroupSpellSellData computes fresh totals for this stone.
        iGroupSellCount = 0;
        
        iSellCountFirst = Singleton<AccountInfo>.instance.GetSpellStoneCount( SelectSpell.Index );
        // The single sale covers every owned stone of this kind; for example, 4 stones at 50 sell
        // gold each give 200.
        iSellCostFirst = iSellCountFirst * Singleton<ResourceManager>.instance.GetSpellCost( SelectSpell.Grade ).SellGold;

        ChkMark.SetActive( false );
        UpdateSpellSellDesc();

        OpenWindow();
    }

    void CalcGroupSpellSellData()
    {
        // A positive count means the totals are already computed; with no matching stones the
        // count stays 0 and each toggle rescans.
        if( iGroupSellCount > 0 )
        {
            return;
        }

        iGroupSellCost = 0;
        eITEMOPTION compare_option = SelectSpell.Option;

        using( Dictionary<int, ResSpellOption>.Enumerator e = Singleton<ResourceManager>.instance.GetSpellDicEnumerator() )
        {
            while(e.MoveNext()) 
            {
                // Matches on the same option with the grade compared as bytes; the selected
                // stone's own kind passes too, since equal grades match.
                ResSpellOption getSpell = e.Current.Value;
                // 같은 계열, 낮은 등급?
                if( getSpell.Option == compare_option && (byte)getSpell.Grade <= (byte)SelectSpell.Grade )
                {
                    // 갯수 있는 것?
                    int iCnt = Singleton<AccountInfo>.instance.GetSpellStoneCount(getSpell.Index);
                    if( iCnt > 0 )
                    {
                        iGroupSellCount += iCnt;
                        // Adds the stone count times the per-grade sell gold; for example, 3
                        // stones at 20 add 60.
                        iGroupSellCost += Singleton<ResourceManager>.instance.GetSpellCost( getSpell.Grade ).SellGold * iCnt;
                    }
                }
            } // while end
        }
    }

    void UpdateSpellSellDesc()
    {
        bool isChk = ChkMark.activeSelf;
        string spellOption = SelectSpell.GetOptionString();

        Utility.Game.sharedSB.Length = 0;
        // 체크상태 컬러
        Utility.Game.sharedSB.Append( isChk ? OnCheckLbColor : OffCheckLbColor );
        // Both states use the same description format and differ only in the count and cost passed
        // in.
        Utility.Game.sharedSB.AppendFormat( Localization.Get("GroupSellSpellCheck"), spellOption );
        LbChkboxDesc.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;

        if( isChk )
        {
           Utility.Game.sharedSB.AppendFormat(  Localization.Get("GroupSellSpellDesc"), spellOption, iGroupSellCount, iGroupSellCost );
        }
        else
        {
           Utility.Game.sharedSB.AppendFormat( Localization.Get("GroupSellSpellDesc"), spellOption, iSellCountFirst, iSellCostFirst );
        }

        LbDesc.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
    }

    public void OnClickConfirm()
    {
        if (ItemSellCallback != null)
        {
            // The callback gets the current checkbox state and the group list; in spell mode that
            // list holds no spell data.
            ItemSellCallback( true, ChkMark.activeSelf, GroupSellLists );

        }
        CloseWindow(true);
    }

    public void OnClickCancel()
    {
        if (ItemSellCallback != null )
        {
            // Cancel also passes the checkbox state and list, but with false as the result.
            ItemSellCallback( false, ChkMark.activeSelf, GroupSellLists );
        }

        CloseWindow();
    }
}
