namespace MasterClass {
public  class User_Level_Data {
public int exp ;//玩家升級所需的經驗值
public int ap_max ;//根據等級而存在的行動力儲存上限
public int ap_gift ;//玩家升級所獲得的行動力數量
 //玩家升級時的功能解鎖列表
//如果在Area Battle的等級解鎖功能，需換圖片名稱
//如果是Explore點數的增加或成就的解鎖
//等級列表會出現兩個按鈕，需在UI上顯示出今日還剩下可選擇次數
           
public Features_List[] features_list   ;//這次提升所解鎖的功能列表

public  string reward_item_id   ;//物品mid

public float reward_icon_scale   ;//圖片縮放大小

public  string reward_name   ;//物品名

public  string reward_description   ;//物品說明

public int reward_enhence   ;//物品數量


}
public class Features_List{
public  string icon   ;//圖片名稱
public float icon_scale   ;//圖片縮放大小
public  string name   ;//功能名稱
public  string description   ;//功能說明文
public int feature_enhence   ;//功能解鎖後挑戰數量

}
}
