/*
 * Builds one chat row from a ChatManager.Message and sets the row's own RectTransform height to
 * fit it. SetInfo stores the message and callback, then picks what is visible by message type. It
 * fills either a name with a wrapped text bubble, a name with a sticker sprite, or a system line.
 * Wrapping and name truncation are done by hand, by measuring glyph advances from the font field
 * at size 28. Start hooks clicks on the name text to OnClick, which passes the stored message and
 * row position to the callback.
 */
using UnityEngine;
using ElneRo;
using ENUM;
using UnityEngine.UI;

public class Chat_OneSlot : MonoBehaviour
{
	public Text name_Text;
	public Text message_Text;
    public Text system_Text;
    public Image icon_Image;
    public GameObject bubble_Obj;
    public RectTransform messageBG_Rect;
    public Font font;

    
    public delegate void OnUser(ChatManager.Message message, Vector2 position);
    public OnUser onUser;


	private ChatManager.Message m_Message;
	private readonly float HEIGHT = 32;
	/// <summary>
	/// The widest the name can be in CheckName. The message wrap limit grows by however much the
	/// rendered name falls short of this.
	/// </summary>
	private float m_NameCount = 308;

	void Start()
	{
        EventListener.Get(name_Text.gameObject).onClick = OnClick;
	}

	public void SetInfo(ChatManager.Message message,OnUser callback)
	{
		m_Message = message;
        onUser = callback;
		float height = 0f;
		gameObject.SetActive  (true);
        // Visibility follows the type. Message shows the name, bubble and text, and Sticker shows
        // the name, bubble and icon. System text shows for Self and for every type ordered at or
        // after Invite in the enum.
        name_Text.gameObject.SetActive(m_Message.type == ChatManager.PhotonMessageType.Message || m_Message.type == ChatManager.PhotonMessageType.Sticker);
		message_Text.gameObject.SetActive (m_Message.type == ChatManager.PhotonMessageType.Message);

        bubble_Obj.gameObject.SetActive(m_Message.type == ChatManager.PhotonMessageType.Message || m_Message.type == ChatManager.PhotonMessageType.Sticker);

        system_Text.gameObject.SetActive(m_Message.type >= ChatManager.PhotonMessageType.Invite || m_Message.type == ChatManager.PhotonMessageType.Self);



        icon_Image.gameObject.SetActive(m_Message.type == ChatManager.PhotonMessageType.Sticker);
		switch (m_Message.type) 
		{
		case ChatManager.PhotonMessageType.Message:
			{
                name_Text.text = CheckName(m_Message.name);
                // Forces layout so that the name's RectTransform width is current before it is
                // read for the wrap limit and the bubble position.
                Canvas.ForceUpdateCanvases();
                
                int size = 28;

                //改成自動換行 因message.message為自動由server自動轉換無法得知換行字 故自行判斷文字長度換行

                font.RequestCharactersInTexture(m_Message.message, size, FontStyle.Normal);
                // The RequestCharactersInTexture call above puts the glyphs into the font texture,
                // so GetCharacterInfo can report their advances.
                CharacterInfo ch = new CharacterInfo();
                float curLineWidth = 0;
                string lineString = string.Empty;
                for (int i = 0; i < m_Message.message.Length; i++)
                {
                    font.GetCharacterInfo(m_Message.message[i], out ch, size);

                    // The break goes before the character once the line would reach 602 plus the
                    // unused name width. For example, a 200 px wide name gives a 710 px limit.
                    if (curLineWidth + ch.advance >= 602 + (m_NameCount - name_Text.GetComponent<RectTransform>().sizeDelta.x))
                    {
                        lineString += "\n" + m_Message.message[i];
                        curLineWidth = 0;
                    }
                    else
                    {
                        lineString += m_Message.message[i];
                        curLineWidth += ch.advance;
                    }
                }
                message_Text.text = lineString;
                Canvas.ForceUpdateCanvases();

                bubble_Obj.transform.localPosition = new Vector2(name_Text.GetComponent<RectTransform>().sizeDelta.x + 14, -22);
                // The background is the text size padded by 30 in width and by HEIGHT in height,
                // and the row is 18 shorter than that. For example, 60 px of text gives a 92 px
                // background and a 74 px row.
                messageBG_Rect.sizeDelta = new Vector2(message_Text.GetComponent<RectTransform>().sizeDelta.x + 30, message_Text.GetComponent<RectTransform>().sizeDelta.y + HEIGHT);
				height = messageBG_Rect.sizeDelta.y - 18;
			}
			break;
        case ChatManager.PhotonMessageType.Sticker:
            {
                name_Text.text = CheckName(m_Message.name);
                Canvas.ForceUpdateCanvases();
                icon_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(m_Message.message);
                bubble_Obj.transform.localPosition = new Vector2(name_Text.GetComponent<RectTransform>().sizeDelta.x + 14, -22);
                message_Text.gameObject.SetActive(false);
                icon_Image.gameObject.SetActive(true);
                messageBG_Rect.sizeDelta = new Vector2(icon_Image.GetComponent<RectTransform>().sizeDelta.x + 30, icon_Image.GetComponent<RectTransform>().sizeDelta.y + HEIGHT);
                // Sticker rows take their height from the icon rather than the background: icon
                // height plus 18.
                height = icon_Image.GetComponent<RectTransform>().sizeDelta.y + 18;
            }
            break;
        case ChatManager.PhotonMessageType.Self:
			{


                system_Text.text = m_Message.message;
				Canvas.ForceUpdateCanvases();
				height = system_Text.GetComponent<RectTransform>().sizeDelta.y + 14;
			}
			break; 
		}

        // This runs after the switch, so for any type at or after Invite, this system text and
        // height replace what the switch set.
        if (m_Message.type >= ChatManager.PhotonMessageType.Invite)
        {
            system_Text.text = m_Message.message;
            Canvas.ForceUpdateCanvases();
            height= system_Text.GetComponent<RectTransform>().sizeDelta.y + 14;
        }

        RectTransform rect = this.gameObject.GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2 (rect.sizeDelta.x, height);
	}

    /// <summary>
    /// Keeps characters until the next one would reach 266 px. After that, each later character
    /// becomes a dot while the line stays under 308 px, and the loop stops at the first dot that
    /// would not fit. Without a dot glyph, the extra characters are dropped. An empty name gives "
    /// : ".
    /// </summary>
    string CheckName(string name)
    {
        int size = 28;

        font.RequestCharactersInTexture(name, size, FontStyle.Normal);
        CharacterInfo ch = new CharacterInfo();
        float curLineWidth = 0;
        string lineString = string.Empty;
        for (int i = 0; i < name.Length; i++)
        {
            font.GetCharacterInfo(name[i], out ch, size);

            if (curLineWidth + ch.advance >= 266)
            {
                if (font.GetCharacterInfo('.', out ch, size))
                { 
                    if (curLineWidth + ch.advance < 308)
                    {
                        lineString += ".";
                        curLineWidth += ch.advance;
                    }
                    else
                        break;
                }
            }
            else
            {
                lineString += name[i];
                curLineWidth += ch.advance;
            }
        }

        return lineString + " : ";
    }

    void OnClick(GameObject obj)
    {
        //點擊名字則顯示玩家簡易訊息
        if (obj == name_Text.gameObject && onUser != null)
            onUser(m_Message, transform.position);
    }

}
