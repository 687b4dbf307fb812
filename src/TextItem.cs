/*
 * Shows event strings newest first: row 0 displays the last entry of GameManager's events list.
 */
using OneP.InfinityScrollView;
using UnityEngine;
using UnityEngine.UI;

public class TextItem : InfinityBaseItem
{
    public override void Reload(InfinityScrollView _infinity, int _index)
    {
        base.Reload(_infinity, _index);
        string s = GameManager.Instance.events[GameManager.Instance.events.Count - Index - 1];
        GetComponent<Text>().text = s;
    }
}
