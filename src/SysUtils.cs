/*
 * Gives device identity strings: the Unity device identifier passed through
 * CryptoUtils.CalcSHA1Hash, and the first non-empty network hardware address, or an empty string.
 */
using UnityEngine;
using System.Net.NetworkInformation;


public class SysUtils
{
	public static string GetUniqueDeviceID()
	{
    	return CryptoUtils.CalcSHA1Hash( SystemInfo.deviceUniqueIdentifier );
	}

	public static string GetMacAddress()
	{
		NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
	
		for ( int count = ( interfaces != null ? interfaces.Length : 0 ), i = 0; i < count; ++i ) 
		{
			NetworkInterface addr = interfaces[i];
			PhysicalAddress padd = addr.GetPhysicalAddress();
			if ( padd.ToString() != string.Empty ) 
			{
				return padd.ToString();
			}
		}

		return string.Empty;
	}
}
