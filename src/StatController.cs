/*
 * Wraps a stat model and its view. Init starts the model and binds the view to it. GetKills and
 * GetDeaths look up a user's entry in the model's current list. The show and hide methods play the
 * widget's animation, and HideStat can jump straight to the hidden state.
 */
using RSG;
using UnityEngine;

public class StatController : MonoBehaviour
{
    [SerializeField]
    private WidgetAnimator _widgetAnimator;
    [SerializeField]
    private StatView _statView;

    private StatModel _statModel;

    public void Init(StatModel statModel)
    {
        _statModel = statModel;
        _statModel.Init();
        _statView.Init(_statModel);
    }

    public int GetKills(int userId)
    {
        // The id must be in the current list: Find returns null otherwise, and reading Kills then
        // throws.
        StatEntry entry = _statModel.CurrentStat.Find(statEntry => statEntry.Id == userId);
        return entry.Kills;
    }

    public int GetDeaths(int userId)
    {
        StatEntry entry = _statModel.CurrentStat.Find(statEntry => statEntry.Id == userId);
        return entry.Deaths;
    }

    public void ShowStat()
    {
        _widgetAnimator.Animate(AnimationEvent.OnElementShow);
    }

    public void HideStat(bool immediate)
    {
        if (immediate)
        {
            _widgetAnimator.AnimateImmediate(AnimationEvent.OnElementHide);
        }
        else
        {
            _widgetAnimator.Animate(AnimationEvent.OnElementHide);
        }
    }

    public void DeInit()
    {
        _statModel.DeInit();
        _statView.DeInit();
    }
}
