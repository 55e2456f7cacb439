/*
 * Computes experience and money after a fight, and converts between total experience, level and
 * the level bar width. CalculateExpMoney reads tuning factors from the LevelingParameters
 * component in the scene and stores its results in GainedExp and GainedMoney for later reads. The
 * required experience for a level is the cube of one less than that level, with 4 at level 2.
 * CalculateLevel caps the level at 50. ProcessLevelUpEvent starts one notification per store item
 * unlocked by a level change.
 */
using System;
using System.Linq;
using BackendService.Notification;
using UnityEngine;

public static class LevelingUpManager
{
    public static int GainedExp { get; private set; }
    /// <summary>
    /// Net money change: winnings minus losses, which is negative after a lost fight.
    /// </summary>
    public static int GainedMoney { get; private set; }

    public static float LastPlayerExp = 0;

    /// <param name="pHP">%</param>
    /// <param name="pWF">0-5</param>
    /// <param name="eWF">0-5</param>
    /// <param name="pPF">height</param>
    /// <param name="ePF">height</param>
    public static void CalculateExpMoney(bool isLose, bool isEscape, int pLevel, int eLevel, int pMoney, int pHP,
        float pWF, float eWF,
        float pPF, float ePF)
    {
        // Looked up on every call; without the component both results are set to zero.
        var consts = GameObject.FindObjectOfType<LevelingParameters>();

        if(consts == null)
        {
            Debug.LogWarning("Cant find leveling consts in scene!");
            GainedExp = 0;
            GainedMoney = 0;
            return;
        }

        //TypeOfOpponentLevel
        //A (+1/-1/0) 
        int valA = pLevel >= eLevel ? -1 : (eLevel - pLevel) < 10 ? 0 : 1;
        //TypeOfOpponentsWeaponUsageForm
        //B (+1/-1/0) 
        int valB = (pWF >= eWF) ? -1 : (eWF - pWF) < 3 ? 0 : 1;
        //Type of Player Pose
        float valC = (pPF < 0f && ePF >= 0f) ? consts.A_Variant1 : consts.A_Variant2;
        //SLV
        float valD = valA == -1 ? consts.B_Variant1 : (valA == 0 ? consts.B_Variant2 : consts.B_Variant3);
        //TypeOfOpponentsWeaponUsageForm
        float valE = valB == -1 ? consts.C_Variant1 : (valB == 0 ? consts.C_Variant2 : consts.C_Variant3);
        //TypeOfPlayerHealthState
        float valF = pHP < 40 ? consts.D_Variant1 : (pHP <= 60 ? consts.D_Variant2 : consts.D_Variant3);
        //TypeOfPlayerLevel
        //G
        float valG = pLevel <= eLevel ? consts.E_Variant1 : consts.E_Variant2;
        //TypeOfPlayerWeaponUsageForm
        //H
        float valH = valB == -1 ? consts.F_Variant1 : consts.F_Variant2;

        //Level Group
        int valLevelGroup = GetLevelGroup(eLevel);
        //Opponent Level
        int valOpponentLevel = eLevel;


        int gainedMoney = 0;
        int loseMoney = 0;

        if (isEscape)
        {
            GainedExp = 0;
            // An escape never earns experience. For a won escape against level 10 (group 2),
            // floor(2*10*90/7) = 257 coins; a lost escape costs 20% of pMoney.
            gainedMoney = isLose ? 0 : Mathf.FloorToInt(valLevelGroup * valOpponentLevel * 90f / 7f);
            loseMoney = isLose ? Mathf.FloorToInt(pMoney * 0.2f) : 0;
        }
        else
        {
            // With the field defaults, a player at level 10 against level 10 (group 2) with equal
            // weapon forms and 50 HP gives 1*1*1*1.2*2*10*30/7 ≈ 102.86 experience. A win floors
            // this to 102 and pays floor(102.86*2.5) = 257 coins.
            float exp = valC*valD*valE*valF*valLevelGroup*valOpponentLevel*30f/7f;
            if (isLose)
            {
                // A loss keeps a fifth of the experience. In the example, 102.86/5 floors to 20,
                // and 1000 coins with G=2 and H=2 lose floor(1000*0.4) = 400.
                exp /= 5f;
                loseMoney = Mathf.FloorToInt(pMoney*valG*valH*0.1f);
            }
            else
            {
                gainedMoney = Mathf.FloorToInt(exp*2.5f);
            }

            GainedExp = Mathf.FloorToInt(exp);
        }


        GainedMoney = gainedMoney - loseMoney;

 
    }

    /// <summary>
    /// Climbs while the experience reaches the next threshold. For 30 experience, thresholds 4, 8
    /// and 27 pass and 64 does not, so the level is 4.
    /// </summary>
    public static int CalculateLevel(float fullExp)
    {
        int level = 1;
        int required = GetLevelRequiredExp(level+1);

        while (fullExp >= required)
        {
            level++;
            if (level >= 50)
            {
                level = 50;
                return level;
            }
            required = GetLevelRequiredExp(level + 1);
        }

        return level;
    }

    /// <summary>
    /// Selects store items whose targetLevel lies in (oldLevel, newLevel] and whose gender is
    /// UniSex or the current player's. Weapons come first, then customizations, then power-ups.
    /// Going from level 4 to 5 picks items with targetLevel 5 only.
    /// </summary>
    public static void ProcessLevelUpEvent(int oldLevel, int newLevel)
    {
        Func<StoreItem, bool> newItemPredicate = delegate(StoreItem item)
        {
               if (item.targetLevel > newLevel) return false;
               if (item.targetLevel <= oldLevel) return false;
               if (item.gender != Gender.UniSex && item.gender != InfoHolder.GetPlayerInfo().Gender) return false;
               return true;
        };

        var earnedItems =
           Store.GetInstance().weapons
               .Select((item) => new { Item = item, Type = NotificationType.WeaponHighlight })
               .Concat(Store.GetInstance().customizations
               .Select((item) => new { Item = item, Type = NotificationType.CustomizationHighlight }))
               .Concat(Store.GetInstance().powerUps
               .Select((item) => new { Item = item, Type = NotificationType.PowerUpHighlight }))
               .Where(i => newItemPredicate(i.Item));
        
        foreach (var ei in earnedItems)
        {
            ServerHelper.NotificationServer.AddNewNotification(
                new Notification(
                    ei.Type,
                    ei.Item.displayNameGUI
                )
            ).Start();
        }
    }

    public static float GetLevelBarWidth(float exp, float fullBarWidth)
    {
        // For 30 experience the level is 4, so the bar spans 27 to 64, and the value passed to
        // Remap is 30 within that span.
        int level = GetExperienceLevel(exp);
        float curr = GetLevelRequiredExp(level);
        float next = GetLevelRequiredExp(level + 1);

        return Utils.Remap(exp, curr, next, 0, fullBarWidth);
    }

    public static int GetLevelRequiredExp(int level)
    {
        if (level <= 1)
            return 0;
        if (level == 2)
            return 4;

        level--;
        return level * level * level;
    }

    /// <summary>
    /// Uses a cube root instead of the loop in CalculateLevel and has no cap at 50. For example, 30
    /// gives 3.1, which truncates to 3, plus 1 gives 4.
    /// </summary>
    private static int GetExperienceLevel(float exp)
    {
        if (exp < 4f)
            return 1;
        if (exp < 8f)
            return 2;

        return (int)Mathf.Pow(exp, 0.333333333f) + 1;
    }

    public static int GetLevelGroup(int level)
    {
        // Any level outside 1 to 41, including 0, negatives and 42 and above, falls into group 6.
        int pLevelGroup = 6;
        if (level >= 1 && level <= 6) pLevelGroup = 1;
        if (level >= 7 && level <= 15) pLevelGroup = 2;
        if (level >= 16 && level <= 24) pLevelGroup = 3;
        if (level >= 25 && level <= 32) pLevelGroup = 4;
        if (level >= 33 && level <= 41) pLevelGroup = 5;
        return pLevelGroup;
    }
}
