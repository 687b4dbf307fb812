/*
 * Lists GameManager's recorded events in an infinity scroll view sized to their count; Back closes
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using OneP.InfinityScrollView;

public class FirebasePanel : MonoBehaviour
{
    void Start()
    {
        InfinityScrollView infinity = GetComponent<InfinityScrollView>();
        infinity.Setup(GameManager.Instance.events.Count);
    }

    public void Back()
    {
        Destroy(gameObject);
    }
}
