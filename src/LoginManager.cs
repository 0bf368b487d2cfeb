/*
 * Signs the player in at launch. With a stored user ID it logs in at once; without one it asks the
 * server to create a user, saves the returned credentials and then logs in with them. Both
 * requests are JSON dictionaries sent through ServerManager.Instance.SendWWWMessage, and the
 * replies are handled in Response_CreateNewUser and Response_Login. A successful login reply
 * becomes BlitzHelper.currentUser, fills the event tables, starts analytics, quests and push
 * handling, and may load StartScene. The firstLogin and newInstall flags carry the create path's
 * state into that login, and AccountConflictResolved retries it with chosen account credentials.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using System.Collections.Generic;
using Database;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.Assertions;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.Events;
using System;
using System.IO;
using DB = Database;

public class LoginManager : MonoBehaviour {
    /// <summary>
    /// Becomes true at the end of a successful Response_Login; nothing in this class sets it back
    /// to false.
    /// </summary>
    public static bool loggedIn = false;
    public Text m_TxtUserName;
    public ProgressBarBehaviour m_ProgressBar;
    public menu_AccountError3 m_MenuAccountError3;
    /// <summary>
    /// Set only after a successful user creation; any later successful login in this object then
    /// also reports an install to analytics.
    /// </summary>
    private bool newInstall = false;
    
    /// <summary>
    /// True when Start found no stored user ID; AttemptLogin then adds a firstLogin field to the
    /// request.
    /// </summary>
    private bool firstLogin = false;

    public void DevStart() {
        SceneManager.LoadScene("TestBattleSetup");
    }

    /// <summary>
    /// Resets the bar to empty, then picks a path by whether a user ID has been stored: log in now,
    /// or create a user whose reply starts the login afterwards.
    /// </summary>
    private void Start () {
        ELog.startTimer("login");
        m_ProgressBar.SetCurrentFill(0.0f);
        if (BlitzPlayerPrefs.HasKey("userID")) {
            StartLoginProcess();
        } else {
            firstLogin = true;
            CreateNewUser();
        }
    }

    public void StartLoginProcess() {
        // With no stored key GetInt returns 0, so the push service gets the text 0; a stored ID of
        // 1234 is passed as the text 1234.
        PushNotificator.setUserID("" + BlitzPlayerPrefs.GetInt("userID", 0) + ""); // i know its stupid, but thats the way it wants it
        // Without a stored key no login request is sent; Response_CreateNewUser stores the key
        // before it calls this method.
        if (BlitzPlayerPrefs.HasKey("userID")) {
            AttemptLogin(BlitzPlayerPrefs.GetInt("userID", 0), BlitzPlayerPrefs.GetString("userPass"));
        }
    }

    /// <summary>
    /// Builds the user.login request from the given ID and password, adds the version, bundle and
    /// social fields, and sends it so that the reply lands in Response_Login. resolveConflict is
    /// true only on the retry from AccountConflictResolved.
    /// </summary>
    private void AttemptLogin(int userID, string pass, bool resolveConflict = false) {
        Dictionary<string, string> sendObj = new Dictionary<string, string>();
        sendObj.Add("cmd", "user.login");
        sendObj.Add("userID", "" + userID + "");
        if(firstLogin) {
            // bool.ToString gives "True", so the server receives that exact text.
            sendObj.Add("firstLogin", firstLogin.ToString());
        }
        sendObj.Add("pass", pass);


        sendObj.Add("gameVersion", Application.version);
        sendObj.Add("bundleId", Application.bundleIdentifier);

        // include resolveConflict in flareData
        if(resolveConflict) {
            sendObj.Add("resolveConflict", "1");
        }


        // add social data to log in
        GetSocialData().ToList().ForEach(x => sendObj[x.Key] = x.Value);


        string json = JsonConvert.SerializeObject(sendObj);
        ServerManager.Instance.SendWWWMessage("json", json, "login", Response_Login);
    }

    /// <summary>
    /// Sends user.create with only the command and any social fields; Response_CreateNewUser
    /// handles the reply.
    /// </summary>
    public void CreateNewUser() {
        Dictionary<string, string> sendObj = new Dictionary<string, string>();
        sendObj.Add("cmd", "user.create");

        // add social data to log in
        GetSocialData().ToList().ForEach(x => sendObj[x.Key] = x.Value); 

        string json = JsonConvert.SerializeObject(sendObj);
        ServerManager.Instance.SendWWWMessage("json", json, "createUser", Response_CreateNewUser);
    }

    /// <summary>
    /// Returns an empty dictionary unless the social sign-in succeeded. When it did, the dictionary
    /// holds googlePlayID, googlePlayName, gameVersion and bundleId, plus playerId when the
    /// platform ID is non-empty.
    /// </summary>
    Dictionary<string, string> GetSocialData() {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        // add social stuff if signed in
        if (SocialManager.Instance.authenticationSuccessful) {
            dict.Add("googlePlayID", Social.localUser.id);
            dict.Add("googlePlayName", Social.localUser.userName);

            dict["gameVersion"] = Application.version;
            dict.Add("bundleId", Application.bundleIdentifier);


            if(!string.IsNullOrEmpty(SocialManager.Instance.PlatformID())) {
                dict.Add("playerId", SocialManager.Instance.PlatformID());
            }
        }

        return dict;
    }

    /// <summary>
    /// Parses the create reply and, on success, stores the new user ID, the password and the other
    /// returned values in BlitzPlayerPrefs before starting the login with them.
    /// </summary>
    void Response_CreateNewUser(string text) {
        newUserLoginObj reLog = JsonConvert.DeserializeObject<newUserLoginObj>(text);
        // A refused create stores nothing, so the next start asks for a new user again.
        if (!reLog.success) {
            PopupManager.Instance().NewOkayPopup("Connection Issue", "There was an issue connecting to the game server.", () => StartSceneManager.RestartGame());
            return;
        }
        // Storing userID here matters: StartLoginProcess sends no login without this key, and on
        // the next launch Start takes the login path instead of creating another user.
        BlitzPlayerPrefs.SetInt("userID", reLog.userID);
        ELog.setUserID(reLog.userID);
        BlitzPlayerPrefs.SetString("userPass", reLog.pass);
        BlitzPlayerPrefs.SetString("flarePlatformUserID", reLog.flarePlatformUserID);
        BlitzPlayerPrefs.SetString("flarePass", reLog.flarePass);
        BlitzPlayerPrefs.SetString("abTest", reLog.abTest);

        newInstall = true;

        // Removes a statistics XML file kept under persistentDataPath, if one exists, whenever a
        // new user is created.
        string str = Application.persistentDataPath + "/com.paperplanetools.ratebox.RateBoxStatistics.xml";
        Debug.Log(str);
        if (File.Exists(str)) {
            File.Delete(str);
        }

        StartLoginProcess();
    }

    /// <summary>
    /// Turns the login reply into the local player. It parses the reply and stores the session ID;
    /// on success it copies each part of the user data over a default, builds
    /// BlitzHelper.currentUser and moves on to StartScene when allowed.
    /// </summary>
    void Response_Login(string text) {
        m_ProgressBar.SetCurrentFill(0.8f);

        string loginJson = text;

        Debug.Log("login response received, length " + (loginJson != null ? loginJson.Length : 0));
        // Every [] in the text becomes null before parsing. A section sent as an empty JSON array,
        // such as "items":[], therefore arrives as null, and the null checks below keep that
        // section's default.
        loginJson = loginJson.Replace("[]", "null");

        // With NullValueHandling.Ignore, a null JSON value leaves the field's initializer in
        // place, so LoginObj.error stays an empty string rather than null.
        JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
        settings.Converters.Add(new ServerManager.BoolConverter());
        LoginObj login = JsonConvert.DeserializeObject<LoginObj>(loginJson, settings);

        // The session ID falls back to the text 0 when the reply has no flare object, and it is
        // stored even when the login failed.
        string flareSessionID = "0";
        if(login.flare != null) {
            flareSessionID = login.flare.sessionId;
        }
        BlitzPlayerPrefs.SetString("sessionID", flareSessionID);

        if(login.success) {
            DBTimeHelper.SetLoginTime(login.DBTime);

            // Defaults used when the reply leaves a section out: empty collections, zero counters,
            // and two zeroed stamina entries, one keyed by StaminaManager.STAMINA_TYPE and one by
            // QuickLootStaminaManager.STAMINA_TYPE.
            Dictionary<int, int> items = new Dictionary<int, int>();
            Dictionary<int, Character> units = new Dictionary<int, Character>();
            Dictionary<int, long> currency = new Dictionary<int, long>();
            Dictionary<int, int> keys = new Dictionary<int, int>();
            Dictionary<int, Pet> pets = new Dictionary<int, Pet>();
            DailyHeroPiece dailyHeroPieceLegacy = null;
            DailyHeroPieceNew[] dailyHeroPieces = null;
            Dictionary<int, DataUsedStamina> stamina = new Dictionary<int, DataUsedStamina>()
            {
                { StaminaManager.STAMINA_TYPE, new DataUsedStamina(StaminaManager.STAMINA_TYPE,0,0)},
                { QuickLootStaminaManager.STAMINA_TYPE, new DataUsedStamina(QuickLootStaminaManager.STAMINA_TYPE,0,0)}
            };
            DailyShopHero dailyShopHero = null;
            int[] pvpDefenders = new int[] {};
            int[] abGroups = new int[] { };
            int numTrophies = 0;
            int pvpDailyWins = 0;
            long pvpChestResetTS = 0;
            ActiveQuest[] activeQuests = new ActiveQuest[] {};
            long exp = 0;
            long creationTimestamp = 0;
            
            
            friendsObj[] friends = null;
        
            if(login.userData.exp != 0) {
                exp = login.userData.exp;
            }

            if (login.userData.friends != null) {
               friends = login.userData.friends;
            }

            if (login.userData.items != null) {
                items = login.userData.items;
            }

            
            // Each server unit is matched to its GSCharacter by classID, rebuilt as a Character
            // with its exp, ID and keys, and then given its rank. A unit whose classID has no
            // GSCharacter is logged and skipped: if unit 5 has classID 12 and no class 12 exists,
            // units has no entry 5.
            if (login.userData.units != null) {
                // turn it into units
                units = new Dictionary<int, Character>(login.userData.units.Count);
                foreach(var pair in login.userData.units) {
                    Unit charWrapper = pair.Value;
                    int unitID = pair.Key;

                    // find the correct character in GSCharacter
                    GSCharacter character = GSCharacter.ByClassID(charWrapper.classID);
                    if(character == null) {
                        Debug.LogError("The server says the player has classID " + charWrapper.classID + ", but there's no character with that classID in GSCharacter!");
                        continue;
                    }

                    Character gameChar = Character.FromCharacter(character, charWrapper.exp,unitID, charWrapper.unitKeys);
                    gameChar.rank = charWrapper.rank;
                    units[unitID] = gameChar;
                }
            }

            if (login.userData.currency != null) {
                currency = login.userData.currency;
            }

            if (login.userData.keys != null) {
                keys = login.userData.keys;
            }

            if (login.userData.pets != null) {
                // Each server pet goes through Pet.FromServer into the pets dictionary; with no
                // pets section that dictionary stays empty.
                foreach(var pair in login.userData.pets) {
                    pets[pair.Key] = Pet.FromServer(pair.Value);
                }
            }

            if (login.userData.pvpDefenders != null) {
                pvpDefenders = login.userData.pvpDefenders;
            }

            // Copied as sent, unlike the two counters below, which keep 0 unless the server value
            // is positive.
            numTrophies = login.userData.numTrophies;

            if(login.userData.pvpDailyWins > 0) {
                pvpDailyWins = login.userData.pvpDailyWins;
            }

            if(login.userData.pvpChestResetTS > 0) {
                pvpChestResetTS = login.userData.pvpChestResetTS;
            }

            // A stamina section from the server replaces both default entries as a whole; any type
            // it leaves out is not filled back in.
            if (login.userData.stamina != null) {
                stamina = login.userData.stamina;
            }

            if(login.userData.activeQuests != null) {
                activeQuests = login.userData.activeQuests;
            }

            if (login.userData.dailyShopHero != null) {
                dailyShopHero = login.userData.dailyShopHero;
            }

            // The older single daily hero piece and the newer array are read separately and both
            // passed to LocalUser; either one may stay null.
            if (login.userData.dailyHeroPieces != null) {
                dailyHeroPieceLegacy = login.userData.dailyHeroPieces;
            }
            
            if (login.userData.dailyHeroPiecesNew != null) {
                dailyHeroPieces = login.userData.dailyHeroPiecesNew;
            }

            if(login.userData.ABGroups != null) {
                abGroups = login.userData.ABGroups;
            }
			
			if(login.userData.creationTimestamp != 0) {
				creationTimestamp = login.userData.creationTimestamp;
			}

            // Each event table is filled from its eventData section, or from an empty dictionary
            // when eventData or that section is missing. All six tables are therefore filled on
            // every successful login.
            GSStaticData<GSSchedule>.Fill(login.eventData != null && login.eventData.schedule != null ? login.eventData.schedule : new Dictionary<string, GSSchedule>());
            GSStaticData<GSNews>.Fill(login.eventData != null && login.eventData.news != null ? login.eventData.news : new Dictionary<string, GSNews>());
            GSStaticData<GSStoreEvent>.Fill(login.eventData != null && login.eventData.storeEvents != null ? login.eventData.storeEvents : new Dictionary<string, GSStoreEvent>());
            GSStaticData<GSChallengeEvent>.Fill(login.eventData != null && login.eventData.challengeEvents != null ? login.eventData.challengeEvents : new Dictionary<string, GSChallengeEvent>());
            GSStaticData<GSChallengeEventBattle>.Fill(login.eventData != null && login.eventData.challengeEventBattles != null ? login.eventData.challengeEventBattles : new Dictionary<string, GSChallengeEventBattle>());
            GSStaticData<GSExpEvent>.Fill(login.eventData != null && login.eventData.expEvents != null ? login.eventData.expEvents : new Dictionary<string, GSExpEvent>());

            // Temporary sanity check for tutorial progression (if server sends back zero or is unresponsive):
            int savedTutorialProgress = PlayerPrefs.GetInt(IntroTutorialManager.TUTORIAL_PROGRESS_KEY, 0);
            // For a saved progress of 3, the loop makes sure checkpointKeys[1], [2] and [3] are
            // present in keys with value 1. Index 0 is never added, entries already there keep
            // their server values, and a saved value of 0 or less adds nothing.
            if(savedTutorialProgress > 0) {
                for(int i = 1; i <= savedTutorialProgress; i++) {
                    // Assumes checkpointKeys has at least savedTutorialProgress + 1 entries; a
                    // larger saved value throws out of range.
                    if(!keys.ContainsKey(IntroTutorialManager.checkpointKeys[i])) {
                        keys.Add(IntroTutorialManager.checkpointKeys[i], 1);
                    }
                }
            }

            string loginUsername = login.userData.username;

            // Reads the password from the "userPass" key, where create and login keep it.
            BlitzHelper.currentUser = new LocalUser(BlitzPlayerPrefs.GetInt("userID", 0), loginUsername, BlitzPlayerPrefs.GetString("userPass"), exp, currency, items, units, keys, stamina, pets, pvpDefenders, numTrophies, pvpDailyWins, pvpChestResetTS, activeQuests, dailyShopHero, dailyHeroPieceLegacy, dailyHeroPieces, abGroups, creationTimestamp, login.eventData != null ? login.eventData.challengeEventBattlesRewardsCollected : null);           
            ELog.setUserID(BlitzHelper.currentUser.ID);

            // friendships are partitioned by the first classID
            if (friends != null) {
                // Friendships are stored as classFriendships[classID1][classID2] = exp, and
                // repeated pairs add up. Rows (3, 7, 10) and (3, 7, 5) give [3][7] = 15, while a
                // row (7, 3, 4) goes to a separate [7][3] entry.
                for (int i = 0; i < friends.Length; i++) {
                    int classID1 = friends[i].classID1;
                    int classID2 = friends[i].classID2;
                    int friendshipExp = friends[i].exp;

                    if (BlitzHelper.currentUser.classFriendships.ContainsKey(classID1)) {
                        if (BlitzHelper.currentUser.classFriendships[classID1].ContainsKey(classID2)) {
                            BlitzHelper.currentUser.classFriendships[classID1][classID2] += friendshipExp;
                        }
                        else {
                            BlitzHelper.currentUser.classFriendships[classID1][classID2] = friendshipExp;
                        }
                    }
                    else {
                        Dictionary<int, int> classfriends = new Dictionary<int, int> { { classID2, friendshipExp } };
                        BlitzHelper.currentUser.classFriendships.Add(classID1, classfriends);
                    }
                }
     
            }

            ELog.endTimer("login");
            loggedIn = true;

            if (newInstall) {
                AnalyticsManager.Instance.DoInstall();
            }
            AnalyticsManager.Instance.DoSessionStart();

            QuestManager.Instance.Init(); // sets current quests based on player data
            PushNotificationManager.Instance.GameStarted();


            // StartScene is loaded only when no tutorial is running and StartScene has not already
            // run; otherwise the current scene stays.
            if (!IntroTutorialManager.isTutorial && !BlitzHelper.startSceneRan) {
                SceneManager.LoadScene("StartScene");
            }
        }
        else if (!login.success && login.code == 4) { // 4 = account conflict
            // The conflict details come as JSON text inside error; every // is removed from that
            // text before it is parsed as flareErrorData.
            string conflictJson = login.error.Replace("//", "");
            JsonSerializerSettings setting = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            flareErrorData conflictData = JsonConvert.DeserializeObject<flareErrorData>(conflictJson, setting);
        }
        else {
            PopupManager.Instance().NewOkayPopup("Connection Issue", "There was an issue connecting to the game server.", () => StartSceneManager.RestartGame());
        }
    }

    /// <summary>
    /// Saves the chosen account's platform user ID and password, then sends the login again with
    /// the same game user ID and password and with resolveConflict set.
    /// </summary>
    public void AccountConflictResolved(flareUser chosenUser) {
        // now try
        BlitzPlayerPrefs.SetString("flarePlatformUserID", chosenUser.platformUserId);
        BlitzPlayerPrefs.SetString("flarePass", chosenUser.password);
        AttemptLogin(BlitzPlayerPrefs.GetInt("userID", 0), BlitzPlayerPrefs.GetString("userPass"), true);
    }

    /// <summary>
    /// Reply to user.create. Response_CreateNewUser reads success and the credential fields;
    /// loginType is not read in this class.
    /// </summary>
    class newUserLoginObj {
        public bool success;
        public int loginType;
        public int userID;
        public string pass;
        public string flarePlatformUserID;
        public string flarePass;
        public string abTest;
    }

    /// <summary>
    /// Only sessionId is read, in Response_Login.
    /// </summary>
    class flareLoginResponse {
        public bool success;
        public int statusCode;
        public string platformUserId;
        public string password;
        public string status;
        public string sessionId;
        public string countryFromIp;
    }

    /// <summary>
    /// Shape of the JSON carried in LoginObj.error when code is 4.
    /// </summary>
    class flareErrorData {
        public bool success;
        public flareLoginData flare;
    }

    class flareLoginData {
        public string status;
        public string sessionId;
        public string countryFromIp;
        public flareUser user;
        public flareUser conflictingUser;
    }

    /// <summary>
    /// Public because AccountConflictResolved, a public method, takes it as its argument.
    /// </summary>
    public class flareUser {
        public string platformUserId;
        public string password;
    }

    /// <summary>
    /// Top level of the login reply. Under the settings used in Response_Login, any field left out
    /// or sent as null keeps its initial value.
    /// </summary>
    class LoginObj {
        public bool success;
        public string error = "";
        public aUser userData;
        public flareLoginResponse flare;
        //stuff i don't use on the client
        public int errorNum;
        /// <summary>
        /// Compared with 4 in Response_Login to pick the conflict branch.
        /// </summary>
        public int code;
        /// <summary>
        /// DB time in milliseconds.
        /// </summary>
        public long DBTime;

        /// <summary>
        /// May be null; Response_Login then substitutes empty event tables and a null reward list.
        /// </summary>
        public ServerObjects.EventData eventData;
    }

    /// <summary>
    /// Player data inside a login reply. Any collection may be null when its section was missing or
    /// sent as []; userID and challengeEventBattleIDsCollected are not read in this class.
    /// </summary>
    class aUser {
        public int userID;
        public string username;
        public long exp;
        public Dictionary<int, int> keys;
        public Dictionary<int, Unit> units;
        public Dictionary<int, int> items;
        public Dictionary<int, long> currency;
        public Dictionary<int, Pet> pets;
        public DailyHeroPiece dailyHeroPieces;
        public DailyHeroPieceNew[] dailyHeroPiecesNew;
        public Dictionary<int, DataUsedStamina> stamina;
        public friendsObj[] friends;
        public int[] pvpDefenders;
        public int numTrophies;
        public int pvpDailyWins;
        public long pvpChestResetTS;
        public ActiveQuest[] activeQuests;
        public int[] ABGroups;
        public DailyShopHero dailyShopHero;
		public long creationTimestamp;
        public List<string> challengeEventBattleIDsCollected;
    }

    /// <summary>
    /// One friendship row: the exp between two classes, added into
    /// classFriendships[classID1][classID2].
    /// </summary>
    class friendsObj {
        public int classID1;
        public int classID2;
        public int exp;
    }
}
