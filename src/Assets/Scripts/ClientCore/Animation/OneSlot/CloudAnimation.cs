/*
 * Builds a weather-dependent sky scene: Initialize sets the background, reskins the temple, rope,
 * torii and pillar children, then spawns cloud slots through an IOne_Slot pool. Passing
 * _isSetWeather true keeps the base sky and cloud sprite names and always makes five clouds;
 * otherwise those names and the cloud count come from WeatherManager. The part sprites always go
 * through WeatherManager whatever the flag. The tmpBgName and tmp_sprite fields are scratch values
 * shared by these steps, and Reset depends on the pool that only CreateCloud creates.
 */
using UnityEngine;
using ElneRo;
using UnityEngine.UI;

public class CloudAnimation : MonoBehaviour
{
    public GameObject cloud_obj;
    public Cloud_OneSlot[] otherCloud_objs;

    public Transform temple_trans;
    public Transform pillar_trans;
    public Transform rope_trans;
    public Transform torii_trans;

    public Image background_image;

    readonly string skySpriteName = "common_sky";
    readonly string cloudSpriteName = "common_cloud_";
    readonly string templeSpriteName = "common_temple";
    readonly string pillarSpriteName = "common_temple_02";
    readonly string ropeSpriteName = "common_rope";
    readonly string toriiSpriteName = "common_torii";

    string tmpBgName = string.Empty;
    Sprite tmp_sprite;
    IOne_Slot cloudOneSlot_class;
    bool isTargetWeather;

    public void Initialize(bool _isSetWeather = false)
    {
        isTargetWeather = _isSetWeather;
        if (background_image != null)
        {
            tmpBgName = isTargetWeather ? skySpriteName : MonoBehaviourSingleton<WeatherManager>.Instance.GetBgNameByWeather(skySpriteName);
            
            // The unchanged sky name keeps the Image's current sprite and only gets a blue
            // gradient; any other name loads that sprite and sets both gradient ends to white.
            if(tmpBgName == skySpriteName)
            {
                background_image.GetComponent<TextGradient>().topColor = Utility.HexToColor("0E71B6FF");
                background_image.GetComponent<TextGradient>().bottomColor = Utility.HexToColor("48D5FFFF");
            }
            else
            {
                background_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(tmpBgName);
                background_image.GetComponent<TextGradient>().topColor = Color.white;
                background_image.GetComponent<TextGradient>().bottomColor = Color.white;
            }
        }

        SetParts(temple_trans, templeSpriteName);
        SetParts(rope_trans, ropeSpriteName);
        SetParts(torii_trans, toriiSpriteName);
        SetParts(pillar_trans, pillarSpriteName);

        CreateCloud();

        tmp_sprite = null;
    }

    /// <summary>
    /// A null transform is skipped; otherwise every direct child gets the weather-mapped sprite, so
    /// each child needs an Image component.
    /// </summary>
    private void SetParts(Transform _transForm, string _spriteName)
    {
        if (_transForm != null)
        {
            tmpBgName = MonoBehaviourSingleton<WeatherManager>.Instance.GetBgNameByWeather(_spriteName);
            tmp_sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(tmpBgName);
            for(int i = 0; i < _transForm.childCount; i++)
            {
                _transForm.GetChild(i).GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(tmpBgName);
            }
        }
    }

    private void CreateCloud()
    {
        cloudOneSlot_class = new IOne_Slot("CLOUD_ITEM_TAG", cloud_obj);
        // A forced weather always gives five clouds (cloud sprites 0 to 4); otherwise the count is
        // the weather manager's list length.
        int _length = isTargetWeather ? 5 : MonoBehaviourSingleton<WeatherManager>.Instance.GetListLength();

        for (int i = 0;i< _length;i++)
        {
            cloudOneSlot_class.OnCreate(true, () =>
            {
                tmpBgName = isTargetWeather ? cloudSpriteName + i.ToString() : MonoBehaviourSingleton<WeatherManager>.Instance.GetBgNameByWeather(cloudSpriteName + i.ToString());
                
                Vector3 startPos = MonoBehaviourSingleton<WeatherManager>.Instance.GetCloudStartPos(i);
                // The fourth argument drops by 100 per index: cloud 0 gets 700, cloud 2 gets 500,
                // cloud 4 gets 300.
                cloudOneSlot_class.GetOneSlotComponent<Cloud_OneSlot>(i).SetCloudInfo(tmpBgName, startPos, new Vector3(1, 1, 0), 700 - (100 * i));
            });
        }
    }

    /// <summary>
    /// Every pre-placed cloud plays with the fixed value 700 and the caller's offset; each entry
    /// must carry a Cloud_OneSlot component.
    /// </summary>
    public void SetOtherCloudAnimation(float _offset)
    {
        for (int i = 0; i < otherCloud_objs.Length; i++)
        {
            otherCloud_objs[i].GetComponent<Cloud_OneSlot>().PlayAnimation(700, _offset);
        }
    }

    /// <summary>
    /// cloudOneSlot_class is null until Initialize has run, so calling this first throws.
    /// </summary>
    public void Reset()
    {
        cloudOneSlot_class.OnDestroy();
    }
}
