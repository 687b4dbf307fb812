/*
 * Subscription offer with three buttons: start a trial, restore purchases, or close. While the
 * panel is alive it listens for the "CloseSub" message so other code can close it. It unregisters
 * in OnDestroy so the message never reaches a destroyed panel.
 */
using UnityEngine;

public class SubscribePanel : MonoBehaviour
{
    void Awake()
    {
        if (!GameManager.Instance.IsPhone)
        {
            transform.localScale = new Vector3(1.026f,1.026f, 1f);
        }

        Messenger.AddListener("CloseSub", Close);
    }

    public void Subscribe()
    {
        AudioManager.Instance.PlaySound();
        // Starts the trial purchase; the panel stays open until something sends "CloseSub" or the
        // user closes it.
        SubscribeManager.Instance.Subscribe(0);
        GameManager.Instance.SendEvent("subscription_selection", "selection", "start_trial");
    }
    public void Close()
    {
        AudioManager.Instance.PlaySound();
        Destroy(gameObject);
        GameManager.Instance.SendEvent("subscription_selection", "selection", "close");
    }
    public void Member()
    {
        SubscribeManager.Instance.Restore();
        GameManager.Instance.SendEvent("subscription_selection", "selection", "restore");
    }
    void OnDestroy()
    {
        Messenger.RemoveListener("CloseSub", Close);
    }

    public void OpenUrlInside(string title)
    {
        Native.Instance.OpenUrlInside(title);
    }
}
