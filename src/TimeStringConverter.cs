/*
 * Formats a count of seconds as text in one of two layouts chosen by the timeFormat enum. The
 * letters layout uses localized unit labels from ScriptLocalization, and the dash layout uses
 * fixed digits and colons.
 */
using UnityEngine;
using I2.Loc;
using System;

public class TimeStringConverter{

	public static string SecToString(int secLeft, timeFormat aFormat){
		TimeSpan tempTimeSpan = new TimeSpan(0, 0, secLeft);
		string outString = string.Empty;
	
		// Shows only the two largest nonzero units, zero-padding the second unit and any leading
		// unit below days: 3725 seconds gives 01, hour label, space, 02, minute label. A
		// seconds-only result ends with a space, and zero or negative input gives an empty string.
		if (aFormat == timeFormat.dayHourMinSec_Letters)
		{
			if (tempTimeSpan.Days > 0){  // more than a day left
				
				outString = outString + tempTimeSpan.Days + ScriptLocalization.TXT_SCRIPTS_Time_Day+ " ";  //days
				
				if (tempTimeSpan.Hours >= 0){
					if (tempTimeSpan.Hours < 10){
						outString = outString + "0";
					}
					outString = outString + tempTimeSpan.Hours + ScriptLocalization.TXT_SCRIPTS_Time_Hour;  //hours
				}
			}else if (tempTimeSpan.Hours > 0){
				if (tempTimeSpan.Hours < 10){
					outString = outString + "0";
				}
				outString = outString + tempTimeSpan.Hours + ScriptLocalization.TXT_SCRIPTS_Time_Hour + " "; // hours
				
				if (tempTimeSpan.Minutes >= 0){
					if (tempTimeSpan.Minutes < 10){
						outString = outString + "0";
					}
					outString = outString + tempTimeSpan.Minutes + ScriptLocalization.TXT_SCRIPTS_Time_Minute;  //minutes
				}
			}else if (tempTimeSpan.Minutes > 0){
				if (tempTimeSpan.Minutes < 10){
					outString = outString + "0";
				}
				outString = outString + tempTimeSpan.Minutes + ScriptLocalization.TXT_SCRIPTS_Time_Minute + " "; // minutes
				
				if (tempTimeSpan.Seconds >= 0){
					if (tempTimeSpan.Seconds < 10){
						outString = outString + "0";
					}
					outString = outString + tempTimeSpan.Seconds + ScriptLocalization.TXT_SCRIPTS_Time_Second;  //seconds
				}
			}else if (tempTimeSpan.Seconds > 0){
				if (tempTimeSpan.Seconds < 10){
					outString = outString + "0";
				}
				outString = outString + tempTimeSpan.Seconds + ScriptLocalization.TXT_SCRIPTS_Time_Second + " ";  //seconds
			}
		}
		else if (aFormat == timeFormat.hourMinSec_Dashes){ //hour:min:sec
			// Hours come from TotalHours, so whole days fold into them: 90061 seconds gives
			// 25:01:01. Zero or negative input gives 00:00:00.
			if ((int)tempTimeSpan.TotalHours > 0){
				if ((int)tempTimeSpan.TotalHours < 10){
					outString = outString + "0";
				}
				outString = outString + (int)tempTimeSpan.TotalHours + ":";  //hours
			}else{
				outString = outString + "00" + ":";  //hours
			}
			
			if (tempTimeSpan.Minutes > 0){
				if (tempTimeSpan.Minutes < 10){
					outString = outString + "0";
				}
				outString = outString + tempTimeSpan.Minutes + ":"; //minutes
				
			}else{
				outString = outString + "00:";
			}
			
			if (tempTimeSpan.Seconds > 0){
				if (tempTimeSpan.Seconds < 10){
					outString = outString + "0";
				}
				outString = outString + tempTimeSpan.Seconds + string.Empty;  //seconds
			}else{
				outString = outString + "00";
			}
		}
		return outString; 
	}
	
	public enum timeFormat
	{
		dayHourMinSec_Letters,
		hourMinSec_Dashes  //used
	} 
}
