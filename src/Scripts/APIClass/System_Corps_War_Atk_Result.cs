/*
 * Attack result with the city, win flag, occupant, scores, icons and per-pair results. The nested
 * types build their children in constructors, so each new ResultData starts with two zeroed
 * result_Data, and each of those starts with an empty-string Nickname.
 */
using System;using System.Collections.Generic;
namespace APIClass{
public class System_Corps_War_Atk_Result{
public bool is_data;
public string city_id;
public int excitation_lv;
public int def_lv;
public bool is_win;
public string occupied_name;
public int guild_integral;
public string atk_char_id;
public string atk_corps_icon;
public string def_corps_icon;
public int atk_total_score;
public string def_char_id;
public int def_total_score;
/// <summary>
/// No default, so it stays null unless assigned.
/// </summary>
public ResultData[] list;
public class ResultData
{
public result_Data atk_data;
public result_Data def_data;
public ResultData()
{
atk_data=new result_Data();
def_data=new result_Data();
}
}
public class result_Data
{
public Nickname name;
public int score;
public int power;
public int status;
public result_Data()
{
name=new Nickname();
score=0;
power=0;
status=0;
}
}
public class Nickname
{
public bool is_default;
public string str;
public string sn_id;
public Nickname()
{
is_default=false;
str=string.Empty;
sn_id=string.Empty;
}
}
}
}
