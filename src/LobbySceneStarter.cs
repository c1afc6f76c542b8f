/*
 * After a return from battle, adds the battle's kill count, zero if absent, to the leaderboard
 * statistic. It then opens exactly one window: the rate-us prompt, the dev-us prompt or the game
 * menu. It does nothing otherwise.
 */
using UnityEngine;
using Sfs2X.Entities;
using Sfs2X.Entities.Match;
using Sfs2X.Requests;
using Sfs2X.Logging;

public class LobbySceneStarter : MonoBehaviour {

  void Awake() {
    UnityThreadHelper.EnsureHelper();
  }
  
  void Start() {
    var returnFromBattle = EntryPoint.Instance.GameSceneManager.CurrentSceneContext.ContainsKey("returnFromBattle");
    
    if (returnFromBattle) {
      var context = EntryPoint.Instance.GameSceneManager.CurrentSceneContext;
      var kills = 0;
      if (context.ContainsKey("kills")) {
        kills = (int) context["kills"];  
      }
      
      EntryPoint.Instance.LeaderboardService.IncrementUserStatistic(GameConstants.LeaderboardStatistic, kills);
      
      // The rate-us check comes first, so it wins whenever both prompts are allowed and both
      // thresholds are exceeded.
      if (EntryPoint.Instance.RateUs.Allowed() && kills > GameConstants.RateGameKillsThreshold) {
        GameUIController.ChangeWindow("RateUsWindow");
      } else if (EntryPoint.Instance.DevUs.Allowed() && kills > GameConstants.DevGameKillsThreshold) {
        GameUIController.ChangeWindow("DevUsWindow");
      } else {
        EntryPoint.Instance.OpenGameMenuWindow(false);
      }
    }
  }

}
