/*
 * Central registry for tutorial-controlled UI. Handlers check in and out under their
 * UITutorialType. SetEnabled and SetGlowing record a type's state in a set and push it to each
 * registered handler of that type, dropping destroyed handlers along the way. Enabling a type also
 * marks it seen in PlayerPrefs, and IsSeen combines that mark with overall tutorial progress and a
 * fixed list of village elements.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITutorialStateManager : Singleton<UITutorialStateManager>
{
    private HashSet<UITutorialType> m_EnabledObjects = new HashSet<UITutorialType>();
    private HashSet<UITutorialType> m_GlowingObjects = new HashSet<UITutorialType>();
    private Dictionary<UITutorialType, List<UITutorialStateHandler>> m_Handlers = new Dictionary<UITutorialType, List<UITutorialStateHandler>>();

    /// <summary>
    /// Per-type PlayerPrefs key prefix; the type's name is appended, giving for example
    /// TutorialSeen_Village_ButtonShop.
    /// </summary>
    private static readonly string SEEN_PREFKEY = "TutorialSeen_";
    /// <summary>
    /// Only these types can ever report unseen; every other type counts as seen.
    /// </summary>
    private static readonly List<UITutorialType> NEEDS_TO_BE_SEEN = new List<UITutorialType>()
    {
        UITutorialType.Village_ButtonShop,
        UITutorialType.Village_ButtonArena,
        UITutorialType.Village_ButtonGuild,
        UITutorialType.Village_ButtonSummon,
        UITutorialType.Village_ButtonHeroes,
        UITutorialType.Village_ButtonWorld,
        UITutorialType.Village_ButtonGoals,
        UITutorialType.Village_ButtonMail,
        UITutorialType.Village_ButtonOptions,
        UITutorialType.Village_ButtonQuests,
        UITutorialType.Village_TopUI,
    };

    public void CheckIn(UITutorialStateHandler handler)
    {
        // A type's list is created on its first check-in, and the Contains test stops a handler
        // from being added twice.
        if (!m_Handlers.ContainsKey(handler.MyUIType))
            m_Handlers.Add(handler.MyUIType, new List<UITutorialStateHandler>());

        if (!m_Handlers[handler.MyUIType].Contains(handler))
            m_Handlers[handler.MyUIType].Add(handler);
    }

    public void CheckOut(UITutorialStateHandler handler)
    {
        if (m_Handlers.ContainsKey(handler.MyUIType) &&
            m_Handlers[handler.MyUIType] != null &&
            m_Handlers[handler.MyUIType].Contains(handler))
        {
            m_Handlers[handler.MyUIType].Remove(handler);
        }
    }

    public bool IsSeen(UITutorialType uiType)
    {
        // Seen if intro progress has reached the number of checkpoint keys, or the type's pref is
        // 1, or the type is not on the must-see list; with 10 checkpoints, progress 10 makes every
        // type seen.
        return IntroTutorialManager.GetIntroTutorialProgress() >= IntroTutorialManager.checkpointKeys.Keys.Count ||
            PlayerPrefs.GetInt(SEEN_PREFKEY + uiType.ToString(), 0) == 1 ||
            !NEEDS_TO_BE_SEEN.Contains(uiType);
    }

    public bool IsEnabled(UITutorialType uiType)
    {
        return m_EnabledObjects.Contains(uiType);
    }

    public bool IsGlowing(UITutorialType uiType)
    {
        return m_GlowingObjects.Contains(uiType);
    }

    public void SetGlowing(UITutorialType uiType, bool enabled)
    {
        if (enabled)
            m_GlowingObjects.Add(uiType);
        else
            m_GlowingObjects.Remove(uiType);

        if (m_Handlers.ContainsKey(uiType) &&
            m_Handlers[uiType] != null)
        {
            for (int i = 0; i < m_Handlers[uiType].Count; i++)
            {
                // Unity's == null is also true for destroyed handlers. Removing one shifts the
                // rest down, so i is stepped back to avoid skipping the next entry.
                if (m_Handlers[uiType][i] == null)
                {
                    m_Handlers[uiType].RemoveAt(i);
                    i--;
                }
                else
                {
                    m_Handlers[uiType][i].SetGlowing(enabled);
                }
            }
        }
    }

    public void SetEnabled(UITutorialType uiType, bool enabled, bool trySetActive)
    {
        if (enabled)
        {
            // The seen flag is written only when enabling; disabling never clears it.
            PlayerPrefs.SetInt(SEEN_PREFKEY + uiType.ToString(), 1);
            m_EnabledObjects.Add(uiType);
        }
        else
        {
            m_EnabledObjects.Remove(uiType);
        }

        // With trySetActive false only the stored set changes and the handlers are left as they
        // are.
        if (trySetActive && 
            m_Handlers.ContainsKey(uiType) &&
            m_Handlers[uiType] != null)
        {
            for (int i = 0; i < m_Handlers[uiType].Count; i++)
            {
                if (m_Handlers[uiType][i] == null)
                {
                    m_Handlers[uiType].RemoveAt(i);
                    i--;
                }
                else
                {
                    m_Handlers[uiType][i].SetInteractableState(enabled);
                }
            }
        }
    }
}
