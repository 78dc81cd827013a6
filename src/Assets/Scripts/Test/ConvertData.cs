/*
 * Test screen with two buttons that call GameAPI's Convert_Master_Data or Convert_Trans_Data. A
 * successful conversion is followed by a Refresh, and status_Text reports progress, then success
 * or failure. m_CanClick is set back to true whenever the chain ends.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class ConvertData : MonoBehaviour
{
    public GameObject master_Obj;
    public GameObject trans_Obj;
    public Text status_Text;
    bool m_CanClick;

    void Start()
    {
        EventListener.Get(master_Obj).onClick = OnClick;
        EventListener.Get(trans_Obj).onClick = OnClick;
        status_Text.text = "可以開始轉了";
        m_CanClick = true;
    }

    void OnConvert(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The status reports success only after this refresh also succeeds.
            MonoBehaviourSingleton<GameAPI>.Instance.Refresh(OnRefresh, true, null);
        }
        else
        {
            status_Text.text = "轉檔失敗 請重新嘗試";
            m_CanClick = true;
        }
    }

    void OnRefresh(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            status_Text.text = "轉檔成功";
        }
        else
        {
            status_Text.text = "轉檔失敗 請重新嘗試";
        }
        m_CanClick = true;
    }

    void OnClick(GameObject obj)
    {
        if (!m_CanClick)
        {
            return;
        }
        if (obj == master_Obj)
        {
            status_Text.text = "轉檔中";
            MonoBehaviourSingleton<GameAPI>.Instance.Convert_Master_Data(OnConvert, true, null);
        }
        else if (obj == trans_Obj)
        {
            status_Text.text = "轉檔中";
            MonoBehaviourSingleton<GameAPI>.Instance.Convert_Trans_Data(OnConvert, true, null);
        }
    }
}
