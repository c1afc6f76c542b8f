/*
 * Shows a StatModel's entries as a list of pooled StatItem objects under an anchor transform. Init
 * subscribes to the model's StatChanged event, and each change recycles every current item and
 * spawns one item per entry, so the view mirrors only the latest list. DeInit needs Init to have
 * run first, since it unsubscribes from _statModel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatView : MonoBehaviour
{
    [SerializeField] private StatItem _statItemPrefab;
    [SerializeField] private Transform _statAnchor;
    private StatModel _statModel;
    private List<StatItem> _statEntryItems = new List<StatItem>();
    private ObjectPool _statItemPool = new ObjectPool();

    public void Init(StatModel statModel)
    {
        _statModel = statModel;
        _statModel.StatChanged += OnStatChanged;
    }

    private void OnStatChanged(List<StatEntry> statEntries)
    {
        // Clearing first keeps items from earlier events from piling up beside the new ones.
        ClearEntries();
        AddEntries(statEntries); 
    }

    private void ClearEntries()
    {
        // empty all items and recycle to pool
        _statEntryItems.ForEach(statItem => statItem.gameObject.Recycle());
        _statEntryItems.Clear();
    }

    private void AddEntries(List<StatEntry> statEntries)
    {
        // An empty list leaves the view with no items.
        foreach(var statEntry in statEntries)
        {
            var statItem = CreateAndParentStatItem();
            statItem.Init(statEntry);
        }
    }

    // Helper to reduce code
    private StatItem CreateAndParentStatItem()
    {
        var statItem = _statItemPool.Spawn(_statItemPrefab.gameObject).GetComponent<StatItem>();
        // A pooled object may carry over its old transform, so parent, scale, position and
        // rotation are all reset.
        statItem.transform.SetParent(_statAnchor);
        statItem.transform.localScale = Vector3.one;
        statItem.transform.localPosition = Vector3.zero;
        statItem.transform.localRotation = Quaternion.identity;
        // This list is how ClearEntries and DeInit find the item later.
        _statEntryItems.Add(statItem);
        return statItem;
    }

    public void DeInit()
    {
        _statModel.StatChanged -= OnStatChanged;
        _statEntryItems.ForEach(statItem => statItem.gameObject.Recycle());
        _statEntryItems.Clear();
        _statItemPool.Dispose();
    }
}
