/*
 * Multi-page tutorial popup for one rule description set, chosen by the system_id given to
 * SetInfo. In loads the rule description and character master tables and then shows page 1: the
 * page dots, the page's character model and name, its text and its image. Each tap on the mask
 * fades to the next page, and a tap on the last page closes the popup. Images come from a PNG
 * cache under the temporary cache path, or are downloaded and then saved there. Out resets the
 * master data listed in resetList, and OnOut despawns the dots and clears the images.
 */
using DG.Tweening;
using ElneRo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Tutorials : GamePanel
{
    private const string NAME = "Tutorials_";
    private const string IMAGE = "/Tutorials_Image/";
    /// <summary>
    /// Key into rule_description_setting; it must be set through SetInfo before In runs.
    /// </summary>
    private string system_id; //規則說明類別ID

    #region 暫存資料
    /// <summary>
    /// Passed to each GetMaster_Data call and later to ResetMasterData in Out.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();
    private Dictionary<string, MasterClass.Rule_Description_Setting_Data> rule_description_setting = new Dictionary<string, MasterClass.Rule_Description_Setting_Data>();
    private Dictionary<string, MasterClass.Character_Data> char_data = new Dictionary<string, MasterClass.Character_Data>();
    #endregion

    #region 物件
    public GameObject click_mask_obj;
    public Image tutorial_image;
    public RawImage char_rawImage;
    public Text char_name_text;
    public Text content_text;
    public GameObject page_point_obj;
    #endregion

    #region 全域變數
    private const string POINTOBJKEY = "page_point_obj";
    /// <summary>
    /// 1-based page number: pages are looked up by its string form ("1", "2", ...) and dots by
    /// now_page - 1.
    /// </summary>
    private int now_page = 1;
    private List<GameObject> point_obj_list = new List<GameObject>();
    private Sequence change_picture_sequence;
    #endregion
    public override void SetInfo(params object[] _data)
    {
        system_id = Utility.LoadString(_data[0], string.Empty);
    }

    private void Awake()
    {
        EventListener.Get(click_mask_obj).onClick = OnClickFunction;
    }

    /// <summary>
    /// Master data must be loaded before SetTutorialInfo and DownloadTutorialImage read it.
    /// </summary>
    public override void In()
    {
        SetMasterData();
        SetTutorialInfo();
        DownloadTutorialImage();
        base.In();
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        // Master data is reset before the base class closes the panel.
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        base.Out(action);
    }

    protected override void OnOut()
    {
        Reset();
    }

    /// <summary>
    /// 回到開始狀態
    /// </summary>
    private void Reset()
    {
        now_page = 1;
        char_rawImage.transform.localPosition = new Vector3(0, 0, 0);
        char_rawImage.gameObject.SetActive(false);
        tutorial_image.gameObject.SetActive(false);
        char_rawImage.texture = null;
        tutorial_image.sprite = null;
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(POINTOBJKEY, point_obj_list);
    }

    /// <summary>
    /// 設定MasterData
    /// </summary>
    private void SetMasterData()
    {
        rule_description_setting = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Rule_Description_Setting_Data>>(ENUM.MasterData.rule_description_setting_data, resetList);
        char_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, resetList);
    }

    /// <summary>
    /// 點擊視窗就換圖
    /// </summary>
    private void OnClickFunction(GameObject obj)
    {
        // Example: with 3 pages, taps on pages 1 and 2 advance, and a tap on page 3 closes the
        // popup.
        if (now_page < rule_description_setting[system_id].page.Count)
        {
            now_page++;
            // Finishes any earlier page change before starting a new one, so quick taps do not
            // stack fades.
            change_picture_sequence.Complete();
            change_picture_sequence = DOTween.Sequence();
            // Content and image are swapped in the callback while the image is fully faded out,
            // between two 0.3 s fades.
            change_picture_sequence
                .Append(tutorial_image.DOFade(0, 0.3f))
                .AppendCallback(() =>
                {
                    SetTutorialInfo();
                    DownloadTutorialImage();
                })
                .Append(tutorial_image.DOFade(1, 0.3f));            
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.Tutorials);
        }
    }

    /// <summary>
    /// 設定視窗資訊
    /// </summary>
    private void SetTutorialInfo()
    {
        // Dots are spawned once per opening, one per page; Reset despawns them, so the next
        // opening spawns a new set.
        if (point_obj_list.Count == 0)
        {
            for (int i = 0; i < rule_description_setting[system_id].page.Count; i++)
            {
                GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(POINTOBJKEY, page_point_obj, point_obj_list);
            }
        }

        foreach (GameObject obj in point_obj_list)
        {
            obj.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("gacha_icon_point02");
            obj.SetActive(true);
        }
        // The current page's dot gets the other sprite and a pale yellow tint of (253, 253, 133)
        // out of 255.
        point_obj_list[now_page - 1].GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("gacha_icon_point01");
        point_obj_list[now_page - 1].gameObject.GetComponent<Image>().color = new Color(253f / 255f, 253f / 255f, 133f / 255f);

        // Model of the previous page, or empty on page 1 unless a page "0" exists.
        string last_model_id = rule_description_setting[system_id].page.ContainsKey((now_page - 1).ToString()) ? rule_description_setting[system_id].page[(now_page - 1).ToString()].model_id : string.Empty;

        // The character is reloaded and renamed only when the model changes, so consecutive pages
        // with the same model keep what is shown.
        if (last_model_id != rule_description_setting[system_id].page[now_page.ToString()].model_id)
        {
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(rule_description_setting[system_id].page[now_page.ToString()].model_id, char_rawImage, delegate ()
            {
                MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(ENUM.CharDisplayType.narrow, rule_description_setting[system_id].page[now_page.ToString()].model_id, char_rawImage);
            });

            char_name_text.text = Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(rule_description_setting[system_id].page[now_page.ToString()].model_id).name);

        }
        content_text.text = Localization.GetString(rule_description_setting[system_id].page[now_page.ToString()].text);
    }

    /// <summary>
    /// 下載教學視窗圖片
    /// </summary>
    private void DownloadTutorialImage()
    {
        // Example: system_id "3" on page 2 gives Tutorials_3_2.png under the temporaryCachePath
        // folder Tutorials_Image.
        string image_name = NAME + system_id + "_" + now_page + ".png";
        string _path = Application.temporaryCachePath + IMAGE;
        if (!System.IO.Directory.Exists(_path))
        {
            System.IO.Directory.CreateDirectory(_path);
        }
        _path = _path + image_name;
        bool temp = System.IO.File.Exists(_path);
        if (temp)
        {
            // The 1101 x 615 size is only a starting size; LoadImage replaces it with the file's
            // own dimensions.
            Texture2D texture = new Texture2D(1101, 615, TextureFormat.RGB24, false);
            byte[] texture_byte = System.IO.File.ReadAllBytes(_path);
            texture.LoadImage(texture_byte);
            texture.Apply();
            Rect rec = new Rect(0, 0, texture.width, texture.height);
            // Centred pivot and 100 pixels per unit.
            Sprite sprite = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f), 100f);
            tutorial_image.sprite = sprite;
            tutorial_image.gameObject.SetActive(true);
        }
        else
        {
            string img_url = rule_description_setting[system_id].page[now_page.ToString()].img_url;
            // On a cache miss, DownloadManager shows the image; then DownloadAndSaveTextureRGB
            // fetches the same URL again to write the cache file.
            MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(img_url, tutorial_image, true, delegate ()
            {
                tutorial_image.gameObject.SetActive(true);
                StartCoroutine(DownloadAndSaveTextureRGB(img_url, _path));
            });
        }
    }

    /// <summary>
    /// 下載圖片保存
    /// </summary>
    private IEnumerator DownloadAndSaveTextureRGB(string url, string path)
    {
        WWW www = new WWW(url);
        yield return www;
        // On a request error nothing is written, so the next visit to this page downloads the
        // image again.
        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            yield break;
        }
        Texture2D sourceTexture = www.texture;
        // The copy is RGB24, so the saved PNG has no alpha channel.
        Texture2D texture = new Texture2D(sourceTexture.width, sourceTexture.height, TextureFormat.RGB24, false);
        Destroy(sourceTexture);
        www.LoadImageIntoTexture(texture);
        byte[] texture_byte = texture.EncodeToPNG();
        System.IO.File.WriteAllBytes(path, texture_byte);
        www.Dispose();
        www = null;
    }
}
