/*
 * Static data record holding one string, introController, with no post-processing.
 */
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class GSBossIntro : GSStaticData<GSBossIntro>, IStaticData
{
    public string introController = Core.Str.EMPTY;

    public GSBossIntro() { }

    public void PostProcessData()
    {

    }


}
