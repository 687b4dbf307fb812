/*
 * Modal message box. Show fills the title and message, wires the left button to OnClick("ok") and
 * the right to OnClick("cancel"), and adjusts the layout when there is no callback and for some
 * titles. OnClick destroys the dialog and passes the button name to the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour
{
	public delegate void DialogCallback(string name);

    public Transform background;
    public Text title;
    public Text message;
    public Button left;
    public Button right;

    private DialogCallback _callback;

    public void Show(string title_text, string message_text, DialogCallback callback)
    {
        if (!GameManager.Instance.IsPhone)
        {
            transform.localScale = new Vector3(1.026f, 1.026f, 1);
        }

		// Listeners are added on each call, so Show is expected once per dialog instance.
		left.onClick.AddListener(delegate {
				OnClick("ok");
			});
		right.onClick.AddListener(delegate {
				OnClick("cancel");
			});
        
        title.text = title_text;
        message.text = message_text;

        _callback = callback;
        // Without a callback it becomes a one-button notice: the left button drops 45 units and
        // reads OK, and the right one is hidden.
        if (callback == null)
        {
            Vector3 vec = left.transform.localPosition;
            vec.y -= 45;
            left.transform.localPosition = vec;
            left.transform.GetChild(0).GetComponent<Text>().text = "OK";
            right.gameObject.SetActive(false);
        }
        else if (title_text == "Reset Game")
        {
            left.transform.GetChild(0).GetComponent<Text> ().text = "Yes";
        }

        // A "No Internet" title and an empty title both swap in another background at its native
        // size. The text then moves down: title by 130 and message by 92 in the first case,
        // message only by 32 in the second.
        if (title_text == "No Internet") {
            background.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Image/nointernet_popup_bg@3x");
            background.GetComponent<Image> ().SetNativeSize ();
            Vector3 tempVec = title.transform.localPosition;
            tempVec.y -= 130;
            title.transform.localPosition = tempVec;

            tempVec = message.transform.localPosition;
            tempVec.y -= 92;
            message.transform.localPosition = tempVec;
        } else if (title_text == string.Empty) {
            background.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Image/nointernet_popup_bg@3x");
            background.GetComponent<Image> ().SetNativeSize ();

            Vector3 tempVec = message.transform.localPosition;
            tempVec.y -= 32;
            message.transform.localPosition = tempVec;
        }
    }

    public void OnClick(string name)
    {
        Destroy(gameObject);
        // The callback is cleared after use, so it fires at most once even if both buttons are
        // tapped.
        if (_callback != null)
        {
            _callback(name);
            _callback = null;
        }
    }
}
