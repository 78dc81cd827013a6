/*
 * Parses the stage-entry response text into an APIClass.Player_Enter_Stage object kept in
 * mPlayer_Enter_Stage, which the getter hands back until another response replaces it.
 */
using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    private void OnPlayer_Enter_Stage(DataPack pack)
    {
        mPlayer_Enter_Stage = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Enter_Stage>(pack.apiText, typeof(APIClass.Player_Enter_Stage));
    }
    /// <summary>
    /// 説明: 進入關卡 回傳資訊 ApiClass.Player_Enter_Stage
    /// </summary>
    public APIClass.Player_Enter_Stage GetPlayer_Enter_Stage()
    {
        return mPlayer_Enter_Stage;
    }
}
