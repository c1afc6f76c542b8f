/*
 * Unpacks a public info reply. The user id sits at the top level, and every other field comes from
 * the nested publicInfo object through PublicInfoHelper. The invite fields are filled only when
 * the helper reports an invite.
 */
using System.Collections.Generic;

using Sfs2X.Entities.Data;

public class Lobby_GetUserPublicInfoEvent {
	public int Id { get; private set; }
	public string Nick { get; private set; }
	/// <summary>
	/// A float, the same kind of value the update command sends as colorIndex.
	/// </summary>
	public float ModelColor { get; private set; }
	public string ModelId { get; private set; }
	public int Kills { get; private set; }
	public int Deaths { get; private set; }
	public int Gold { get; private set; }
	public Dictionary<string, int> Bag { get; private set; }
	public bool HasInvite { get; private set; }
	public string InviteLogin { get; private set; }
	public string InviteNick { get; private set; }

	public Lobby_GetUserPublicInfoEvent(ISFSObject data) {
		Id = data.GetInt(Lobby_GetUserPublicInfoCommand.DataTargetId);

		ISFSObject publicInfo = data.GetSFSObject(Lobby_GetUserPublicInfoCommand.DataPublicInfo);
		Nick = PublicInfoHelper.GetNickFromPublicInfo(publicInfo);
		ModelColor = PublicInfoHelper.GetModelColorFromPublicInfo(publicInfo);
		ModelId = PublicInfoHelper.GetModelIdFromPublicInfo(publicInfo);
		// The pair's Key holds kills and its Value holds deaths.
		KeyValuePair<int, int> statistics = PublicInfoHelper.GetStatisticsFromPublicInfo(publicInfo);
		Kills = statistics.Key;
		Deaths = statistics.Value;
		Gold = PublicInfoHelper.GetGoldFromPublicInfo(publicInfo);
		Bag = PublicInfoHelper.GetBagFromPublicInfo(publicInfo);
		HasInvite = PublicInfoHelper.GetHasInviteFromPublicInfo(publicInfo);

		// Without an invite, InviteLogin and InviteNick stay null, so callers should check
		// HasInvite first.
		if (HasInvite) {
			InviteLogin = PublicInfoHelper.GetInviteLoginFromPublicInfo(publicInfo);
			InviteNick = PublicInfoHelper.GetInviteNickFromPublicInfo(publicInfo);
		}
	}

}
