/*
 * Lists ranking rows, each a rank, unit_id and score, in the array order received.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Boss_Unit_Ranking
    {
        public  class Rank_List_Data
        {
            public  int rank
            {
                get;
                set;
            }

            public  string unit_id
            {
                get;
                set;
            }

            /// <summary>
            /// int here, unlike the ulong boss scores, so a score above 2,147,483,647 fails to
            /// convert.
            /// </summary>
            public  int score
            {
                get;
                set;
            }
        }

        public  Event_Boss_Unit_Ranking.Rank_List_Data[] rank_list_data
        {
            get;
            set;
        }
    }
}
