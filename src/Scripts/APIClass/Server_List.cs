/// <summary>
/// 取得伺服器列表-dic格式
/// </summary>
using System.Collections.Generic;
namespace APIClass {
    /// <summary>
    /// Holds two string-keyed server tables. Neither has a constructor, so server_list_data stays
    /// null until assigned, and server_last_login is set to null explicitly.
    /// </summary>
    public class Server_List {
        public Dictionary<string, Server_List_Data> server_list_data;
        // 角色最後上線的伺服器
        public Dictionary<string, Server_List_Data> server_last_login = null;

        /// <summary>
        /// One server entry. Every field is a plain public value, so any field left unassigned
        /// keeps the language default of 0, null or false.
        /// </summary>
        public class Server_List_Data {
            public string server_name; //伺服器名稱
            public string desc_text_status;
            public string desc_text_color;
            public int server_status; //伺服器顯示狀態 0: 一般, 11: 維護中, 12: 壅塞, 13: 新, 14: 建議
            public string maintain_message; //伺服器維護原因
            /// <summary>
            /// The three times are doubles, and no unit is fixed here.
            /// </summary>
            public double start_time; //最初開啟時間
            public double end_time; //最終結束時間
            public double create_time; //建置時間
            public string api_url; //遊戲API網址
            public string photon_app_id; //光子 用作斷線重整
            /// <summary>
            /// This nested Nickname is its own type, separate from the same-named classes
            /// elsewhere, so values must be copied field by field between them.
            /// </summary>
            public Nickname nickname;
            public int player_lv;                // 自己最後登入的伺服器角色等級
            public class Nickname {
                public bool is_default;
                public string str;
                public string sn_id;
            }
        }
    }
}
