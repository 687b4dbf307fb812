/*
 * Lazy singleton that plays the popup sound, spawns a Dialog prefab through GameManager and passes
 * it the title, message and callback. The no-internet message also sends an analytics event.
 */
using UnityEngine;

public class DialogManager : MonoBehaviour
{
    static DialogManager instance = null;

    public static DialogManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new DialogManager();
            }

            return instance;
        } 
    }

    public void Show(string title, string message, Dialog.DialogCallback callback)
    {
        AudioManager.Instance.PlaySound("popup");

        Dialog dialog = GameManager.Instance.DynamicLoadObject("Dialog").GetComponent<Dialog>();
        dialog.Show(title, message, callback);

        // Matched by exact text, so any rewording of the message stops the event.
        if (message == "Please check your internet connection.")
        {
            GameManager.Instance.SendEvent("popup_no_internet");
        }
    }
}
