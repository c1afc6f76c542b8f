/*
 * Each public method names an operation and adds its own fields through Request, which builds one
 * SFSObject that also carries the title and the current user id. Request appends the send to a
 * task chain held in _lastRequest, so sends never overlap. The reply is read on the worker thread.
 * It is handed to a callback that runs on the main thread, parses it with ToEntry and settles the
 * promise.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using RSG;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using UnityEngine;

/// <summary>
/// Talks to the leaderboard of the game server at GameConstants.PROD_HOST and PROD_PORT: one short
/// connection per request, made on a worker thread one request at a time in the order made, so a read
/// sees the increments made before it; the promises settle on the main thread.
/// </summary>
public class LeaderboardService : ILeaderboardService
{
    private readonly string _titleId;
    private string _userId;
    /// <summary>
    /// Starts completed so the first request runs at once; each Request replaces it with its own
    /// continuation.
    /// </summary>
    private Task _lastRequest = Task.CompletedTask;

    public LeaderboardService(string titleId)
    {
        _titleId = titleId;
        UnityThreadHelper.EnsureHelper();
    }

    /// <summary>Every later request is made for this user id.</summary>
    public IPromise ConnectWithUniqueId(string id)
    {
        // Request copies _userId when called, not when sent, so requests made before this keep the
        // previous id.
        _userId = id;
        var promise = new Promise();
        Request("connect", null, reply => promise.Resolve(), promise.Reject);
        return promise;
    }

    public IPromise SetUserName(string name)
    {
        var promise = new Promise();
        Request("setName", request => request.PutUtfString("name", name), reply => promise.Resolve(), promise.Reject);
        return promise;
    }

    public void IncrementUserStatistic(string statistic, int amount)
    {
        // Fire and forget: a failure is only logged, on the main thread.
        Request("increment", request =>
        {
            request.PutUtfString("stat", statistic);
            request.PutInt("amount", amount);
        }, reply => { }, error => Debug.Log("LeaderboardService: " + error.Message));
    }

    public IPromise<LeaderboardResult> GetLeaderboard(string statistic, int maxCount)
    {
        var promise = new Promise<LeaderboardResult>();
        Request("top", request =>
        {
            request.PutUtfString("stat", statistic);
            request.PutInt("max", maxCount);
        }, reply =>
        {
            var players = new List<LeaderboardEntry>();
            foreach (object player in reply.GetSFSArray("players"))
            {
                players.Add(ToEntry((ISFSObject)player));
            }
            // For example, a secondsLeft of 90 gives a TimeLeft of 1 minute 30 seconds.
            promise.Resolve(new LeaderboardResult { Players = players, TimeLeft = TimeSpan.FromSeconds(reply.GetLong("secondsLeft")) });
        }, promise.Reject);
        return promise;
    }

    public IPromise<LeaderboardEntry> GetSelfLeaderboard(string statistic)
    {
        var promise = new Promise<LeaderboardEntry>();
        Request("self", request => request.PutUtfString("stat", statistic), reply => promise.Resolve(ToEntry(reply)), promise.Reject);
        return promise;
    }

    private static LeaderboardEntry ToEntry(ISFSObject data)
    {
        return new LeaderboardEntry { Position = data.GetInt("position"), Name = data.GetUtfString("name"), Score = data.GetInt("score") };
    }

    /// <summary>Sends {c:"lb", op, title, id, ...} and hands the reply, or the failure, to the main thread.</summary>
    private void Request(string op, Action<ISFSObject> fill, Action<ISFSObject> onReply, Action<Exception> onError)
    {
        var request = new SFSObject();
        request.PutUtfString("c", "lb");
        request.PutUtfString("op", op);
        request.PutUtfString("title", _titleId);
        request.PutUtfString("id", _userId);
        if (fill != null)
        {
            fill(request);
        }
        // ContinueWith runs whatever the previous task's outcome; the body catches every
        // exception, so one failure does not stop later requests.
        _lastRequest = _lastRequest.ContinueWith(previous =>
        {
            try
            {
                // Disposing the client closes the connection once the reply is read or the request
                // fails.
                using (var client = new TcpClient(GameConstants.PROD_HOST, GameConstants.PROD_PORT))
                {
                    Wire.Write(client.GetStream(), request);
                    ISFSObject reply = Wire.Read(client.GetStream());
                    if (reply == null || reply.ContainsKey("error"))
                    {
                        // A null reply is treated as a closed connection, and a reply with an
                        // "error" key fails with that text.
                        throw new Exception(reply == null ? "The leaderboard closed the connection" : reply.GetUtfString("error"));
                    }
                    // onReply runs later on the main thread, so exceptions it throws are not
                    // caught here.
                    UnityThreadHelper.Dispatcher.Dispatch(() => onReply(reply));
                }
            }
            catch (Exception exception)
            {
                UnityThreadHelper.Dispatcher.Dispatch(() => onError(exception));
            }
        });
    }
}
