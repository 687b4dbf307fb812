/*
 * Paged theme picker. Awake builds five ThemeItem views side by side in the page content. Start
 * gives the page the full package count, jumps to the current package and listens for
 * "PackageRender" to redraw. The page calls OnPageViewRender to fill a view with an index, so the
 * five views serve any number of packages. On iPhone X the header is rescaled and the settings
 * button is moved to fit.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemePanel : MonoBehaviour
{
    public Page themePage;
    public RectTransform titleBG;
    public RectTransform setting;

    void Awake()
    {
        int offsetX = 0;
        Transform content = themePage.transform.Find("Content");
        // Top-left anchors with a centred pivot make localPosition.x the slot offset: 0, 1497,
        // 2994 and so on on phones.
        for (int i = 0; i < 5; i++)
        {
            GameObject go = GameManager.Instance.DynamicLoadImageObject("ThemeItem", content);
            go.transform.localPosition = new Vector3(offsetX, 0, 0);
            go.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 1f);
            go.GetComponent<RectTransform>().anchorMax = new Vector2(0f, 1f);
            go.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            if (GameManager.Instance.IsPhone)
            {
                go.transform.localScale = new Vector3(1f, 1f, 1f);
                offsetX += 1497;
            }
            else
            {
                go.transform.localScale = new Vector3(1.026f, 1.026f, 1f);
                // The wider step goes with the 1.026 scale used off phones.
                offsetX += 1541;
            }           
        }

        if (GameManager.Instance.IsIPhoneX)
        {
            //titleBG
            titleBG.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/top_bar@3x");
            // Fits the 2001-wide bar to the design width. For example, if designWidth were 1000,
            // the scale would be about 0.5.
            float scale = Constants.designWidth / 2001f;
            titleBG.transform.localScale = new Vector3(scale, scale, 1);

            Vector3 oldSettingPosition = setting.localPosition;
            // Moves x by half the width difference and then left by 26.5 scaled units, and moves y
            // down by 30 scaled units, so the button follows the rescaled bar.
            setting.localPosition = new Vector3(oldSettingPosition.x + (Constants.designWidth - 2001f) / 2 - (Constants.designWidth / 2001f) * 26.5f, oldSettingPosition.y - (Constants.designWidth / 2001f) * 30f, oldSettingPosition.z);
        }

        GameManager.Instance.LoadSnowEffect();
        Native.Instance.CrashLog("ThemePanel");

        Packages.Instance.CheckReady(null);
    }

    void Start()
    {
        themePage.Init(Packages.Instance.data.Count);
        themePage.JumpToPage(Packages.Instance.GetCurrentIndex(), false);

        Messenger.AddListener("PackageRender", Render);

        // Runs once per session. The news blast shows on every launch except the first, which only
        // clears "first_launch".
        if (!GameManager.Instance.hasNewsblast)
        {
            GameManager.Instance.hasNewsblast = true;
            int first_launch = PlayerPrefs.GetInt("first_launch", 1);
            if (first_launch != 1)
            {
                Native.Instance.ShowNewsBlast();           
                Debug.Log("StartNews");
            }
            else 
            {
                PlayerPrefs.SetInt("first_launch", 0);
            }
            
        }

        // Becoming the first sibling draws this panel behind sibling panels such as a settings
        // panel opened later.
        transform.SetAsFirstSibling();
    }

    public void Setting()
    {
        AudioManager.Instance.PlaySound();
        GameManager.Instance.DynamicLoadObject(Constants.SettingPanel);
    }
    public void Firebase()
    {
        GameManager.Instance.DynamicLoadObject(Constants.FirebasePanel);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("PackageRender", Render);
    }


    #region Page
    private void Render()
    {
        themePage.Render();
    }

    public void OnPageViewRender(bool previous, Transform trans, int index)
    {
        ThemeItem ti = trans.GetComponent<ThemeItem>();
        // Calls with previous set to true render nothing.
        if (!previous)
        {
            ti.Render(index);
        }
    }

    #endregion
}
