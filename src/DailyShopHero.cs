/*
 * Stores three class IDs, each with its bought quantity, plus a reset timestamp, so bought counts
 * can be looked up by class.
 */
using ServerObjects;
using Newtonsoft.Json;

public class DailyShopHero {
    public int classID1;
    public int classID2;
    public int classID3;
    public int boughtQ1;
    public int boughtQ2;
    public int boughtQ3;
    public float resetTS;

    public int GetBoughtQ(int classID) {
        if (classID1 == classID) {
            return boughtQ1;
        } else if (classID2 == classID) {
            return boughtQ2;
        } else if (classID3 == classID) {
            return boughtQ3;
        }
        // A class ID held in no slot reads as zero bought.
        return 0;
    }
}
