using Sfs2X.Entities.Data;
using System;
using UnityEngine;

[Serializable]
public class BTOUserModel : UserModel
{
	public static string UserModelDirectory = Application.persistentDataPath;
	public static string UserModelFileName = "usermodel.bin";
	public static string UserModelFullPath = UserModelDirectory + "/" + UserModelFileName;

	public static string Route_UserId = "root/id";
	public static string Route_UserLogin = "root/login";
	public static string Route_UserPassword = "root/password";
	public static string Route_RateUs = "root/rateus";
	public static string Route_DevUs = "root/devus";

	/// <summary>
	/// The static path fields are worked out once, when the class is first used, from
	/// Application.persistentDataPath.
	/// </summary>
	public BTOUserModel(string path, Action readyCallback = null)
		: base(path, readyCallback)
	{
	}

	/// <summary>
	/// Id, login and password are deleted without checking; the two flags are deleted only when
	/// present.
	/// </summary>
	public override void Clear()
	{
		DeleteValue<int>(Route_UserId);
		DeleteValue<string>(Route_UserLogin);
		DeleteValue<string>(Route_UserPassword);

		if (CheckValue<bool>(Route_RateUs))
			DeleteValue<bool>(Route_RateUs);

		if (CheckValue<bool>(Route_DevUs))
			DeleteValue<bool>(Route_DevUs);
	}

	/// <summary>
	/// Expects an ISFSObject holding "id", "login" and "password". Keys set before a failing read
	/// stay set.
	/// </summary>
	public override void Init(object data)
	{
		ISFSObject loadedData = (ISFSObject)data;

		try
		{
			SetValue(Route_UserId, loadedData.GetInt("id"));
			SetValue(Route_UserLogin, loadedData.GetUtfString("login"));
			SetValue(Route_UserPassword, loadedData.GetUtfString("password"));
		}
		catch (Exception)
		{
			// if something fails, than this is a first ever running of a game, just request the initializational stuff
			// (which may fail to, but this is common case)
			// at the end we will be asked to re-store new user model, and after restore all becomes assigned
		}
	}

	/// <summary>
	/// Login, Password and Id throw if the value was never stored, for example before the first
	/// successful Init.
	/// </summary>
	public string Login
	{
		get
		{
			if (CheckValue<string>(Route_UserLogin))
				return GetValue<string>(Route_UserLogin);
			throw new Exception("No login found.");
		}
	}

	public string Password
	{
		get
		{
			if (CheckValue<string>(Route_UserPassword))
				return GetValue<string>(Route_UserPassword);
			throw new Exception("No password found.");
		}
	}

	public int Id
	{
		get
		{
			if (CheckValue<int>(Route_UserId))
				return GetValue<int>(Route_UserId);
			throw new Exception("No id found.");
		}
	}

}
