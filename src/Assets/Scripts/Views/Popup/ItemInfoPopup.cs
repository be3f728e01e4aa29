/*
 * Fills item ability widgets from a ShopItem and its ItemInfo. Ability sets the level label, the
 * level fill, the current skill and, for owned items below max level, the next-level skill.
 * AbilityCharacter runs the base Init and adds attack values for character items. Both classes are
 * serializable so their widget fields can be assigned in the editor.
 */
using UnityEngine;

[System.Serializable]
public class Ability
{
    public GameObject m_uiParent;

    // 레벨
    public UILabel m_uiLevel;
    public UIFilledSprite m_uiLevelFilled;

    // 스킬
    public UILabel m_uiSkill;

    // 다음강화
    public GameObject m_uiNextUpgrade;

    // 다음스킬
    public UILabel m_uiNextUpgradeSkill;

    public virtual void Init(ShopItem shopItem, ItemInfo info)
    {
        // 레벨
        m_uiLevel.text = shopItem.Level.ToString();
        // The fill is level over the category's max level; for example, level 3 of max 10 gives
        // 0.3, and 1.0f forces float division.
        m_uiLevelFilled.fillAmount = (1.0f * shopItem.Level) / Const.GetMaxLevel(shopItem.Category);

        // 스킬
        m_uiSkill.text = info.GetSkillName(shopItem.Level);


        // 다음 강화
        bool next = false;

        // The next-upgrade block is hidden for unowned items and at max level; ShowNextLevel gives
        // subclasses the same test.
        if (!shopItem.Owned || shopItem.Level == Const.GetMaxLevel(shopItem.Category))
        {
            next = false;
        }
        else
        {
            next = true;
        }

        if (next)
        {
            m_uiNextUpgrade.SetActive(true);
            m_uiNextUpgradeSkill.text = info.GetSkillName(shopItem.Level + 1);
        }
        else
        {
            m_uiNextUpgrade.SetActive(false);
        }
    }

    protected bool ShowNextLevel(ShopItem shopItem)
    {
        if (!shopItem.Owned || shopItem.Level == Const.GetMaxLevel(shopItem.Category))
        {
            return false;
        }
        else
        {
            return true;
        }
    }
}


[System.Serializable]
public class AbilityCharacter : Ability
{
    // 공격력
    public UILabel m_uiAttack;
    public UILabel m_uiNextUpgradeAttack;

    public override void Init(ShopItem shopItem, ItemInfo info)
    {
        base.Init(shopItem, info);

        // info must be a CharInfo for character items, or the casts below throw
        // InvalidCastException.
        if (shopItem.Category == Const.ItemCategory.kCharacter)
        {
            m_uiAttack.gameObject.SetActive(true);

            // 공격력
            m_uiAttack.text = ((CharInfo)info).GetAttack(shopItem.Level).ToString();

            // The next attack value is set only when ShowNextLevel allows a next level.
            if (ShowNextLevel(shopItem))
            {
                m_uiNextUpgradeAttack.text = ((CharInfo)info).GetAttack(shopItem.Level + 1).ToString();
            }
        }
    }
}
