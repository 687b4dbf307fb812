/*
 * Settings screen. Awake reads the music volume to choose the switch's starting state and pauses
 * music until OnDestroy resumes it. Toggle flips isSoundOn, slides the knob, swaps the background
 * sprite and sets both music and sound volume to 1 or 0. ResetGame asks for confirmation through
 * DialogManager. OnDialog resets levels and packages, then broadcasts render events so open
 * screens redraw.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SettingPanel : MonoBehaviour
{
    public Image toggle;
    public Image toggleBG;

    private bool isSoundOn;

    void Awake()
    {
        if (!GameManager.Instance.IsPhone)
        {
            transform.localScale = new Vector3(1.026f,1.026f, 1f);
        }

        if (AudioManager.Instance.GetMusicVolume() > 0)
        {
            isSoundOn = true;
            // 66 is the span between the local x positions -33 and 33 that Toggle tweens between,
            // so this places the knob at the on end.
            toggle.transform.localPosition += new Vector3(66f, 0f, 0f);
            toggleBG.sprite = Resources.Load<Sprite>("Image/sound_slider_bg_on@3x");
        }
        else
        {
            isSoundOn = false;
        }

        AudioManager.Instance.PauseMusic();
        GameManager.Instance.SendEvent("settings_view");
        Native.Instance.CrashLog("SettingPanel");
    }

    public void ContactUs()
    {
        AudioManager.Instance.PlaySound();
        Native.Instance.Feedback();
        GameManager.Instance.SendEvent("settings_contactus");
    }
    public void RateUs()
    {
        AudioManager.Instance.PlaySound();
        Native.Instance.Rating();
        GameManager.Instance.SendEvent("settings_review");
    }
    public void ResetGame()
    {
        AudioManager.Instance.PlaySound();
        DialogManager.Instance.Show("Reset Game", "You will lose all your game progress. Are you sure?", OnDialog);
        GameManager.Instance.SendEvent("settings_reset");
    }
    private void OnDialog(string name)
    {
        AudioManager.Instance.PlaySound();
        // Any other button name from the dialog leaves progress untouched.
        if (name == "ok")
        {
            Levels.Instance.Reset();
            Packages.Instance.Reset();
            // ThemePanel listens for "PackageRender" and redraws its pages from the reset data.
            Messenger.DispatchEvent("LevelRender");
            Messenger.DispatchEvent("PackageRender");
            GameManager.Instance.SendEvent("settings_reset_confirm");
        }
    }

    public void Close()
    {
        AudioManager.Instance.PlaySound();
        Destroy(gameObject);
    }


    /// <summary>
    /// Stores the opposite of the wanted state so that Toggle() flips it back. For example,
    /// Toggle(true) stores false, and Toggle() then turns sound on.
    /// </summary>
    public void Toggle(bool isSoundOn)
    {
        this.isSoundOn = !isSoundOn;
        Toggle();
    }

    public void Toggle()
    {
        if (!isSoundOn)
        {
            isSoundOn = true;
           
            // The callback comes before the tween in the sequence, so the background swaps at once
            // and the knob then slides for 0.25 s.
            Sequence s = DOTween.Sequence();
            Tweener t = toggle.transform.DOLocalMoveX(33f, 0.25f);
            s.AppendCallback(ToggleFinish);
            s.Append(t);
        }
        else
        {
            isSoundOn = false;
            Sequence s = DOTween.Sequence();
            Tweener t = toggle.transform.DOLocalMoveX(-33f, 0.25f);
            s.AppendCallback(ToggleFinish);
            s.Append(t);
        }

        AudioManager am = AudioManager.Instance;
        if (isSoundOn)
        {
            // Music and sound effects always share one on/off state here.
            am.SetMusicVolume(1f);
            am.SetSoundVolume(1f);
        }
        else
        {
            am.SetMusicVolume(0f);
            am.SetSoundVolume(0f);
        }
        am.PlaySound();
        GameManager.Instance.SendEvent("settings_sound");
    }

    private void ToggleFinish()
    {
        if (isSoundOn)
        {
            toggleBG.sprite = Resources.Load<Sprite>("Image/sound_slider_bg_on@3x");
        }
        else
        {
            toggleBG.sprite = Resources.Load<Sprite>("Image/sound_slider_bg_off@3x");
        }
    }


    void OnDestroy()
    {
        AudioManager am = AudioManager.Instance;
        if ( am != null)
        {
            am.ResumeMusic();
        }
    }
}
