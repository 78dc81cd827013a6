/*
 * Shows announcements in a popup that embeds a web view, with two tabs that load different
 * announcement pages. Start wires the web view callbacks and button handlers, and In resets the
 * flags, starts the spinner and selects the first tab. OnIn sizes the web view to two anchor
 * transforms and then sets m_CanShow, which the ShowWebView coroutine waits on before loading
 * anything. Update hides the web view once another popup becomes current, OnFocus shows it again,
 * and OnOut resets all state.
 */
using ElneRo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class Popup_News : GamePanel
{
    public GameObject gameNewsTab_btn;
    public GameObject systemTab_btn;
    public GameObject close_btn;
    public GameObject gameNewsPage_obj;
    public GameObject systemNewsPage_obj;
    public GameObject loading_obj;
    public WebViewObject webView_Obj;
    public Transform anchorLeftTop;
    public Transform anchorRightBot;
    public Text title_text;

    /// <summary>
    /// Looping spinner tween created in LoadAnimation and killed in Reset; each call to In creates
    /// a new one.
    /// </summary>
    private Sequence loadSequence;
    /// <summary>
    /// Seconds for one full turn of the spinner, passed as the tween duration, so a larger value
    /// spins slower.
    /// </summary>
    private float rotateSpeed = 1;

    /// <summary>
    /// Set false in In, on close and in Reset, and true only at the end of OnIn. It gates both the
    /// coroutine's load and the visibility chosen when a page finishes loading.
    /// </summary>
    private bool m_CanShow = false;
    /// <summary>
    /// True only after Update hid the web view because another popup took over; OnFocus uses it so
    /// it re-shows only in that case.
    /// </summary>
    private bool isClosed = false;

    private enum tabState
    {
        gameNews, systemNews
    }

    void Start()
    {
        //Set WebView Render
        webView_Obj.Init(
        (msg) =>
        {
            Utility.DebugLog(string.Format("CallFromJS[{0}]", msg));
        },
        true,
        "",
        (msg) =>
        {
            Utility.DebugLog(string.Format("CallOnError[{0}]", msg));
        },
        (msg) =>
        {
            // After a page load the spinner is hidden. The web view is shown only if OnIn has
            // finished and the popup has not been closed since, so a late load stays hidden.
            Utility.DebugLog(string.Format("CallOnLoaded[{0}]", msg));
            //使用Webview Render執行緩慢，載入時隱藏Loading畫面，等載完再顯示
            loading_obj.SetActive(false);
            //彈跳視窗沒有要顯示
            if (m_CanShow)
            {
                webView_Obj.SetVisibility(true);
            }
            else
            {
                webView_Obj.SetVisibility(false);
            }
        },
        true
        );

        //Set Tab_Button click event
        EventListener.Get(gameNewsTab_btn).onClick = OnClickFunction;
        // All three buttons share OnClickFunction, which tells them apart by object reference.
        EventListener.Get(systemTab_btn).onClick = OnClickFunction;
        EventListener.Get(close_btn).onClick = OnClickFunction;
    }

    public override void In()
    {
        // Cleared first so the coroutine started by ChangeTabButton below waits until OnIn has
        // sized the view.
        m_CanShow = false;
        LoadAnimation();
        loading_obj.SetActive(true);
        // Always opens on the game news tab, which also starts the first page load.
        ChangeTabButton(tabState.gameNews);
        ChangePage(gameNewsTab_btn);
        title_text.text = Localization.GetString("016000073"); // 公告

        Utility.GetComponent<Text>(gameNewsTab_btn, "Text").text = Localization.GetString("016000074");
        Utility.GetComponent<Text>(systemTab_btn, "Text").text = Localization.GetString("016000075");

        base.In();
    }

    protected override void OnIn()
    {
        // 公告畫面寬高及位置調整
        Vector3 anchorLeftTopPos = Camera.main.WorldToScreenPoint(anchorLeftTop.position);
        Vector3 anchorRightBotPos = Camera.main.WorldToScreenPoint(anchorRightBot.position);

        // Margins are distances from each screen edge, and screen y grows upward. For example, on
        // a 1920x1080 screen with anchors at (200, 900) and (1700, 150), left is 200, top is
        // 1080-900=180, right is 1920-1700=220 and bottom is 150.
        int left = (int)anchorLeftTopPos.x;
        int right = Screen.width - (int)anchorRightBotPos.x;
        int top = Screen.height - (int)anchorLeftTopPos.y;
        int buttom = (int)anchorRightBotPos.y;

        webView_Obj.SetMargins(left, top, right, buttom);

        //完成時才能顯示
        m_CanShow = true;
    }

    void Update()
    {
        // Checked every frame; when another popup is current the view is hidden once, and isClosed
        // stops the repeat.
        if ( !isClosed && MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPopPanelType != ENUM.PopPanelType.News)
        {
            webView_Obj.SetVisibility(false);
            isClosed = true;
        }
    }

    /// <summary>
    /// Undoes the hide from Update when the panel regains focus; does nothing if Update never hid
    /// it.
    /// </summary>
    public override void OnFocus()
    {
        if(isClosed)
        {
            webView_Obj.SetVisibility(true);
            isClosed = false;
        }
    }

    protected override void OnOut()
    {
        //回到主頁
        Reset();
    }

    void LoadAnimation()
    {
        loadSequence = DOTween.Sequence();
        // Turns the spinner one full turn backward over rotateSpeed seconds at constant speed;
        // SetLoops(-1) repeats it until Reset kills it.
        loadSequence.Append(loading_obj.transform.DORotate(new Vector3(0, 0, -360), rotateSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear)).SetLoops(-1);
    }

    void ChangeTabButton(tabState state)
    {
        //Game_News
        Utility.GetComponent<Image>(gameNewsTab_btn, "Image").sprite = (state == tabState.gameNews) ?
            MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_ON_SPRITE_NAME) :
            MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_OFF_SPRITE_NAME);
        Utility.GetComponent<Text>(gameNewsTab_btn, "Text").color = (state == tabState.gameNews) ?
            Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR) :
            Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);

        //System_News
        Utility.GetComponent<Image>(systemTab_btn, "Image").sprite = (state == tabState.systemNews) ?
            MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_ON_SPRITE_NAME) :
            MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_OFF_SPRITE_NAME);
        Utility.GetComponent<Text>(systemTab_btn, "Text").color = (state == tabState.systemNews) ?
            Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR) :
            Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);

        //Background_Webview
        webView_Obj.SetVisibility(false);
        string targetURL = "https://www.portal.example/announce/GAnnounce?gameid={0}&ostype={1}&type={2}&language={3}";
        // type is 1 for game news and 2 for system news; the four values fill the format
        // placeholders in order.
        int type = (state == tabState.gameNews) ? 1 : 2;
        targetURL = string.Format(targetURL, GameSettings.Instance.BuildVersion.niceplayAppName, MonoBehaviourSingleton<GameManager>.Instance.Device, type, MonoBehaviourSingleton<GameManager>.Instance.Language);
        // Each call starts its own coroutine, which idles until m_CanShow is true.
        StartCoroutine(ShowWebView(targetURL));
    }

    IEnumerator ShowWebView(string targetURL)
    {
        // Waits for OnIn, so the margins are set before any page loads.
        yield return new WaitUntil(() => m_CanShow == true);
        // Remote addresses load directly with spaces encoded as %20; anything else is treated as a
        // path relative to streaming assets.
        if (targetURL.StartsWith("http"))
        {
            webView_Obj.LoadURL(targetURL.Replace(" ", "%20"));
        }
        else
        {
            // Copies the .jpg variant of the path first and the .html file second from streaming
            // assets to persistent data, loading the page only after the .html copy so both files
            // are present.
            string[] exts = { ".jpg", ".html" };
            foreach (var ext in exts)
            {
                var url = targetURL.Replace(".html", ext);
                var src = Path.Combine(Application.streamingAssetsPath, url);
                var dst = Path.Combine(Application.persistentDataPath, url);
                byte[] result = null;
                // A path containing :// cannot be read with File, so it is fetched with WWW and
                // the coroutine waits for it; otherwise the bytes are read straight from disk.
                if (src.Contains("://"))
                {  // for Android
                    var www = new WWW(src);
                    yield return www;

                    result = www.bytes;
                }
                else
                {
                    result = File.ReadAllBytes(src);
                }
                File.WriteAllBytes(dst, result);
                if (ext == ".html")
                {
                    webView_Obj.LoadURL("file://" + dst.Replace(" ", "%20"));
                    break;
                }
            }
        }

    }

    /// <summary>
    /// Exactly one page object is active for either tab button; any other object deactivates both.
    /// </summary>
    void ChangePage(GameObject btn)
    {
        gameNewsPage_obj.SetActive(btn == gameNewsTab_btn);
        systemNewsPage_obj.SetActive(btn == systemTab_btn);
    }

    /// <summary>
    /// Only hides the view; flags and the spinner are left unchanged.
    /// </summary>
    public void CloseWebview()
    {
        webView_Obj.SetVisibility(false);
    }

    void Reset()
    {
        // Kill(true) completes the tween before killing it, so the spinner rests at its end
        // rotation; the flags then return to their starting values.
        loadSequence.Kill(true);
        //由於Renderer消耗效能問題，有使用才重設
        loading_obj.SetActive(false);
        m_CanShow = false;
        webView_Obj.SetVisibility(false);
        isClosed = false;
    }

    void OnClickFunction(GameObject btn)
    {
        if (btn.GetComponent<AudioSource>() != null)
        {
            // Button sounds follow the stored Effect setting, defaulting to on: volume 1 when
            // enabled and 0 when disabled.
            btn.GetComponent<AudioSource>().volume = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("Effect", true) ? 1f : 0f;
            btn.GetComponent<AudioSource>().Play();
        }

        if (btn == gameNewsTab_btn)
        {
            ChangeTabButton(tabState.gameNews);
            ChangePage(btn);
        }
        else if (btn == systemTab_btn)
        {
            ChangeTabButton(tabState.systemNews);
            ChangePage(btn);
        }
        else if (btn == close_btn)
        {
            // Cleared before closing so a page that finishes loading afterwards keeps the view
            // hidden.
            m_CanShow = false;
            webView_Obj.SetVisibility(false);
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.News);
        }
    }
}
