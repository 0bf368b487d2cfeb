/// <summary>
/// Holds shared path strings: list item prefab paths under UI/ListItems, folder prefixes ending in
/// a slash for callers to append asset names to, and a few paths to single assets. All are static
/// readonly, so they are set once at type initialization and can't be reassigned, though they are
/// not compile-time constants and are read at run time.
/// </summary>
public class ResourcePaths
{
	public static readonly string LISTITEM_UNIT_RESOURCES_PATH = "UI/ListItems/listItem_Unit";
	public static readonly string LISTITEM_CHARACTER_RESOURCES_PATH = "UI/ListItems/listItem_Character";
	public static readonly string LISTITEM_HERO_PIECE_RESOURCES_PATH = "UI/ListItems/listItem_HeroPiece";
	public static readonly string LISTITEM_HORIZONTALREWARD_RESOURCES_PATH = "UI/ListItems/listItem_HorizontalReward";
	public static readonly string LISTITEM_PVPMAINHORIZONTALREWARD_RESOURCES_PATH = "UI/ListItems/listItem_PvpMainHorizontalReward";
	public static readonly string LISTITEM_PVPTOURNYREWARD_RESOURCES_PATH = "UI/ListItems/listItem_PvpTournyWeekReward";
	public static readonly string LISTITEM_GENERIC_RESOURCES_PATH = "UI/ListItems/listItem_GenericItem";
	/// <summary>
	/// The casing of this prefix and of listITem_CollectionPet differs from the other entries; each
	/// string has to match its asset name exactly as written, so change the casing only together
	/// with the asset.
	/// </summary>
	public static readonly string LISTITEM_SPECIALOFFER_RESOURCES_PATH = "UI/ListItems/listitem_SpecialOfferItem";
	/// <summary>
	/// Both pet entries point at ExpandListItem_ prefabs rather than the listItem_ naming used by
	/// the others.
	/// </summary>
	public static readonly string LISTITEM_PET_RESOURCES_PATH = "UI/ListItems/ExpandListItem_Pet";
	public static readonly string LISTITEM_COLLECTIONPET_RESOURCES_PATH = "UI/ListItems/listITem_CollectionPet";
    public static readonly string LISTITEM_PETEGGS_RESOURCES_PATH = "UI/ListItems/ExpandListItem_PetEggs";
	public static readonly string LISTITEM_CHEST_RESOURCES_PATH = "UI/ListItems/listItem_Chest";
	public static readonly string LISTITEM_EXPCRYSTAL_RESOURCES_PATH = "UI/ListItems/listItem_ExpCrystal";
	public static readonly string LISTITEM_DAILYQUEST_RESOURCES_PATH = "UI/ListItems/listItem_DailyQuest";
	public static readonly string LISTITEM_PVPOPPONENT_RESOURCES_PATH = "UI/ListItems/listItem_PvpOpponent";
	public static readonly string LISTITEM_PVPBATTLELOG_RESOURCES_PATH = "UI/ListItems/listItem_PvpBattleLog";
	public static readonly string LISTITEM_UNITPVP_RESOURCES_PATH = "UI/ListItems/listItem_UnitPvp";
	public static readonly string LISTITEM_PVPLEADERBOARD_RESOURCES_PATH = "UI/ListItems/listItem_PvpLeaderboard";
	public static readonly string LISTITEM_PVPLEADERBOARDEND_RESOURCES_PATH = "UI/ListItems/listItem_PvpLeaderboardEnd";
	public static readonly string LISTITEM_PVPLEADERBOARDMINI_RESOURCES_PATH = "UI/ListItems/listItem_PvpLeaderboardMini";
	public static readonly string LISTITEM_LEAGUEHEADER_RESOURCES_PATH = "UI/ListItems/listItem_LeagueHeader";
	public static readonly string LISTITEM_DAILYREWARDS_RESOURCES_PATH = "UI/ListItems/listItem_DailyRewards";
    /// <summary>
    /// Holds the same folder as PATH_ITEM_ICONS; the two are separate fields, so changing one
    /// leaves the other as it is.
    /// </summary>
    public static readonly string PATH_ITEM_AND_CURRENCY = "Sprites/Bundled/ItemAndCurrencyIcons/";
    /// <summary>
    /// The Resources root itself, for paths written out in full after it.
    /// </summary>
    public static readonly string PATH_RESOURCES = "";
    /// <summary>
    /// A relative folder that ends in a slash, so an asset name can be appended directly.
    /// </summary>
    public static readonly string PATH_CHARACTERS = "Characters/";
    /// <summary>
    /// A suffix, not a folder: appending it to a name such as "Knight" gives "Knight_avatar".
    /// </summary>
    public static readonly string S_IMAGE_CLASS_AVATAR_SUFFIX = "_avatar";
    public static readonly string LISTITEM_ANYTHING_RESOURCES_PATH = "UI/ListItems/listItem_Anything";

	/// <summary>
	/// Rooted at menus/ rather than UI/, unlike the list item paths.
	/// </summary>
	public static readonly string PATH_STORY_MENU = "menus/menu_StoryPopup";
    public static readonly string PATH_BATTLE_LISTITEM = "UI/ListItems/listItem_BattlePortrait";
    /// <summary>
    /// These folder names contain spaces, which must stay in the strings as written.
    /// </summary>
    public static readonly string PATH_SKILL_ICONS = "Sprites/Bundled/Skill Icons/";
    public static readonly string PATH_HERO_ICONS = "Sprites/Bundled/Hero Icons/";
    public static readonly string PATH_PET_ICONS = "Sprites/Bundled/SpiritPet Icons/";
    public static readonly string PATH_PROPERTY_TYPE_ICONS = "Sprites/Bundled/Property Icons/";
    public static readonly string PATH_ITEM_ICONS = "Sprites/Bundled/ItemAndCurrencyIcons/";
    public static readonly string PATH_ITEM_PREFABS = "Prefabs/Items/";
    public static readonly string PATH_SHOP_ITEM_AVATARS = "Sprites/Bundled/Store Icons/";
    public static readonly string PATH_LEAGUE_ACCOUNT_ICON = "Sprites/Bundled/LeagueAccountIcons/";
    public static readonly string PATH_STAMINA_ICONS = "Sprites/Bundled/Shared UI/Icons/";
    /// <summary>
    /// Points at one asset inside the PATH_ITEM_ICONS folder, so it has no trailing slash and is
    /// used whole rather than as a prefix.
    /// </summary>
    public static readonly string PATH_QUICKLOOT_ICON = "Sprites/Bundled/ItemAndCurrencyIcons/UI_Eco_KitsuneToken";
}
