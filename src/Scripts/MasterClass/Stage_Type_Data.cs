namespace MasterClass {
public  class Stage_Type_Data {
public  bool helper   ;//cs_ON/OFF小幫手
public  bool time_prompt   ;//cs_ON/OFF收益通知
public  bool gold_loot   ;//cs_ON收益速度
public  bool item_loot   ;//cs_ON道具速度
public  bool lock_auto   ;//cs_ON鎖定自動掠奪
public  bool lock_guardian   ;//cs_ON鎖定守護靈
public  bool skip_prompt   ;//cs_ON跳過不顯示提示
public  bool accelerator   ;//cs_戰鬥加速

public bool star_ui   ;//cs_星星UI ON/OFF
}
}
