/*
 * Rating prompt that pauses music while shown. Each choice plays the click, destroys the panel and
 * stores "maybe_later_rate" in PlayerPrefs: 2 after rating or closing, and 1 with the current
 * local time after Maybe Later.
 */
using UnityEngine;

public class RateUsPanel : MonoBehaviour
{

    void Awake()
    {
        if (!GameManager.Instance.IsPhone)
        {
            transform.localScale = new Vector3(1.026f, 1.026f, 1f);
        }

        AudioManager.Instance.PauseMusic();
    }

    public void RateUs()
    {
        AudioManager.Instance.PlaySound();
        Destroy(gameObject);
        Native.Instance.Rating();

        PlayerPrefs.SetInt("maybe_later_rate", 2);

        GameManager.Instance.SendEvent("rateus_selection", "selection", "review");
    }

    public void Close()
    {
        AudioManager.Instance.PlaySound();
        Destroy(gameObject);

        // Only Close resumes music; RateUs and MaybeLater leave it paused.
        AudioManager.Instance.ResumeMusic();

        PlayerPrefs.SetInt("maybe_later_rate", 2);

        GameManager.Instance.SendEvent("rateus_selection", "selection", "no");
    }

    public void MaybeLater()
    {
        AudioManager.Instance.PlaySound();
        Destroy(gameObject);

        PlayerPrefs.SetInt("maybe_later_rate", 1);
        PlayerPrefs.SetString("maybe_time_rate",System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

    }
}
