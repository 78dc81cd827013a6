namespace MasterClass {
public class Guardian_Data {
public  string char_id   ;//英雄mid
public  string guardian_skill_id   ;//所含技能mid(名稱為guardian_char_id)

public int prop_1   ;//初始底蘊曲
public int prop_2   ;//初始底蘊日
public int prop_3   ;//初始底蘊月
public int prop_4   ;//初始底蘊夜
public  string guardian_voice   ;//守護靈_選擇音效
public  string lock_item   ;//解鎖條件物品mid
public  string login_word   ;//點擊對話_登入
public  string touch_word_1   ;//點擊對話_觸控_1
public  string touch_word_2   ;//點擊對話_觸控_2
public  string touch_word_3   ;//點擊對話_觸控_3
public  string idle_word   ;//點擊對話_狀況
public int guardian_lock   ;//初始是否解鎖
public  string login_voice   ;//點擊音效_登入
public  string touch_voice_1   ;//點擊音效_觸控_1
public  string touch_voice_2   ;//點擊音效_觸控_2
public  string touch_voice_3   ;//點擊音效_觸控_3
public  string idle_voice   ;//點擊音效_狀況

}
}
