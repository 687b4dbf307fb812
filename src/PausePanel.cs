/*
 * Pause overlay. On creation it enlarges itself slightly off phones, shows a rectangle ad for
 * non-subscribers or centres both buttons for subscribers, then sets the game's pause flag and
 * pauses music. Continue and Quit both remove the ad and destroy the panel. OnDestroy clears the
 * pause flag and resumes music, so every way the panel closes undoes Awake. Quit also tears down
 * the game screen, opens the level list, restores main music and the 60 fps frame rate, and logs
 * which scene and theme were left.
 */
using UnityEngine;

public class PausePanel : MonoBehaviour
{
    public Transform resume;
    public Transform quit;

    void Awake()
    {
        if (!GameManager.Instance.IsPhone)
        {
            transform.localScale = new Vector3(1.026f,1.026f, 1f);
        }

        if (!SubscribeManager.Instance.IsSubscribed(false))
        {
            Native.Instance.ShowRect();
            GameManager.Instance.SendEvent("ads_rectangle");
        }
        else
        {
            // Subscribers see no ad, so both buttons keep their y and z and move to x = 0 to
            // centre.
            Vector3 position = resume.localPosition;
            resume.localPosition = new Vector3(0, position.y, position.z);
            position = quit.localPosition;
            quit.localPosition = new Vector3(0, position.y, position.z);
        }

        GameManager.Instance.Pause = true;
        AudioManager.Instance.PauseMusic();
    }
    public void Continue()
    {
        Native.Instance.RemoveRect();
        AudioManager.Instance.PlaySound();
        Destroy(gameObject);
    }
    public void Quit()
    {
        Native.Instance.RemoveRect();
        AudioManager.Instance.PlaySound();
        Destroy(gameObject);

        Messenger.DispatchEvent("DestroyGamePanel");
        GameManager.Instance.DynamicLoadObject(Constants.LevelPanel);
        PopupManager.Instance.ShowRateUs("quit");

        AudioManager.Instance.PlayMainMusic(true);
        Application.targetFrameRate = 60;

        string[] MyKeys = new string[] { "scene_id", "theme_name" };
        string[] MyValues = new string[] { Levels.Instance.Current.name, Packages.Instance.Current.display_name };
        GameManager.Instance.SendEvent("scene_quit", MyKeys, MyValues);
    }


    /// <summary>
    /// The null checks let teardown run even when a manager instance is absent.
    /// </summary>
    void OnDestroy()
    {
        GameManager manager = GameManager.Instance;
        if (manager != null)
        {
            manager.Pause = false;
        }

        AudioManager am = AudioManager.Instance;
        if (am != null)
        {
            am.ResumeMusic();
        }
    }
}
