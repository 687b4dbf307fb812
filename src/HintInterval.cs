/*
 * Runs a 60-second hint cooldown. StartTiming schedules TimeUp through Invoke one minute later,
 * and Update fills the image in proportion meanwhile. TimeUp makes the stored button interactable
 * again and clears the fill.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HintInterval : MonoBehaviour
{
    public Image progress;
    float acc = 0f;
    bool start = false;
    GameObject button;

    public void StartTiming(GameObject button)
    {
        this.button = button;
        acc = 0f;
        start = true;
        Invoke("TimeUp", 60);
        Native.Instance.CrashLog("TimeUp");
    }

    public bool IsTiming()
    {
        return start;
    }

    void TimeUp()
    {
        button.GetComponent<Button>().interactable = true;
        start = false;
        progress.fillAmount = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (start)
        {
            acc += Time.deltaTime;
            progress.fillAmount = acc / 60f;
        }
    }
}
