/*
 * Loads sprites synchronously from Resources under "Sprites/" and caches them by name. The icon
 * helpers build a name from a prefix plus a value and go through the cached LoadSprite.
 * LoadForceSprite does the actual load and bypasses the cache.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;

/// <summary>
/// Loads the game's UI sprites by name (Resources "Sprites/<name>") and keeps them for reuse;
/// picks the talent/rarity/currency icons.
/// </summary>
public class SpriteManager : MonoBehaviourSingleton<SpriteManager>
{
    private const string SPRITE_PATH = "Sprites/";
    private const string TALENT_SPRITE_NAME = "common_icon_talent_";
    private const string RARITY_SPRITE_NAME = "common_icon_rarity_";

    private Dictionary<string, Sprite> m_SpriteDict = new Dictionary<string, Sprite>();
    private int m_Count;

    /// <summary>
    /// 載入中的圖片數量
    /// </summary>
    public int Count { get { return m_Count; } }

    public void Init()
    {
        // Drops the cached sprite references and resets the counter.
        m_SpriteDict.Clear();
        m_Count = 0;
    }

    public Sprite LoadSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        Sprite sprite;
        // A cached null, from a failed load or a destroyed sprite, triggers a reload, so a missing
        // sprite is tried again on every call.
        if (!m_SpriteDict.TryGetValue(name, out sprite) || sprite == null)
        {
            sprite = LoadForceSprite(name);
            m_SpriteDict[name] = sprite;
        }
        return sprite;
    }

    /// <summary>
    /// 不經快取直接載入
    /// </summary>
    public Sprite LoadForceSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        // Resources.Load is synchronous, so Count is back to its prior value before this method
        // returns.
        m_Count++;
        Sprite sprite = Resources.Load<Sprite>(SPRITE_PATH + name);
        m_Count--;
        return sprite;
    }

    /// <summary>
    /// 角色的資質圖示
    /// </summary>
    public Sprite GetTalentImage(string charId)
    {
        return LoadSprite(TALENT_SPRITE_NAME + MonoBehaviourSingleton<DataManager>.Instance.GetCharacterTalent(charId));
    }

    public Sprite GetTalentImage(int talent)
    {
        // Casting to the enum appends the member's name, or the bare number if talent is not a
        // defined value.
        return LoadSprite(TALENT_SPRITE_NAME + (ENUM.CharacterTalent)talent);
    }

    /// <summary>
    /// 角色的稀有度圖示
    /// </summary>
    public Sprite GetRarityImage(string charId)
    {
        // Uses the rarity from the character data; a rarity of 3, for example, loads
        // "common_icon_rarity_3".
        return GetRarityImage(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(charId).rarity);
    }

    public Sprite GetRarityImage(int rarity)
    {
        return LoadSprite(RARITY_SPRITE_NAME + rarity);
    }

    /// <summary>
    /// 貨幣圖示
    /// </summary>
    public Sprite GetCurrencySprite(int currency)
    {
        // A currency missing from currencySpriteMapDic makes the dictionary indexer throw.
        return LoadSprite(CONST.currencySpriteMapDic[(ENUM.Currency)currency]);
    }
}
