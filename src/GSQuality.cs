using System;
using UnityEngine;

using Core;



[System.Serializable]
public class GSQuality : GSStaticData<GSQuality>, IStaticData {


	public string gpuName = string.Empty;

	public string modelName = string.Empty;

	public string quality = string.Empty;

	private static readonly string HIGH_QUALITY	= "High";

	// (optional) put a static test number here based on enum QualityLevel
	public static int s_ForcedQuality = -1;

	/**
	 * Get the device's quality level.
	 * @return the device's quality level as an integer matching the enum QualityLevel
	 */
	public static int GetDeviceQuality(out string log) {

		// if quality forced
		if ( s_ForcedQuality >= 0 )
		{
			log = "Quality level forced.";
			return s_ForcedQuality;
		}

		// First matching entry wins, so iteration order decides overlaps; a model match or a GPU
		// match is enough.
		foreach ( GSQuality data in GSStaticData<GSQuality>.data.Values )
		{
			// Empty model or GPU names are skipped so they never match.
			bool match = 
				( !Str.IsEmpty(data.modelName) && 
					Str.Equals(data.modelName, SystemInfo.deviceModel )
				) ||
				( !Str.IsEmpty(data.gpuName) && 
					Str.Equals(data.gpuName, SystemInfo.graphicsDeviceName )
				);

			if ( match )
			{
				log = "Quality level found (" +
					"ID: \"" + data.id + "\" " +
					"GPU: \"" + data.gpuName + "\" " +
					"Model: \"" + data.modelName + "\" + " +
					"Quality: \"" + data.quality + "\")."; 

				// Only the exact "High" string gives High; any other value gives Low.
				return 
					Str.Equals( data.quality, HIGH_QUALITY )?
					(int)QualityLevel.High:
					(int)QualityLevel.Low;
			}
		}

		// Unknown devices default to Low.
		log = "Quality level set to default.";
		return (int)QualityLevel.Low;
	}


	public void PostProcessData ()
	{
		
	}
}
