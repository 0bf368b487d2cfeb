/*
 * Gathers the running state timers of every ActionStateHandler in the scene into one history per
 * character, and shows the selected character's history as text. Each Update first clears every
 * entry's active flag. It then finds all handlers, adding a record and a selection button for any
 * new one, and lets each record refresh its entries from that handler's timers. Last, it marks
 * every entry that was not refreshed as finished. Entries are kept newest first, and a state that
 * finishes and later restarts gets a new entry instead of reusing the old one.
 */
using System.Runtime.Versioning;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

/// <summary>
/// Manages the viewer of the action histories of all the active CharacterViews in the scene.
/// </summary>
public class ActionHistoryManager : MonoBehaviour
{
    /// <summary>
    /// Set only by the first instance to run Awake; later instances leave it unchanged, and Get
    /// returns it.
    /// </summary>
    private static ActionHistoryManager s_Singleton;

    /// <summary>
    /// Height of one text line; UpdateHistory multiplies it by the entry count plus one for the
    /// character-name line.
    /// </summary>
    public static float LINE_HEIGHT = 15.75f;
    
    public RectTransform m_CharacterButtonSample;
    public Button m_HistoryButton;
    public Text m_HistoryText;

    /// <summary>
    /// One record per handler found, in the order found; nothing here removes records, so a
    /// destroyed character's history stays listed with all entries finished.
    /// </summary>
    public List<CharacterHistoryData> m_History = new List<CharacterHistoryData>();
    
    /// <summary>
    /// Index into m_History of the character whose history is shown; the character buttons set it
    /// and the history button reads it.
    /// </summary>
    private int m_SelectedIndex = 0;
    
    [Serializable]
    public class StateHistoryData
    {
        /// <summary>
        /// Set once the state stops appearing in the handler's timers and never cleared; such an
        /// entry is kept as a record, and a new entry is made if the state runs again.
        /// </summary>
        public bool m_InActive = false;
        [SerializeField]
        private int m_Id;

        /// <summary>
        /// Cleared at the start of each manager Update and set again only while the state is still
        /// running; rows with it set are drawn with an arrow.
        /// </summary>
        public bool m_Active = true;
        public float m_Timer = 0;
        public float m_AnimationTimer = 0;
        public float m_AnimationLength = 0;

        [SerializeField]
        private string m_Name = string.Empty;
        
        public StateHistoryData(int id, string name)
        {
            m_Id = id;
            m_Name = name;
        }

        public int GetId()
        {
            return m_Id;
        }

        public string GetName()
        {
            return m_Name;
        }
    }

    [Serializable]
    public class CharacterHistoryData
    {
        public ActionStateHandler m_ActionStateHandler;
        [SerializeField]
        private int m_Id;
        [SerializeField]
        private Animator m_Animator;

        public List<StateHistoryData> m_StateHistory = new List<StateHistoryData>();

        [SerializeField]
        private Dictionary<int, string> m_StateNames = new Dictionary<int, string>();

        private string m_Name = string.Empty;

        public CharacterHistoryData(ActionStateHandler actionStateHandler)
        {
            m_Id = actionStateHandler.GetInstanceID();
            m_ActionStateHandler = actionStateHandler;
            m_Name = m_ActionStateHandler.gameObject.name;

            m_Animator = actionStateHandler.GetComponentInChildren<Animator>();

            var states = GetStates(m_Animator);
            foreach (var state in states)
            {
                // Names are keyed by Animator.StringToHash so they can be matched to the timers'
                // name hashes; a name whose hash is already a key is skipped.
                int nameHash = Animator.StringToHash(state);
                if (m_StateNames.ContainsKey(nameHash))
                {
                    continue;
                }

                m_StateNames.Add(nameHash, state);
            }
        }

        public void Update()
        {
            if (m_ActionStateHandler == null)
                return;

            var timers = m_ActionStateHandler.GetActiveTimers();

            foreach (var timer in timers)
            {
                if (timer == null)
                    continue;

                // Find returns the first entry with this hash, which is the newest; if that one
                // has finished, the state has started again, so a new entry is put at the front.
                StateHistoryData history = m_StateHistory.Find(x => x.GetId() == timer.m_NameHash);
                if (history == null || history.m_InActive)
                {
                    history = new StateHistoryData(timer.m_NameHash, GetStateName(timer));
                    m_StateHistory.Insert(0, history);
                }

                history.m_Active = true;
                history.m_Timer = timer.m_Time;
                history.m_AnimationTimer = timer.m_AnimationTime;
                history.m_AnimationLength = timer.m_AnimationLength;
            }
        }

        public int GetId()
        {
            return m_Id;
        }

        public override string ToString()
        {
            string result = m_Name + "\n";

            foreach (StateHistoryData history in m_StateHistory)
            {
                result += " ";
                if (history.m_Active)
                {
                    result += "->";
                }
                else
                {
                    result += "   ";
                }

                string time = string.Format("S:{0:0.00} ", history.m_Timer);
                time = time.PadRight(Mathf.Max(0, 8 - time.Length));

                string animationTime = string.Empty;
                if (history.m_AnimationLength > 0)
                {
                    animationTime = string.Format("SA:{0:0.00} ", history.m_AnimationTimer);
                    animationTime = animationTime.PadRight(Mathf.Max(0, 8 - animationTime.Length));
                }

                string frame = string.Format("F:{0:00} ", Core.Util.SecondsToFrames(history.m_Timer));
                frame = frame.PadRight(Mathf.Max(0, 8 - frame.Length));

                string name = string.Format("{0}", history.GetName());

                result += time + animationTime + frame + name + "\n";
            }

            return result;
        }

        public void SelectAction()
        {

        }

        /// <summary>
        /// Uses the name taken from the animator when there is one, else the name the timer
        /// carries.
        /// </summary>
        private string GetStateName(ActionStateHandler.StateEventTimer timer)
        {
            if (m_StateNames.ContainsKey(timer.m_NameHash))
            {
                return m_StateNames[timer.m_NameHash];
            }

            return timer.m_Name;
        }
    }

    public static ActionHistoryManager Get()
    {
        return s_Singleton;
    }

    public static List<string> GetStates(Animator animator)
    {
        List<string> result = new List<string>();

        return result;
    }
    
    void Awake()
    {
        if (s_Singleton == null)
        {
            s_Singleton = this;
        }

        m_HistoryButton.onClick.AddListener(() => {
            m_History[m_SelectedIndex].SelectAction();
        });
    }
	
    void Update()
    {
        // Clearing every flag first lets the pass after the handler updates tell which states no
        // handler reported this frame.
        foreach (CharacterHistoryData character in m_History)
        {
            foreach (StateHistoryData state in character.m_StateHistory)
            {
                state.m_Active = false;
            }
        }

        ActionStateHandler[] activeCharacters = GameObject.FindObjectsOfType<ActionStateHandler>();
        foreach (ActionStateHandler character in activeCharacters)
        {
            CharacterHistoryData history = m_History.Find(x => x.GetId() == character.GetInstanceID());
            if (history == null)
            {
                history = AddCharacter(character);
            }

            history.Update();
        }

        // Any entry no handler reported this frame is closed for good.
        foreach (CharacterHistoryData character in m_History)
        {
            foreach (StateHistoryData state in character.m_StateHistory)
            {
                if (state.m_Active == false)
                {
                    state.m_InActive = true;
                }
            }
        }

        UpdateHistory();
    }

    CharacterHistoryData AddCharacter (ActionStateHandler actionStateHandler)
    {
        CharacterHistoryData data = new CharacterHistoryData(actionStateHandler);
        if (m_CharacterButtonSample != null)
        {
            RectTransform parentRectTransform = m_CharacterButtonSample.parent.GetComponent<RectTransform>();
            // Sizes the button list to the sample's height times the child count taken before the
            // new button is added.
            parentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_CharacterButtonSample.rect.height * parentRectTransform.childCount);           
            RectTransform newSample = GameObject.Instantiate<RectTransform>(m_CharacterButtonSample);
            newSample.gameObject.SetActive(true);
            newSample.SetParent(parentRectTransform, false);
            // New buttons go first, so the list shows the newest character at the top.
            newSample.SetAsFirstSibling();
            newSample.GetComponentInChildren<Text>().text = actionStateHandler.gameObject.name;

            // Captured separately for each button, so each click selects the character that button
            // was made for.
            int characterIndex = m_History.Count;
            Button button = newSample.GetComponent<Button>();
            button.onClick.AddListener(() => 
            {
                // Buttons sit in reverse order of creation; if they come before one other child,
                // character k is child childCount - (k + 2). For example, with two buttons plus
                // that child, k = 0 is child 1 and k = 1 is child 0. The old selection turns white
                // and the new one green.
                parentRectTransform.GetChild(parentRectTransform.childCount - (m_SelectedIndex + 2)).GetComponent<Image>().color = Color.white;
                m_SelectedIndex = characterIndex;
                parentRectTransform.GetChild(parentRectTransform.childCount - (m_SelectedIndex + 2)).GetComponent<Image>().color = Color.green;
            });

            // Clicking at once selects the new character and highlights its button.
            button.onClick.Invoke();
        }

        // Added only after the button is wired, so characterIndex above equals this record's
        // index.
        m_History.Add(data);
        return data;
    }

    void UpdateHistory ()
    {
        // Does nothing while the selection points past the list, such as before any character has
        // been found.
        if (m_HistoryText == null || m_History.Count <= m_SelectedIndex)
            return;

        m_HistoryText.text = m_History[m_SelectedIndex].ToString();
        // One line per entry plus the name line; for example, 3 entries give 15.75 * 4 = 63.
        m_HistoryText.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, LINE_HEIGHT * (m_History[m_SelectedIndex].m_StateHistory.Count + 1));
    }
}
