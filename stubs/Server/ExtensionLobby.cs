// Stands in for the lobby half of the game server's zone extension: the initial public info of a new
// account, profile, bag, shop confirmations and buddy invites (zone requests, answered to the sender).
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace StandInServer
{
    public partial class GameServer
    {
        public const float ServerVersion = 1f;
        public const int StartGold = 1000;
        public const float StartColor = 0.5f;
        public const string DefaultModelId = "soft_appearence_default";
        const string NoInvite = "empty";

        /// <summary>The server's own soft prices (copied from the client's catalogue); one item per purchase.</summary>
        static readonly Dictionary<string, int> SoftPrices = new Dictionary<string, int>
        {
            { "soft_appearence_default", 0 }, { "soft_appearence_granny", 100 }, { "soft_appearence_samura", 115 },
            { "soft_appearence_beardy", 135 }, { "soft_appearence_piraty", 155 }, { "soft_appearence_smarty", 170 },
            { "soft_appearence_chick_helen", 195 }, { "soft_appearence_chick_katelin", 205 },
            { "soft_appearence_chick_lana", 215 }, { "soft_appearence_skeleton_skinny", 220 },
            { "soft_appearence_skeleton_clothy", 235 }, { "soft_appearence_skeleton_archy", 245 },
            { "soft_appearence_skeleton_goldy", 260 },
            { "soft_magic_fire_00", 200 }, { "soft_magic_fire_01", 305 }, { "soft_magic_fire_02", 495 },
            { "soft_magic_water_00", 150 }, { "soft_magic_water_01", 310 }, { "soft_magic_water_02", 470 },
            { "soft_magic_wind_00", 180 }, { "soft_magic_wind_01", 320 }, { "soft_magic_wind_02", 490 },
            { "soft_magic_earth_00", 130 }, { "soft_magic_earth_01", 340 }, { "soft_magic_earth_02", 510 }
        };

        /// <summary>Gold credited per billing pack, by the pack name after the last '.' of the product id.</summary>
        static readonly Dictionary<string, int> GoldPacks = new Dictionary<string, int>
        {
            { "gold_100", 100 }, { "gold_500", 500 }, { "gold_1000", 1000 }
        };

        partial void OnAccountCreated(Account a)
        {
            ISFSObject info = a.PublicInfo;
            info.PutUtfString("nick", a.Login);
            info.PutFloat("color", StartColor);
            info.PutUtfString("modelId", DefaultModelId);
            ISFSObject statistics = new SFSObject();
            statistics.PutInt("kills", 0);
            statistics.PutInt("deaths", 0);
            info.PutSFSObject("statistics", statistics);
            info.PutInt("gold", StartGold);
            info.PutSFSArray("bag", new SFSArray());
            AddToBag(info, DefaultModelId, 1);
            ClearInvite(info);
        }

        /// <summary>Zone requests; battle requests (room set) go to OnBattleRequest.</summary>
        partial void OnExtension(Session from, ServerRoom room, string cmd, ISFSObject data)
        {
            if (room != null)
            {
                OnBattleRequest(from, room, cmd, data);
                return;
            }
            Account account = from.Account;
            ISFSObject info = account.PublicInfo;
            ISFSObject reply = new SFSObject();
            reply.PutInt("id", account.Id);
            switch (cmd)
            {
                case "getServerVersion":
                    reply.PutFloat("serverVersion", ServerVersion);
                    break;
                case "getUserPublicInfo":
                    Account target = FindAccount(data.GetInt("targetId")) ?? account;
                    reply.PutInt("targetId", target.Id);
                    reply.PutSFSObject("publicInfo", target.PublicInfo);
                    break;
                case "updateUserPublicInfo":
                    ISFSObject update = data.GetSFSObject("publicInfo");
                    info.PutUtfString("nick", update.GetUtfString("nick"));
                    info.PutFloat("color", update.GetFloat("color"));
                    info.PutUtfString("modelId", update.GetUtfString("modelId"));
                    PublishUserData(from);
                    break;
                case "buddyRequest":
                    Account acceptor = FindAccount(data.GetInt("acceptorId"));
                    if (acceptor != null)
                    {
                        ISFSArray invite = new SFSArray();
                        invite.AddUtfString(account.Login);
                        invite.AddUtfString(data.GetUtfString("requestorNick"));
                        acceptor.PublicInfo.PutSFSArray("buddyRequest", invite);
                    }
                    break;
                case "buddyAccept":
                    Account inviter = FindAccountByLogin(info.GetSFSArray("buddyRequest").GetUtfString(0));
                    if (inviter != null && inviter != account)
                    {
                        if (!account.Buddies.Contains(inviter.Login)) account.Buddies.Add(inviter.Login);
                        if (!inviter.Buddies.Contains(account.Login)) inviter.Buddies.Add(account.Login);
                        PublishBuddyList(inviter);
                        PublishBuddyList(account);
                    }
                    ClearInvite(info);
                    break;
                case "buddyReject":
                    ClearInvite(info);
                    break;
                case "flushPendingAccepts":
                    // Accepts take effect at once; the reply follows a fresh buddy list, which the client reads on it.
                    PublishBuddyList(account);
                    break;
                case "useItemFromBag":
                    string itemId = data.GetUtfString("itemId");
                    RemoveFromBag(info, itemId);
                    reply.PutUtfString("itemId", itemId);
                    break;
                case "confirmSoftProduct":
                    string productId = data.GetUtfString("productId");
                    bool known = SoftPrices.TryGetValue(productId, out int price);
                    int gold = info.GetInt("gold");
                    bool paid = known && gold >= price;
                    if (paid)
                    {
                        info.PutInt("gold", gold - price);
                        AddToBag(info, productId, 1);
                    }
                    reply.PutUtfString("productId", productId);
                    reply.PutInt("productAmount", 1);
                    reply.PutInt("productPrice", known ? price : data.GetInt("productPrice"));
                    reply.PutBool("status", paid);
                    break;
                case "confirmBillingProduct":
                    string packId = data.GetUtfString("productId");
                    bool credited = GoldPacks.TryGetValue(packId.Substring(packId.LastIndexOf('.') + 1), out int amount);
                    if (credited) info.PutInt("gold", info.GetInt("gold") + amount);
                    reply.PutUtfString("productId", packId);
                    reply.PutUtfString("productType", data.GetUtfString("productType"));
                    reply.PutInt("amount", credited ? amount : data.GetInt("amount"));
                    reply.PutBool("status", credited);
                    break;
                default:
                    return;
            }
            SaveAccounts();
            Send(from, cmd, reply);
        }

        /// <summary>Adds to an item's amount, or appends it; the client throws on a repeated itemId.</summary>
        static void AddToBag(ISFSObject info, string itemId, int amount)
        {
            ISFSArray bag = info.GetSFSArray("bag");
            for (int i = 0; i < bag.Count; i++)
            {
                ISFSObject item = bag.GetSFSObject(i);
                if (item.GetUtfString("itemId") != itemId) continue;
                item.PutInt("itemAmount", item.GetInt("itemAmount") + amount);
                return;
            }
            ISFSObject added = new SFSObject();
            added.PutUtfString("itemId", itemId);
            added.PutInt("itemAmount", amount);
            bag.AddSFSObject(added);
        }

        /// <summary>Drops the item (an upgraded spell's previous level) from the bag.</summary>
        static void RemoveFromBag(ISFSObject info, string itemId)
        {
            ISFSArray bag = info.GetSFSArray("bag");
            ISFSArray kept = new SFSArray();
            for (int i = 0; i < bag.Count; i++)
                if (bag.GetSFSObject(i).GetUtfString("itemId") != itemId) kept.AddSFSObject(bag.GetSFSObject(i));
            info.PutSFSArray("bag", kept);
        }

        static void ClearInvite(ISFSObject info)
        {
            ISFSArray none = new SFSArray();
            none.AddUtfString(NoInvite);
            info.PutSFSArray("buddyRequest", none);
        }
    }
}
