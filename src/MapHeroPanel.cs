/*
 * Portrait panel for one hero on a map party screen. AdvancedSetUp fills it from an owned
 * Character and wires the button's click and hold events to callbacks that receive the panel's
 * index. SimpleSetUp fills it from a class ID alone. Locking, through isLocked or SetAvailable,
 * strips those listeners and blocks selection, dragging and highlight changes. AwayOnQuest locks
 * the panel for a side quest. Update then counts that quest down and unlocks the panel at zero,
 * and also turns an upward press-drag over the button into the hold callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;
using I2.Loc;

public class MapHeroPanel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    public SimpleCharacterPortrait m_CharacterPortrait;
    public Core.UI.ButtonBehaviour m_Button;
    public Text m_HeroPower;
    public Text m_HeroLvl;
    public Text m_RequiredText;
    public RankStars m_HeroRank;
    public float mPower;
    public GameObject m_Selected;
    private int m_Index;
    public int m_UnitID = 0;
    public int m_ClassID = 0;

    private bool m_InTouch;

    private UnityAction clickAction = null;
    private UnityAction m_DragAction = null;

    private bool m_IsSelected;

    private bool m_Dragging;


    public int GetUnitID() {
        return m_UnitID;
    }

    /// <summary>
    /// Locking removes every runtime onClick and onHold listener on the button, not only this
    /// panel's, and clears the stored actions so Update's drag path calls nothing. Unlocking
    /// rebuilds both actions only when AdvancedSetUp has already stored a selection callback. The
    /// lambdas read m_Index and c when invoked, not when built.
    /// </summary>
    public bool isLocked {
        get {
            return _isLocked;
        }
        set {
            _isLocked = value;
            if (_isLocked) {
                if (m_Button != null) {
                    // If we remove the listener it may have been sneaked in somewhere else,
                    // but we are forced to disable it otherwise a user could select a lock from the party.
                    m_Button.onClick.RemoveAllListeners();

                    // This event shouldn't be listening to any event from the inherited class.
                    m_Button.onHold.RemoveAllListeners();
                }
                m_DragAction = null;
                clickAction = null;
            }

            else if (m_Button != null && unitSelectedAction != null) {
                // Create and add the action for on release.
                clickAction = new UnityAction(() => unitSelectedAction(m_Index));

                // Create and add the action for on hold.
                m_DragAction =  new UnityAction(() => unitHoldAction(c, m_Index));

                m_Button.onClick.AddListener(clickAction);
                m_Button.onHold.AddListener(m_DragAction);
            }
        }
    }


    public MapHeroPanel() {
    }

    /// <summary>
    /// The callbacks and hero are stored first, because the isLocked setter and Update rely on them
    /// later.
    /// </summary>
    public void AdvancedSetUp(int index, Character c, System.Action<int> unitSelectedAction,
                                             System.Action<Character, int> unitHoldAction
    ) {
        this.unitSelectedAction = unitSelectedAction;
        this.unitHoldAction = unitHoldAction;

        this.c = c;

        heroImage = m_CharacterPortrait.GetComponent<Image>();

        m_Index = index;
        m_ClassID = c.classID;
        m_UnitID = c.unitID;
        m_CharacterPortrait.Initialize(c, string.Empty);

        if (m_Selected != null) {
            m_Selected.SetActive(false);
        }

        // If there is no button the intention is to display this panel as a simple UI element without any interaction.
        if (m_Button != null && unitSelectedAction != null) {
            // Create and add the action for on release.
            clickAction = new UnityAction(() => unitSelectedAction(m_Index));

            // Create and add the action for on hold.
            m_DragAction =  new UnityAction(() => unitHoldAction(c, m_Index));

            m_Button.onClick.AddListener(clickAction);
            m_Button.onHold.AddListener(m_DragAction);
        }

        if (m_HeroRank != null) {
            m_HeroRank.SetStars(c.rank);
        }
		
        mPower = c.displayPower;

        if (m_HeroPower != null) {
            // Power is shown rounded to a whole number, so 1234.6 displays as 1235.
            m_HeroPower.text = Mathf.RoundToInt(mPower).ToString();
        }

        if (m_HeroLvl != null) {
			m_HeroLvl.text = c.localizedDisplayRarity.ToUpper();
			m_HeroLvl.color = c.rarityColor;
		}

        // Called last, so mPower and m_ClassID finally come from the given class and power; the
        // panel keeps this hero's unit, which SimpleSetUp takes for the first of its class.
        SimpleSetUp(c.classID, c.displayPower);
        m_UnitID = c.unitID;
    }

    public void SimpleSetUp(int classID, float power = 0, bool forceUnitID = false) {
        
        heroImage = m_CharacterPortrait.GetComponent<Image>();

        if (m_Selected != null) {
            m_Selected.SetActive(false);
        }

        // Takes the first owned unit with this class ID, in the order the units collection yields
        // them. When there is none, c is null and m_UnitID keeps its earlier value.
        var ownedUnits = BlitzHelper.currentUser.units.Values.ToList();
        Character c =
            ownedUnits
                .Where(i => i.classID == classID)
                .FirstOrDefault();


        GSCharacter classInfo = GSCharacter.ByClassID(classID);
        
        m_ClassID = classInfo.classID;

        if (c != null) {
            m_UnitID = c.unitID;
        }
        
        // The portrait is rebuilt from class data, replacing any portrait set from a Character.
        // mPower becomes the given power, which is 0 when omitted.
        m_CharacterPortrait.Initialize(classInfo, string.Empty);
        
        mPower = power;
    }

    public void AffinitySetUp(string affinity) {
        m_CharacterPortrait.Initialize(null, affinity);
    }

    public void RequiredTextEnable(bool enable) {
        if (m_RequiredText != null) {
            m_RequiredText.gameObject.SetActive(enable);
        }
    }

    public void Unselect() {
        if (m_Selected != null) {
            m_Selected.SetActive(false);
        }
    }

    public void Select() {
        if (isLocked) {
            return;
        }

        if (m_Selected != null) {
            m_Selected.SetActive(true);
        }
    }

    /// <summary>
    /// Selecting hides the whole panel and deselecting shows it again; while hidden, Update no
    /// longer runs. Ignored while locked.
    /// </summary>
    public void SetSelected(bool selected) {
        if (isLocked) {
            return;
        }

        m_IsSelected = selected;
        gameObject.SetActive(!selected);
    }

    public void SetDisabled(bool disabled) {
        if (m_IsSelected) {
            return;
        }

    }
	
    public Material hpMaterialOff;
	
    Image heroImage;
	
    public DB.SideQuestDB.SideQuestRequirements requirement;

    public ServerObjects.UserSideQuest currentUserSideQuest;

    public Text timerText;

    public GameObject powerArea;
    public GameObject awayOnQuest;
	
    /// <summary>
    /// Set once the quest countdown reaches zero, so the finished text and the unlock happen a
    /// single time.
    /// </summary>
    bool stopUpdate = false;

    void Update() {
        if (!stopUpdate) {
            UpdateTimeRemaining();      
        }

        if (isLocked) {
            return;
        }

        // A press starts a touch only inside the button's screen rectangle. Without a button the
        // rectangle stays empty, so no touch starts.
        if (Input.GetMouseButtonDown(0)) {
            if (m_Button != null) {
                m_CurrentRect = Core.Util.ScreenRectForRectTransform(m_Button.GetComponent<RectTransform>());
            }
			if (m_CurrentRect.Contains(Input.mousePosition)) {
                m_InTouch = true;
                m_InitialTouchPosition = Input.mousePosition;
            }
        }

        if (m_InTouch) {
            // Touch moved in the X axis.
            if (Input.GetMouseButton(0) == false ||
                Mathf.Abs(Input.mousePosition.x - m_InitialTouchPosition.x) > m_CurrentRect.width * 0.25f) {
                m_InTouch = false;
            }
            // Swipe up or touch held up some pixels, moved up either way.
            else if (Input.mousePosition.y - m_InitialTouchPosition.y > m_CurrentRect.height * 0.1f ||
                (Input.mousePosition.y - m_InitialTouchPosition.y > m_CurrentRect.height * 0.05f &&
                Input.mousePosition.y > m_CurrentRect.yMax)
            ) {

                if (m_DragAction != null) {
                    m_DragAction();
                }
            }
        }

    }

    private Vector2 m_InitialTouchPosition = Vector2.zero;
    private Rect m_CurrentRect = new Rect();
    private Action<int> unitSelectedAction;
    private Action<Character, int> unitHoldAction;
    private Character c;
    private bool _isLocked;

    public void OnPointerEnter(PointerEventData eventData) {
        if (isLocked) {
            return;
        }

        // The highlight follows the pointer only while SetDragging has turned dragging on.
        if (m_Dragging) {
            m_Selected.SetActive(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (isLocked) {
            return;
        }

        if (m_Dragging) {
            m_Selected.SetActive(false);
        }
    }

    public void SetDragging(bool dragging) {
        if (isLocked) {
            return;
        }

        m_Dragging = dragging;
    }



    /// <summary>
    /// Stores the quest so Update starts its countdown, then clears the highlight and locks the
    /// panel.
    /// </summary>
    public void AwayOnQuest(ServerObjects.UserSideQuest userSideQuest) {
        currentUserSideQuest = userSideQuest;

        Unselect();

        SetAvailable(false);

    }

    /// <summary>
    /// The lock is set first, which removes or restores the listeners. When disabled, rarity and
    /// power are hidden and the away marker and timer are shown; enabling does the reverse.
    /// </summary>
    public void SetAvailable(bool enable) {

        isLocked = !enable;

        m_CharacterPortrait.m_RarityImage.gameObject.SetActive(enable);
        m_CharacterPortrait.Desaturate(!enable);
        awayOnQuest.SetActive(!enable);
        timerText.gameObject.SetActive(!enable);
        powerArea.SetActive(enable);

    }

    private void UpdateTimeRemaining() {
        if (currentUserSideQuest == null) {
            return;
        }

        // Seconds left are the quest end timestamp minus the current one, floored at zero. An end
        // of 1000 at time 940 shows 60 seconds.
        float timeRemaining = Mathf.Max(0, currentUserSideQuest.endTS - DBTimeHelper.GetCurrentDBTimestamp());

        if (timeRemaining > 0) {
            timerText.text =
                TimeStringConverter.SecToString((int)timeRemaining, TimeStringConverter.timeFormat.dayHourMinSec_Letters);

        } else {
            // At zero the done text replaces the timer and the panel unlocks.
            timerText.text = I2.Loc.ScriptLocalization.TXT_SCRIPTS_SideQuests_QuestDone;
            stopUpdate = true;
            SetAvailable(true);

        }

    }
}
