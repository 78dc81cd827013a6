/*
 * Holds one furniture entry of the room inventory: its item id, its master furniture data, and the
 * list of instance ids that slots count and change.
 */
using System.Collections.Generic;

public partial class Room_Inventory
{
    #region Class
    public class Inventory
    {
        public readonly string id;
        public readonly MasterClass.Furniture_Data data;
        public List<string> idList;

        public Inventory(string _id, MasterClass.Furniture_Data _data, List<string> _idList)
        {
            this.id = _id;
            this.data = _data;
            this.idList = _idList;
        }
    }

    #endregion
}
