/*
 * Runs the level clock. Once started, Update adds frame time while the game is not paused, drains
 * a progress bar over 240 seconds and shows minutes and seconds as four single digits. StartTimer
 * delays the real start by one second through Invoke, and TapError adds a ten-second penalty. The
 * elapsed time is later turned into a star rating and an hours:minutes:seconds string.
 */
using DG.Tweening;
using OneP.InfinityScrollView;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameTimer : MonoBehaviour
{
    public static GameTimer Instance = null;

    float _runningTime = 0f;
    public float RunningTime
    {
        get { return _runningTime; }
        set { _runningTime = value; }
    }

    bool _isRunningTimer = false;
    public Image progressbar;
    public GameObject progress;
    public List<Image> stars;
    public Text[] time;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        CanvasScaler canvasScaler = GameManager.Instance.canvas.GetComponent<CanvasScaler>();

        // Scale between the real screen and the canvas reference resolution, taken along height
        // when the match value is exactly 1 and along width otherwise.
        float screenWH = (canvasScaler.matchWidthOrHeight == 1 ? Screen.height / canvasScaler.referenceResolution.y : Screen.width / canvasScaler.referenceResolution.x);

        Vector2 size = progress.GetComponent<RectTransform>().sizeDelta;

        // The bar width becomes the screen height expressed in canvas units; a 2340-pixel-high
        // screen at scale 2 gives 1170.
        size.x = Screen.height / screenWH;
        progress.GetComponent<RectTransform>().sizeDelta = size;
    }

    bool blink = false;

    void Update()
    {
        if (GameManager.Instance.Pause) return;
        if(_isRunningTimer == false) return;

        _runningTime += Time.deltaTime;

        if(_runningTime > 240f)
        {
            progressbar.fillAmount = 0f;
        }
        else
        {
            // Fill falls linearly from 1 to 0: at 60 seconds it is 0.75, at 180 seconds 0.25.
            progressbar.fillAmount = 1f-_runningTime*(1f/240f);
        }

        int seconds = (int)_runningTime;
        int min = seconds / 60;
        int sec = seconds - (60 * min);

        // Minutes are capped at 99 to fit two digit fields while seconds still wrap, so 6005
        // seconds shows as 99:05.
        if (min > 99)
        {
            min = 99;
        }
        time[0].text = (min / 10).ToString();
        time[1].text = (min % 10).ToString();
        time[2].text = (sec / 10).ToString();
        time[3].text = (sec % 10).ToString();
    }

    public void StartTimer()
    {
        Invoke("StartRunning", 1f);
        Native.Instance.CrashLog("StartRunning");
        
    }

    public void StartRunning()
    {
        _isRunningTimer = true;
    }

    public void StopRunning()
    {
        _isRunningTimer = false;
    }

    public void SetRunningTime(float pValue)
    {
        // The value is truncated to whole seconds, so 12.7 becomes 12.
        _runningTime = (int)pValue;
    }

    public string GetTimeText()
    {
        // Each part is zero-padded to two digits; 3725 seconds gives 01:02:05.
        int h = (int)(_runningTime / 3600);
        int m = (int)(_runningTime / 60) % 60;
        int s = (int)_runningTime % 60;
        string sValue_h = string.Empty;
        string sValue_m = string.Empty;
        string sValue_s = string.Empty;

        if(h >= 10f)
        {
            sValue_h = h.ToString();
        }
        else
        {
            sValue_h = "0" + h.ToString();
        }

        if (m >= 10f)
        {
            sValue_m = m.ToString();
        }
        else
        {
            sValue_m = "0" + m.ToString();
        }

        if (s >= 10f)
        {
            sValue_s = s.ToString();
        }
        else
        {
            sValue_s = "0" + s.ToString();
        }
        return sValue_h+":"+ sValue_m + ":" + sValue_s;
    }

    public int GetStarCount()
    {
        // Thresholds are inclusive: exactly 60 seconds still earns 5 stars, 100.5 seconds earns 3,
        // and anything over 210 earns none.
        if (_runningTime <= 60f)//60
        {
            return 5;
        }
        else if (_runningTime <= 100f)//100
        {
            return 4;
        }

        else if (_runningTime <= 140f)//140
        {
            return 3;
        }

        else if (_runningTime <= 180f)//180
        {
            return 2;
        }

        else if (_runningTime <= 210f)//210
        {
            return 1;
        }

        else 
        {
            return 0;
        }
    }

    public void TapError()
    {
        _runningTime += 10f;
    }
}
