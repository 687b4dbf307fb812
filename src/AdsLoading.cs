/*
 * The screen PopupManager puts up while an interstitial shows or a level downloads. Its bar follows
 * the download events ("ReadyDownload" with the file size, "Downloading" with the fill,
 * "PlayDownloaded"). ShowPlayButton shows the play button; its click closes the screen and calls
 * the action once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AdsLoading : MonoBehaviour
{
    public GameObject playButton;
    public GameObject progress;
    public Image progressBar;

    Action onPlay;

    void Awake()
    {
        playButton.SetActive(false);
        progress.SetActive(false);

        Messenger.AddListener<int>("ReadyDownload", ReadyDownload);
        Messenger.AddListener<float>("Downloading", Downloading);
        Messenger.AddListener("PlayDownloaded", PlayDownloaded);
    }

    void ReadyDownload(int filesize)
    {
        progress.SetActive(true);
        progressBar.fillAmount = 0;
    }

    void Downloading(float fillAmount)
    {
        progressBar.fillAmount = fillAmount;
    }

    void PlayDownloaded()
    {
        progressBar.fillAmount = 1;
    }

    public void ShowPlayButton(Action callback)
    {
        onPlay = callback;
        progress.SetActive(false);
        playButton.SetActive(true);
    }

    public void Play()
    {
        AudioManager.Instance.PlaySound();
        Destroy(gameObject);

        Action callback = onPlay;
        onPlay = null;
        if (callback != null)
            callback();
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<int>("ReadyDownload", ReadyDownload);
        Messenger.RemoveListener<float>("Downloading", Downloading);
        Messenger.RemoveListener("PlayDownloaded", PlayDownloaded);
    }
}
