/*
 * List cell for a hero class, filled further when the class is an owned unit. Instantiate loads
 * the prefab, stores the index and hides the friend icon and border effect. It always runs the
 * class Setup for the icon. A Character also gets the unit Setup for level, rank icons and rank-up
 * progress; otherwise SetUnowned disables the button and swaps the icon material. Cells compare
 * equal by unit ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class listItem_Unit : MonoBehaviour {
    public Text 	m_UnitInfoText;
    public Image 	m_UnitIconImage;
	public SpriteSwapper m_icon;

	public Image[]  m_RankIconImages = {};
	public Image 	m_iconFriend;

	public GameObject m_FXborder;
	public Material[] m_GreyscaleMats;

	public Color    m_ActualRankColor   = Color.yellow;
	public Color    m_MaxRankColor      = Color.grey;

    private Character m_UnitInfo;
    [SerializeField]
    private GameObject m_SelectedImage;

	public int m_Index;


	[SerializeField] ProgressBarBehaviour 	m_RankProgressBar;

	public static listItem_Unit Instantiate(GSCharacter unitInfo, bool vaultItem=false, bool hideSubparts = false, int index = 0) {

		listItem_Unit thisOpt = Instantiate(
				Resources.Load<listItem_Unit>(ResourcePaths.LISTITEM_UNIT_RESOURCES_PATH));

		thisOpt.m_iconFriend.gameObject.SetActive(false);
		thisOpt.m_Index = index;
		thisOpt.ShowBorderFX(false);

		if (hideSubparts) {
			// Ideally font resize on SMALL sizes but that would mess the visual consistency on the list.
			// For other screens we just want to hide the subparts.
			thisOpt.m_RankProgressBar.gameObject.SetActive(false);
		}

		// Because unitInfo is typed as GSCharacter, this call binds to the class overload even for
		// a Character; the cast below is what reaches the unit overload.
		thisOpt.Setup(unitInfo, vaultItem);

		if (unitInfo is Character) {
			// Additional info.
			Character CharacterInfo = (Character)unitInfo;
			thisOpt.Setup(CharacterInfo, vaultItem) ;

		}
		else {
			thisOpt.SetUnowned();
		}

		return thisOpt;
	}


    public void Setup(GSCharacter unitInfo, bool vaultUnit) {

		// Material 0 is set here; SetUnowned replaces it with material 1.
		m_icon.GetComponent<Image>().material = m_GreyscaleMats[0];

		GSCharacter classInfo = GSCharacter.ByClassID(unitInfo.classID);
		// The sprite changes only when the class has an image name; otherwise the prefab's sprite
		// stays.
		if (!string.IsNullOrEmpty(classInfo.image))
			m_icon.SetSprite(ResourcePaths.PATH_HERO_ICONS + classInfo.image);

	  }
	
	public void Setup(Character unitInfo, bool vaultUnit)
    {

        NotificationHandler.SetAssociatedID(gameObject, unitInfo.unitID);
        m_UnitInfo = unitInfo;

        // A rank above the icon count, such as rank 7 with six icons, is logged and the rest of
        // the setup is skipped.
        if(unitInfo.rank > m_RankIconImages.Length)

        {

            Debug.LogError(GetType().Name + ".Setup: Rank " + unitInfo.rank + " is not supported, max rank is " + m_RankIconImages.Length + ".");
            return;
        }

        m_UnitInfoText.gameObject.SetActive(true);
        if (vaultUnit) {
            m_UnitInfoText.text = Random.Range(1, 31) + " / " + Random.Range(3, 5) * 10;
        }
        else {

            m_UnitInfoText.text = I2.Loc.ScriptLocalization.TXT_UI_Generic_Level.ToUpper() + " " + unitInfo.level.ToString();
        }

		             
            // Awakened levels 1 to 3 choose the filled-icon colour. Any other level keeps
            // m_ActualRankColor as it was, which may be a colour left by an earlier Setup on this
            // cell.
            int awakenLevel = unitInfo.awakenedLevel;   


            if(awakenLevel ==1)
            {
                m_ActualRankColor    =   DB.AwakenDB.s_AwakenColor1;
            }
            if(awakenLevel ==2)
            {
                m_ActualRankColor    =   DB.AwakenDB.s_AwakenColor2;
            }
            if(awakenLevel ==3)
            {
                m_ActualRankColor    =   DB.AwakenDB.s_AwakenColor3;
            }
        

        // Icons below the rank take m_ActualRankColor and the rest take m_MaxRankColor. For rank 3
        // with five icons, indices 0 to 2 are filled.
        for (int i = 0; i < m_RankIconImages.Length; i++)
        {
            m_RankIconImages[i].gameObject.SetActive(i < unitInfo.rank);

            if (i < unitInfo.rank)
            {
                m_RankIconImages[i].color = m_ActualRankColor;
                
            }
            else
            {
                m_RankIconImages[i].color = m_MaxRankColor;
            }
        }

       for (int i = 0; i < m_RankIconImages.Length; i++)
        {

            m_RankIconImages[i].gameObject.SetActive(true);
        }


        // Ugly code start
        DB.CraftingDB.cRequirement r = DB.ClassDB.GetRankupItem(unitInfo.classID, unitInfo.rank);
        m_RankProgressBar.SetCurrentFill(0);
		// Fill is owned items of the rank-up requirement over the required count, clamped to 1.
		// Owning 30 of 60 fills half, and 90 of 60 fills fully. Without the item the fill stays 0.
		if (r != null && BlitzHelper.currentUser.items.ContainsKey(r.reqKey)) {
			// Represent the amount of item we have out of the amount of item for awakenning collected.
			float fillValue = Mathf.Clamp((float)BlitzHelper.currentUser.items[r.reqKey] / r.reqVal, 0f, 1f);
            m_RankProgressBar.SetCurrentFill(fillValue);
        }
        else if (r == null) {
            m_RankProgressBar.gameObject.SetActive(false);
        }
        m_RankProgressBar.gameObject.SetActive(true);
        // Ugly code end
    }

    public void SetUnowned()
    {
        gameObject.GetComponent<Core.UI.ButtonBehaviour>().interactable = false;

		m_icon.GetComponent<Image>().material = m_GreyscaleMats[1];
    }

    public void ShowFriendIcon(bool b, int friendLvl)
    {
    	m_iconFriend.gameObject.SetActive(b);
        // The info text becomes the friend level whether or not the icon is shown.
        m_UnitInfoText.text = I2.Loc.ScriptLocalization.TXT_SCRIPTS_Generic_LV + " " + friendLvl;
    }

    public Character GetUnitInfo()
    {
        return m_UnitInfo;
    }

    public void SetSelected(bool b)
    {
        m_SelectedImage.SetActive(b);
    }

    public bool IsSeleced()
    {
        // Uses activeInHierarchy, so it reports false while any parent is inactive, even after
        // SetSelected(true).
        return m_SelectedImage.activeInHierarchy;
    }

	public override int GetHashCode() {
		return base.GetHashCode();
	}

	public void ShowBorderFX(bool b){
		m_FXborder.SetActive(b);
	}
	
	public override bool Equals(object o){
		listItem_Unit other = (listItem_Unit)o;
		// Cells without unit info, such as unowned classes, never compare equal, not even to
		// themselves.
		if(other == null || other.m_UnitInfo == null || m_UnitInfo == null) return false;
		return m_UnitInfo.unitID == other.m_UnitInfo.unitID;
	}
}
