/*
 * Applies changes to the current user's unit dictionary, keyed by unitID, and announces them
 * through static events. Changes are reported through OnUnitsUpdate, plus the new-unit, level-up,
 * rank-up or awaken event where one applies. The caller's source string is passed through to
 * listeners. Listeners see the change already made, except in removeUnit, which raises its event
 * before removing.
 */
using System.Collections.Generic;
using UnityEngine;
using ServerObjects;

public class UnitManager 
{
    public delegate void UnitsUpdated(Character[] updatedUnits, string source);
    public delegate void NewUnitsAdded(Character[] newUnits, string source);
    public delegate void UnitLevelUp(Character c, string source);
    public delegate void UnitRankUp(Character c, string source);
    public delegate void UnitAwakenUp(Character c, string source);
    public static event UnitsUpdated OnUnitsUpdate;
    public static event NewUnitsAdded OnNewUnitsAdded;
    public static event UnitLevelUp OnUnitLevelUp;
    public static event UnitRankUp OnUnitRankUp;
    public static event UnitAwakenUp OnUnitAwakenUp;

    public static void addUnit(Character unit, string source)
    {
        // A duplicate id is logged and dropped, and no event is raised.
        if (BlitzHelper.currentUser.units.ContainsKey(unit.unitID))
        {
            Debug.LogError("Unit ID " + unit.unitID + " already exists!");
            return;
        }

        BlitzHelper.currentUser.units.Add(unit.unitID, unit);

        if(OnUnitsUpdate != null)
            OnUnitsUpdate.Invoke(new Character[] { unit }, source);
        // Unlike addUnits, this path makes no NotificationManager call.
        if (OnNewUnitsAdded != null)
            OnNewUnitsAdded.Invoke(new Character[] { unit }, source);
    }
    public static void addUnits(Character[] units, string source)
    {
        // On a duplicate the method returns at once. Units earlier in the array stay added and
        // notified, but no event is raised for any of them.
        foreach (Character unit in units){
            if (BlitzHelper.currentUser.units.ContainsKey(unit.unitID))
            {
                Debug.LogError("Unit ID " + unit.unitID + " already exists!");
                return;
            }
            BlitzHelper.currentUser.units.Add(unit.unitID, unit);
            NotificationManager.Notify(unit.unitID, NotificationManager.NotificationType.New, NotificationManager.NotificationCategory.Hero);
        }
        // Listeners receive the whole input array.
        if (OnUnitsUpdate != null)
            OnUnitsUpdate.Invoke(units, source);
        if (OnNewUnitsAdded != null)
            OnNewUnitsAdded.Invoke(units, source);
    }
    public static void addUnitKey(int unitID, int kID, int q, string source)
    {
        // An unknown unitID is ignored silently.
        if (BlitzHelper.currentUser.units.ContainsKey(unitID))
        {
            BlitzHelper.currentUser.units[unitID].AddUnitKey(kID, q);
            if (OnUnitsUpdate != null)
                OnUnitsUpdate.Invoke(new Character[] { BlitzHelper.currentUser.units[unitID] }, source);

            NotificationManager.UpdateUpgradeNotifications();
        }
    }
    public static void UnitsAltered(unitDataObj uData, string source)
    {
        if (BlitzHelper.currentUser.units.ContainsKey(uData.unitID))
        {
            Character oldCharacter = BlitzHelper.currentUser.units[uData.unitID];
            // The unit is rebuilt from the server data rather than edited. Level and awakenedLevel
            // are whatever the new Character reports, and rank is set after construction from
            // uData.
            Character newCharacter = Character.FromCharacter(
                    GSCharacter.ByClassID(uData.classID)
                    , uData.exp
                    , uData.unitID
                    , uData.unitKeys
                    , -1
                    , BattleInitChar.BossType.NotBoss);

            newCharacter.rank = uData.rank;

            BlitzHelper.currentUser.units[uData.unitID] = newCharacter;

            // Each increase over the old character raises its own event, so one change can fire
            // level, rank and awaken events before the general update.
            if (newCharacter.level > oldCharacter.level && OnUnitLevelUp != null)
                OnUnitLevelUp(newCharacter, source);

            if (newCharacter.rank > oldCharacter.rank && OnUnitRankUp != null)
                OnUnitRankUp(newCharacter, source);

            if (newCharacter.awakenedLevel > oldCharacter.awakenedLevel && OnUnitAwakenUp != null)
                OnUnitAwakenUp(newCharacter, source);

            if (OnUnitsUpdate != null)
                OnUnitsUpdate.Invoke(new Character[] { BlitzHelper.currentUser.units[uData.unitID] }, source);
        }
    }
    public static void UnitsExpAdded(unitexpResponseObj[] unitExp, string source)
    {
        // A null unitExp or a null unit dictionary returns early without raising any event.
        if (unitExp == null || BlitzHelper.currentUser.units == null)
            return;

        List<Character> updatedCharaters = new List<Character>(unitExp.Length);
        for (int i = 0; i < unitExp.Length; i++)
        {
            if (BlitzHelper.currentUser.units.ContainsKey(unitExp[i].unitID))
            {
                Character target = BlitzHelper.currentUser.units[unitExp[i].unitID];
                updatedCharaters.Add(target);

                //Level Up
                int previousLevel = target.level;
                int expDifference = unitExp[i].exp - target.exp;
                // Level is read before and after exp is assigned, and the level-up event fires
                // only if it has risen in between.
                target.exp = unitExp[i].exp;

                if (target.level > previousLevel && OnUnitLevelUp != null)
                    OnUnitLevelUp(target, source);
            }
        }

        // Raised even when no listed unit was found, with an empty array.
        if (OnUnitsUpdate != null)
            OnUnitsUpdate(updatedCharaters.ToArray(), source);
    }
    public static void removeUnit(int uID, string source)
    {
        // At most one removal happens. The first pass either removes the unit and breaks, or, for
        // an absent id, every pass finds nothing and no event fires.
        for (int i = 0; i < BlitzHelper.currentUser.units.Count; i++)
        {
            if (BlitzHelper.currentUser.units.ContainsKey(uID))
            {
                // Raised before Remove so listeners can still find the unit in the dictionary.
                if (OnUnitsUpdate != null)
                    OnUnitsUpdate.Invoke(new Character[] { BlitzHelper.currentUser.units[uID] }, source);

                BlitzHelper.currentUser.units.Remove(uID);
                break;
            }
        }
    }
}
