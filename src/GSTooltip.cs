/*
 * Tooltip rows whose header and info text start empty and are localized after load.
 */
using System;
using Core;

[Serializable()]
public class GSTooltip : GSStaticData<GSTooltip>, IStaticData
{
	public string image;
	public string headerText = string.Empty;
	public string localizedHeaderText = string.Empty;
	public string infoText = string.Empty;
	public string localizedInfoText = string.Empty;
	
	
	/// <summary>
	/// Overwrites both localized fields, even when their source text is empty.
	/// </summary>
	public void PostProcessData()
	{
		localizedHeaderText = LocUtil.Localize(headerText);
		localizedInfoText = LocUtil.Localize(infoText);
	}
}
