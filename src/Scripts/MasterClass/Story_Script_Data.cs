using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 劇情文字與顯示效果Table
/// </summary>
public  class Story_Script_Data {
public int script_type ; // ScriptType_TypeWriting = 1:打字中文 , ScriptType_Fast = 2:直接出現文字(else)
public   string bgm   ;//背景音樂ID
public   string sound;//演出音效ID
public   string story_bg_filename   ;//背景ID
public   string text   ;//對話內容TEXT-ID
public int text_show_type ; // TextShowType_End_WithSplit = 0 對話訊息
 //TextShowType_End_WithSplit_HideText = 1 視覺/聽覺特效+對話，對話未完全展示完前，隱藏對話元件
 //TextShowType_End_WithSplit_TextAlone = 2 對話訊息，只顯示文字不顯示背景框
           

public   string text_bg_filename   ;//對話的背景

public int char_enter_type ; // EnterType.NoEnter = 0 沒動作
 //EnterType.Nop = 1 只入場
 //EnterType.NopWithBack = 2  入場+畫面暗下
 //EnterType.Jump = 3  Jump入畫面
 //EnterType.JumpWithBack = 4  Jump入畫面+畫面暗下
 //EnterType.FadeIn = 5  漸漸出現
 //EnterType.FadeInWithBack = 6 漸漸出現+畫面暗下
           
public int char_start_moving ; // MovingType.None = 0 None
 //MovingType.Shake = 1 Shaking
 //MovingType.AlphaFlash = 2 AlphaFlashing
           

public int char_end_moving ; // MovingType.None = 0 None
 //MovingType.Shake = 1 Shaking
 //MovingType.AlphaFlash = 2 AlphaFlashing
           

public   string model_id_left   ;//左
public   string model_id_right;//右

public   string model_id_mid   ;// model_id(左演繹角色編號) ,model_id_left(右演繹角色編號), *  model_id = 0就沒模型
public int model_mid_mirroring   ;//是否在左邊反轉 1是，0否
public int speaker_type ; // Speaker.None = 0,
 //Speaker.left = 1,
 //Speaker.right = 2,
 //Speaker.mid_left = 3,
 //Speaker.mid_right = 4,
 //Speaker.Narration = 5,
 //Speaker.OtherName = 6,
 //Speaker.Title = 7,
 //Speaker.CenterEnter = 8,
 //Speaker.RightLeiaImage = 9,
 //Speaker.LeftLeiaImage = 10,
 //Speaker.RightLeiaVideo = 11,
 //Speaker.LeftLeiaVideo = 12,
 //Speaker.CenterLeaImage = 13,
 //Speaker.MidCenterLeaImage = 14,
 //Speaker.MidCenterLeaVideo = 15,
           
public   string speaker_name   ;//名字提示
public   string particle_name   ;//粒子ID 

public int mood_spine_type ; // L-R  MODE.plain_normal = 0
 //G-R  MODE.plain = 1
 //L-L  MODE.enjoy_normal = 2
 //G-L  MODE.enjoy = 3
 //L-L  MODE.angry_normal = 4
 //G-L  MODE.angry = 5
 //L-L  MODE.sad_normal = 6
 //G-L  MODE.sad = 7
           
public   string touch_target   ;//想點的目標
public   string focus_area   ;//該撥到出現圖片的面積 //原RectMask2D 改名  FocusAreaKiller

public int touch_indicator_position ; // TouchIndicatorPosition.Bottom_Center  = 0,
 //TouchIndicatorPosition.Up = 1,
 //TouchIndicatorPosition.Bottom = 2;
           
public int transition ; // TransitionEnd = 0 沒轉場
 //TransitionCrossFade = 1 ContinuePlay
 //TransitionBlackScreen = 2  黑白屏
           
public   string video_filename   ;//影片名稱
public   string routeA_string   ;//選項A文字ID
public   string routeA_story   ;//選項A接下來劇情
public   string routeB_string   ;//選項B文字ID
public   string routeB_story   ;//選項B接下來劇情
}
}
