/*
 * Maps the MCP.appTypeVanity strings "1" to "5" onto EBuildID values, with ERROR_NOT_SET for any
 * other string, including null; Is compares against that result.
 */
using UnityEngine;

public class BuildID {
	
	public static EBuildID Get() {
		switch(MCP.appTypeVanity)
		{
			case "1":
				return EBuildID.ZP3050W;
			case "2":
				return EBuildID.BUSINESS;
			case "3":
				return EBuildID.SPORT;
			case "4":
				return EBuildID.ZP30Y;
			case "5":
				return EBuildID.ZP30J;
			default:
				return EBuildID.ERROR_NOT_SET;
		}
		
	}
	
	public static bool Is( EBuildID eTestValue ) {
		return Get ().Equals ( eTestValue );
	}
	
}
