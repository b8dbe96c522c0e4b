/*
 * Static wrappers pass messages to Unity's Debug log, dropping warnings while the player's
 * UserCode is below 2.
 */
using UnityEngine;
using RennoTro;

public class CLog : MonoBehaviour 
{
	public static void Log(object message)
	{
		Debug.Log(message); 
	}
	public static void LogError(object message)
	{
		Debug.LogError(message);
	}
	public static void LogWarning(object message)
	{
		if (MonoSingleton<PlayerData>.instance.UserCode < 2)
			return;
		Debug.LogWarning(message);
	}
}
