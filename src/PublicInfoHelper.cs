/*
 * Reads fields out of a user's public info SFSObject and falls back to the defaults defined here
 * when an optional key is absent. The buddyRequest, bag and statistics entries are nested SFS
 * arrays and objects, read by fixed keys and positions.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;

public class PublicInfoHelper
{
	public const string DefaultNick = "BTO_PLAYER";
	/// <summary>
	/// The value -1 marks an unset color, and HaveDefaultModelColor compares against it with
	/// Mathf.Approximately.
	/// </summary>
	public const float DefaultColor = -1f;
	public const string DefaultModelId = "soft_appearence_default";
	public const int DefaultKills = 0;
	public const int DefaultDeaths = 0;

	public static string GetNickFromPublicInfo(ISFSObject userPublicInfo)
	{
		string nick = DefaultNick;
		if (userPublicInfo.ContainsKey("nick"))
		{
			nick = userPublicInfo.GetUtfString("nick");
		}

		return nick;
	}

	public static float GetModelColorFromPublicInfo(ISFSObject userPublicInfo)
	{
		float modelColor = DefaultColor;
		if (userPublicInfo.ContainsKey("color"))
		{
			// Convert.ToSingle accepts whatever numeric type the color was stored as.
			modelColor = Convert.ToSingle(userPublicInfo.GetData("color").Data);
		}

		return modelColor;
	}

	public static string GetModelIdFromPublicInfo(ISFSObject userPublicInfo)
	{
		if (userPublicInfo.ContainsKey("modelId"))
		{
			return userPublicInfo.GetUtfString("modelId");
		}
		return DefaultModelId;
	}

	public static string GetInviteLoginFromPublicInfo(ISFSObject userPublicInfo)
	{
		// Position 0 of buddyRequest holds the inviter's login and position 1 holds the nick.
		// These readers expect the key to exist.
		return userPublicInfo.GetSFSArray("buddyRequest").GetUtfString(0);
	}

	public static bool GetHasInviteFromPublicInfo(ISFSObject userPublicInfo)
	{
		if (userPublicInfo.ContainsKey("buddyRequest"))
		return userPublicInfo.GetSFSArray("buddyRequest").GetUtfString(0) != "empty";

		return false;
	}

	public static string GetInviteNickFromPublicInfo(ISFSObject userPublicInfo)
	{
		return userPublicInfo.GetSFSArray("buddyRequest").GetUtfString(1);
	}

	public static Dictionary<string, int> GetBagFromPublicInfo(ISFSObject userPublicInfo)
	{
		Dictionary<string, int> bag = new Dictionary<string, int>();
		ISFSArray itemsArray = userPublicInfo.GetSFSArray("bag");

		int itemsCount = itemsArray.Count;
		for (int i = 0; i < itemsCount; i++)
		{
			ISFSObject item = itemsArray.GetSFSObject(i);
			string itemId = item.GetUtfString("itemId");
			int itemAmount = item.GetInt("itemAmount");
			// A repeated itemId makes Add throw.
			bag.Add(itemId, itemAmount);
		}

		return bag;
	}

	public static KeyValuePair<int, int> GetStatisticsFromPublicInfo(ISFSObject userPublicInfo)
	{
		// Without statistics the result is the default pair of 0 kills and 0 deaths, the same
		// values as DefaultKills and DefaultDeaths.
		KeyValuePair<int, int> kvp = new KeyValuePair<int, int>();

		if (userPublicInfo.ContainsKey("statistics"))
		{
			ISFSObject statistics = userPublicInfo.GetSFSObject("statistics");

			int kills = statistics.GetInt("kills");
			int deaths = statistics.GetInt("deaths");

			kvp = new KeyValuePair<int, int>(kills, deaths);
		}

		return kvp;
	}

	public static int GetGoldFromPublicInfo(ISFSObject userPublicInfo)
	{
		if (userPublicInfo.ContainsKey("gold"))
		{
			return userPublicInfo.GetInt("gold");
		}

		// Missing gold reads as 0.
		return 0;
	}
}
