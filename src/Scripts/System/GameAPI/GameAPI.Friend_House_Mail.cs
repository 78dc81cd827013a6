/*
 * Wraps friend, gacha, house, login and mail server actions in the shared GameAPI singleton. Each
 * request method packs its arguments into a string-keyed dictionary, or passes null for GET calls
 * without parameters. It bundles the caller's callback and userData with an optional OnReceive
 * handler through createListenPack, then hands that pack to HttpRequestToServer with an action
 * constant and the lockButton flag. The matching On… handler turns pack.apiText into a typed
 * result through ApiGenerator.JSONPopulate and keeps it in a field, which the Get… method returns.
 * Each field therefore holds only the latest parsed reply of its kind, and actions sent without a
 * handler leave nothing to read back.
 */
using APIClass;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    private void OnFriend_Receiveap_All(DataPack pack)
    {
        // The as cast leaves the field null if JSONPopulate yields an object of another type, and
        // either way the earlier result is replaced.
        mFriend_Receiveap_All = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<Friend_Receiveap_All>(pack.apiText, typeof(Friend_Receiveap_All), null) as Friend_Receiveap_All;
    }

    /// <summary>
    /// Returns whatever OnFriend_Receiveap_All last stored. Each later parse overwrites it, so
    /// overlapping requests of this kind share one slot.
    /// </summary>
    public APIClass.Friend_Receiveap_All GetFriend_Receiveap_All()
    {
        return mFriend_Receiveap_All;
    }

    /// <summary>
    /// A GET with no parameters whose reply is parsed by OnFriend_Recommend_List. lockButton is
    /// passed straight through to HttpRequestToServer and defaults to true, as in every request
    /// method here.
    /// </summary>
    public void Friend_Recommend_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnFriend_Recommend_List), callback, userData);
        HttpRequestToServer(ACTION_FRIEND_RECOMMEND_LIST, null, RequestType.GET, listenPack, lockButton);
    }

    private void OnFriend_Recommend_List(DataPack pack)
    {
        // Replaces the stored recommend list with the newly parsed one.
        mFriend_Recommend_List = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<Friend_Recommend_List>(pack.apiText, typeof(Friend_Recommend_List), null) as Friend_Recommend_List;
    }

    public APIClass.Friend_Recommend_List GetFriend_Recommend_List()
    {
        return mFriend_Recommend_List;
    }

    /// <summary>
    /// Has the same shape as Friend_Recommend_List but uses its own action and result field, so a
    /// refresh does not overwrite the stored recommend list.
    /// </summary>
    public void Friend_Refresh_Recommend(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnFriend_Refresh_Recommend), callback, userData);
        HttpRequestToServer(ACTION_FRIEND_REFRESH_RECOMMEND, null, RequestType.GET, listenPack, lockButton);
    }

    private void OnFriend_Refresh_Recommend(DataPack pack)
    {
        // Keeps the refresh reply apart from mFriend_Recommend_List.
        mFriend_Refresh_Recommend = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<Friend_Refresh_Recommend>(pack.apiText, typeof(Friend_Refresh_Recommend), null) as Friend_Refresh_Recommend;
    }

    public APIClass.Friend_Refresh_Recommend GetFriend_Refresh_Recommend()
    {
        return mFriend_Refresh_Recommend;
    }

    /// <summary>
    /// Sends the uid in a POST body. The listen pack has no OnReceive handler, so no typed result
    /// is parsed or stored and the caller learns the outcome only through callback.
    /// </summary>
    public void Friend_Reject(string uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(null, callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("uid", uid);
        HttpRequestToServer(ACTION_FRIEND_REJECT, data, RequestType.POST, listenPack, lockButton);
    }

    /// <summary>
    /// Unlike Friend_Reject, this takes no uid and uses GET. Like it, nothing from the reply is
    /// kept.
    /// </summary>
    public void Friend_Reject_All(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(null, callback, userData);
        HttpRequestToServer(ACTION_FRIEND_REJECT_ALL, null, RequestType.GET, listenPack, lockButton);
    }

    /// <summary>
    /// A POST with a single uid key and no handler, so there is no Get… accessor for this action.
    /// </summary>
    public void Friend_Remove(string uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(null, callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("uid", uid);
        HttpRequestToServer(ACTION_FRIEND_REMOVE, data, RequestType.POST, listenPack, lockButton);
    }

    /// <summary>
    /// The nickname goes into the body under the key nickname exactly as given, null or empty
    /// included, and the reply is parsed by OnFriend_Search.
    /// </summary>
    public void Friend_Search(string nickname, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnFriend_Search), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("nickname", nickname);
        HttpRequestToServer(ACTION_FRIEND_SEARCH, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnFriend_Search(DataPack pack)
    {
        // Each search overwrites the previous search result.
        mFriend_Search = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<Friend_Search>(pack.apiText, typeof(Friend_Search), null) as Friend_Search;
    }

    public APIClass.Friend_Search GetFriend_Search()
    {
        return mFriend_Search;
    }

    /// <summary>
    /// All three arguments go into the POST body under their parameter names. allow_10_draw is an
    /// int rather than a bool, and it is added without any range check.
    /// </summary>
    public void Gacha_Draw(string gacha_series_id, string gacha_id, int allow_10_draw, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnGacha_Draw), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("gacha_series_id", gacha_series_id);
        data.Add("gacha_id", gacha_id);
        data.Add("allow_10_draw", allow_10_draw);
        HttpRequestToServer(ACTION_GACHA_DRAW, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnGacha_Draw(DataPack pack)
    {
        // A new draw replaces the previously stored Gacha_Draw, so earlier draw results are no
        // longer reachable through GetGacha_Draw.
        mGacha_Draw = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<Gacha_Draw>(pack.apiText, typeof(Gacha_Draw), null) as Gacha_Draw;
    }

    public APIClass.Gacha_Draw GetGacha_Draw()
    {
        return mGacha_Draw;
    }

    /// <summary>
    /// A parameterless GET whose reply is kept in mGacha_List by OnGacha_List.
    /// </summary>
    public void Gacha_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnGacha_List), callback, userData);
        HttpRequestToServer(ACTION_GACHA_LIST, null, RequestType.GET, listenPack, lockButton);
    }

    private void OnGacha_List(DataPack pack)
    {
        mGacha_List = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<Gacha_List>(pack.apiText, typeof(Gacha_List), null) as Gacha_List;
    }

    public APIClass.Gacha_List GetGacha_List()
    {
        return mGacha_List;
    }

    /// <summary>
    /// Takes no arguments, uses GET and has no handler, so adding a floor returns nothing readable
    /// through this class.
    /// </summary>
    public void House_Add_Floor(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(null, callback, userData);
        HttpRequestToServer(ACTION_HOUSE_ADD_FLOOR, null, RequestType.GET, listenPack, lockButton);
    }

    /// <summary>
    /// Sends furn_id and quantity. quantity is passed unchecked, so zero or negative values reach
    /// HttpRequestToServer as given.
    /// </summary>
    public void House_Buy_Furniture(string furn_id, int quantity, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Buy_Furniture), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("furn_id", furn_id);
        data.Add("quantity", quantity);
        HttpRequestToServer(ACTION_HOUSE_BUY_FURNITURE, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnHouse_Buy_Furniture(DataPack pack)
    {
        // Holds the purchase reply separately from the result of House_Buy_Furniture_Result.
        mHouse_Buy_Furniture = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Buy_Furniture>(pack.apiText, typeof(House_Buy_Furniture), null) as House_Buy_Furniture;
    }

    public APIClass.House_Buy_Furniture GetHouse_Buy_Furniture()
    {
        return mHouse_Buy_Furniture;
    }

    /// <summary>
    /// Queries a purchase result by the gameorder string. Its reply goes into a field separate from
    /// House_Buy_Furniture's, so both can be read side by side.
    /// </summary>
    public void House_Buy_Furniture_Result(string gameorder, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Buy_Furniture_Result), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("gameorder", gameorder);
        HttpRequestToServer(ACTION_HOUSE_BUY_FURNITURE_RESULT, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnHouse_Buy_Furniture_Result(DataPack pack)
    {
        mHouse_Buy_Furniture_Result = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Buy_Furniture_Result>(pack.apiText, typeof(House_Buy_Furniture_Result), null) as House_Buy_Furniture_Result;
    }

    public APIClass.House_Buy_Furniture_Result GetHouse_Buy_Furniture_Result()
    {
        return mHouse_Buy_Furniture_Result;
    }

    /// <summary>
    /// Posts four fields. is_new_record is added as a bool and game_type and game_score as ints,
    /// not converted to strings the way floor is in the placement calls.
    /// </summary>
    public void House_Game_Result(string unit_id, int game_type, int game_score, bool is_new_record, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Game_Result), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("unit_id", unit_id);
        data.Add("game_type", game_type);
        data.Add("game_score", game_score);
        data.Add("is_new_record", is_new_record);
        HttpRequestToServer(ACTION_HOUSE_GAME_RESULT, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnHouse_Game_Result(DataPack pack)
    {
        mHouse_Game_Result = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Game_Result>(pack.apiText, typeof(House_Game_Result), null) as House_Game_Result;
    }

    public APIClass.House_Game_Result GetHouse_Game_Result()
    {
        return mHouse_Game_Result;
    }

    /// <summary>
    /// Sends only game_type; House_Game_Result sends game_type again along with the score.
    /// </summary>
    public void House_Game_Start(int game_type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Game_Start), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("game_type", game_type);
        HttpRequestToServer(ACTION_HOUSE_GAME_START, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnHouse_Game_Start(DataPack pack)
    {
        mHouse_Game_Start = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Game_Start>(pack.apiText, typeof(House_Game_Start), null) as House_Game_Start;
    }

    public APIClass.House_Game_Start GetHouse_Game_Start()
    {
        return mHouse_Game_Start;
    }

    /// <summary>
    /// A parameterless GET; the reply is kept by OnHouse_Get_All_Resource until the next one
    /// arrives.
    /// </summary>
    public void House_Get_All_Resource(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Get_All_Resource), callback, userData);
        HttpRequestToServer(ACTION_HOUSE_GET_ALL_RESOURCE, null, RequestType.GET, listenPack, lockButton);
    }

    private void OnHouse_Get_All_Resource(DataPack pack)
    {
        mHouse_Get_All_Resource = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Get_All_Resource>(pack.apiText, typeof(House_Get_All_Resource), null) as House_Get_All_Resource;
    }

    public APIClass.House_Get_All_Resource GetHouse_Get_All_Resource()
    {
        return mHouse_Get_All_Resource;
    }

    /// <summary>
    /// A parameterless GET for the house friend data, stored in mHouse_Get_Friends.
    /// </summary>
    public void House_Get_Friends(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Get_Friends), callback, userData);
        HttpRequestToServer(ACTION_HOUSE_GET_FRIENDS, null, RequestType.GET, listenPack, lockButton);
    }

    private void OnHouse_Get_Friends(DataPack pack)
    {
        mHouse_Get_Friends = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Get_Friends>(pack.apiText, typeof(House_Get_Friends), null) as House_Get_Friends;
    }

    public APIClass.House_Get_Friends GetHouse_Get_Friends()
    {
        return mHouse_Get_Friends;
    }

    /// <summary>
    /// A parameterless GET whose reply is kept in mHouse_Get_Furniture_Purchase_Items.
    /// </summary>
    public void House_Get_Furniture_Purchase_Items(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Get_Furniture_Purchase_Items), callback, userData);
        HttpRequestToServer(ACTION_HOUSE_GET_FURNITURE_PURCHASE_ITEMS, null, RequestType.GET, listenPack, lockButton);
    }

    private void OnHouse_Get_Furniture_Purchase_Items(DataPack pack)
    {
        mHouse_Get_Furniture_Purchase_Items = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Get_Furniture_Purchase_Items>(pack.apiText, typeof(House_Get_Furniture_Purchase_Items), null) as House_Get_Furniture_Purchase_Items;
    }

    public APIClass.House_Get_Furniture_Purchase_Items GetHouse_Get_Furniture_Purchase_Items()
    {
        return mHouse_Get_Furniture_Purchase_Items;
    }

    /// <summary>
    /// Asks for one furniture resource by a string id in a POST body, unlike the player and unit
    /// resource fetches, which use target_player_uid or unit_id.
    /// </summary>
    public void House_Get_Furniture_Resource(string id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Get_Furniture_Resource), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("id", id);
        HttpRequestToServer(ACTION_HOUSE_GET_FURNITURE_RESOURCE, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnHouse_Get_Furniture_Resource(DataPack pack)
    {
        mHouse_Get_Furniture_Resource = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Get_Furniture_Resource>(pack.apiText, typeof(House_Get_Furniture_Resource), null) as House_Get_Furniture_Resource;
    }

    public APIClass.House_Get_Furniture_Resource GetHouse_Get_Furniture_Resource()
    {
        return mHouse_Get_Furniture_Resource;
    }

    /// <summary>
    /// A parameterless GET whose reply is stored in mHouse_Get_Idle_Furniture.
    /// </summary>
    public void House_Get_Idle_Furniture(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Get_Idle_Furniture), callback, userData);
        HttpRequestToServer(ACTION_HOUSE_GET_IDLE_FURNITURE, null, RequestType.GET, listenPack, lockButton);
    }

    private void OnHouse_Get_Idle_Furniture(DataPack pack)
    {
        mHouse_Get_Idle_Furniture = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Get_Idle_Furniture>(pack.apiText, typeof(House_Get_Idle_Furniture), null) as House_Get_Idle_Furniture;
    }

    public APIClass.House_Get_Idle_Furniture GetHouse_Get_Idle_Furniture()
    {
        return mHouse_Get_Idle_Furniture;
    }

    /// <summary>
    /// A parameterless GET for the player's own house. The player house request below takes a
    /// target uid and stores its reply in a different field.
    /// </summary>
    public void House_Get_Me_House(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Get_Me_House), callback, userData);
        HttpRequestToServer(ACTION_HOUSE_GET_ME_HOUSE, null, RequestType.GET, listenPack, lockButton);
    }

    private void OnHouse_Get_Me_House(DataPack pack)
    {
        mHouse_Get_Me_House = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Get_Me_House>(pack.apiText, typeof(House_Get_Me_House), null) as House_Get_Me_House;
    }

    public APIClass.House_Get_Me_House GetHouse_Get_Me_House()
    {
        return mHouse_Get_Me_House;
    }

    /// <summary>
    /// Sends target_player_uid. House_Get_Player_Resource and House_Give_Like use the same key, but
    /// each stores its reply in its own field.
    /// </summary>
    public void House_Get_Player_House(string target_player_uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Get_Player_House), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("target_player_uid", target_player_uid);
        HttpRequestToServer(ACTION_HOUSE_GET_PLAYER_HOUSE, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnHouse_Get_Player_House(DataPack pack)
    {
        mHouse_Get_Player_House = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Get_Player_House>(pack.apiText, typeof(House_Get_Player_House), null) as House_Get_Player_House;
    }

    public APIClass.House_Get_Player_House GetHouse_Get_Player_House()
    {
        return mHouse_Get_Player_House;
    }

    public void House_Get_Player_Resource(string target_player_uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Get_Player_Resource), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("target_player_uid", target_player_uid);
        HttpRequestToServer(ACTION_HOUSE_GET_PLAYER_RESOURCE, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnHouse_Get_Player_Resource(DataPack pack)
    {
        mHouse_Get_Player_Resource = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Get_Player_Resource>(pack.apiText, typeof(House_Get_Player_Resource), null) as House_Get_Player_Resource;
    }

    public APIClass.House_Get_Player_Resource GetHouse_Get_Player_Resource()
    {
        return mHouse_Get_Player_Resource;
    }

    /// <summary>
    /// unit_id is an int here but a string in House_Game_Result, House_Interact_Unit and
    /// House_Remove_Unit. The value is added to the dictionary with whichever type the method
    /// takes.
    /// </summary>
    public void House_Get_Unit_Resource(int unit_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Get_Unit_Resource), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("unit_id", unit_id);
        HttpRequestToServer(ACTION_HOUSE_GET_UNIT_RESOURCE, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnHouse_Get_Unit_Resource(DataPack pack)
    {
        mHouse_Get_Unit_Resource = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Get_Unit_Resource>(pack.apiText, typeof(House_Get_Unit_Resource), null) as House_Get_Unit_Resource;
    }

    public APIClass.House_Get_Unit_Resource GetHouse_Get_Unit_Resource()
    {
        return mHouse_Get_Unit_Resource;
    }

    /// <summary>
    /// POSTs the target uid and keeps the parsed House_Give_Like reply.
    /// </summary>
    public void House_Give_Like(string target_player_uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Give_Like), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("target_player_uid", target_player_uid);
        HttpRequestToServer(ACTION_HOUSE_GIVE_LIKE, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnHouse_Give_Like(DataPack pack)
    {
        mHouse_Give_Like = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Give_Like>(pack.apiText, typeof(House_Give_Like), null) as House_Give_Like;
    }

    public APIClass.House_Give_Like GetHouse_Give_Like()
    {
        return mHouse_Give_Like;
    }

    /// <summary>
    /// callback comes first here, before unit_id, game_type and game_score. In the other request
    /// methods it follows the action's own arguments, so positional callers must keep this order.
    /// </summary>
    public void House_Interact_Unit(OnCallback callback, string unit_id, int game_type, int game_score, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Interact_Unit), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("unit_id", unit_id);
        data.Add("game_type", game_type);
        data.Add("game_score", game_score);
        HttpRequestToServer(ACTION_HOUSE_INTERACT_UNIT, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnHouse_Interact_Unit(DataPack pack)
    {
        mHouse_Interact_Unit = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Interact_Unit>(pack.apiText, typeof(House_Interact_Unit), null) as House_Interact_Unit;
    }

    public APIClass.House_Interact_Unit GetHouse_Interact_Unit()
    {
        return mHouse_Interact_Unit;
    }

    /// <summary>
    /// Builds furniture_info_list with one dictionary per piece. Each holds id, the origin's x and
    /// y, CurrentDirection cast to int, and parent_id, with "0" when ParentID is null or empty.
    /// Example: an unstacked piece at origin (3,1) with direction value 2 becomes {id, x:3, y:1,
    /// direction:2, parent_id:"0"}. Every element needs a non-null origin, since its x is read
    /// unguarded. An empty array sends an empty list.
    /// </summary>
    public void House_Place_Furniture(int floor, Room.Furniture[] furnitures, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Place_Furniture), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();

        var _furniture = new List<Dictionary<string, object>>();
        foreach (var furn in furnitures)
        {
            var dataFurn = new Dictionary<string, object>();
            dataFurn.Add("id", furn.ID);
            dataFurn.Add("x", furn.origin.x);
            dataFurn.Add("y", furn.origin.y);
            dataFurn.Add("direction", (int)furn.CurrentDirection);
            // "0" stands for no parent, matching Sorter, which only lifts pieces whose ParentID is
            // non-empty.
            dataFurn.Add("parent_id", string.IsNullOrEmpty(furn.ParentID) ? "0" : furn.ParentID);

            _furniture.Add(dataFurn);
        }

        data.Add("furniture_info_list", _furniture.ToArray());
        // floor is converted to a string here, as in House_Place_Unit, while
        // House_Remove_Furniture already takes it as a string.
        data.Add("floor", floor.ToString());
        HttpRequestToServer(ACTION_HOUSE_PLACE_FURNITURE, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnHouse_Place_Furniture(DataPack pack)
    {
        mHouse_Place_Furniture = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Place_Furniture>(pack.apiText, typeof(House_Place_Furniture), null) as House_Place_Furniture;
    }

    public APIClass.House_Place_Furniture GetHouse_Place_Furniture()
    {
        return mHouse_Place_Furniture;
    }

    /// <summary>
    /// Sends the whole unit id array under unit_id_list, together with the floor as a string.
    /// </summary>
    public void House_Place_Unit(string[] unit_id_list, int floor, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Place_Unit), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("unit_id_list", unit_id_list);
        data.Add("floor", floor.ToString());
        HttpRequestToServer(ACTION_HOUSE_PLACE_UNIT, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnHouse_Place_Unit(DataPack pack)
    {
        mHouse_Place_Unit = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Place_Unit>(pack.apiText, typeof(House_Place_Unit), null) as House_Place_Unit;
    }

    public APIClass.House_Place_Unit GetHouse_Place_Unit()
    {
        return mHouse_Place_Unit;
    }

    /// <summary>
    /// Sends the string id array under furniture_id_list, and the floor string exactly as passed.
    /// </summary>
    public void House_Remove_Furniture(string[] ids, string floor, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnHouse_Remove_Furniture), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("furniture_id_list", ids);
        data.Add("floor", floor);
        HttpRequestToServer(ACTION_HOUSE_REMOVE_FURNITURE, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnHouse_Remove_Furniture(DataPack pack)
    {
        mHouse_Remove_Furniture = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<House_Remove_Furniture>(pack.apiText, typeof(House_Remove_Furniture), null) as House_Remove_Furniture;
    }

    public APIClass.House_Remove_Furniture GetHouse_Remove_Furniture()
    {
        return mHouse_Remove_Furniture;
    }

    /// <summary>
    /// Removes one unit by its string id via POST. No handler is given, so no result is stored.
    /// </summary>
    public void House_Remove_Unit(string unit_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(null, callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("unit_id", unit_id);
        HttpRequestToServer(ACTION_HOUSE_REMOVE_UNIT, data, RequestType.POST, listenPack, lockButton);
    }

    /// <summary>
    /// platform_id and token_9s are read from this singleton's PlatformID and Token at call time,
    /// not taken as parameters, so they are sent as they stand when Login is called.
    /// </summary>
    public void Login(string server_number, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnLogin), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("platform_id", MonoBehaviourSingleton<GameAPI>.Instance.PlatformID);
        data.Add("server_number", server_number);
        data.Add("token_9s", MonoBehaviourSingleton<GameAPI>.Instance.Token);
        // token_push carries GameManager's Firebase token when ElneRo.Utility.StringCheck accepts
        // it, and the string "0" otherwise.
        data.Add("token_push", ElneRo.Utility.StringCheck(MonoBehaviourSingleton<GameManager>.Instance.FirebaseToken) ? MonoBehaviourSingleton<GameManager>.Instance.FirebaseToken : "0");
        HttpRequestToServer(ACTION_LOGIN, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnLogin(DataPack pack)
    {
        // Stores the parsed Login reply; a later login overwrites it.
        mLogin = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<Login>(pack.apiText, typeof(Login), null) as Login;
    }

    public APIClass.Login GetLogin()
    {
        return mLogin;
    }

    /// <summary>
    /// Deletes several mails at once: the whole int array goes under mail_id, the same key
    /// Mail_Detail uses for a single int.
    /// </summary>
    public void Mail_Delete(int[] mail_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnMail_Delete), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("mail_id", mail_id);
        HttpRequestToServer(ACTION_MAIL_DELETE, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnMail_Delete(DataPack pack)
    {
        mMail_Delete = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<Mail_Delete>(pack.apiText, typeof(Mail_Delete), null) as Mail_Delete;
    }

    public APIClass.Mail_Delete GetMail_Delete()
    {
        return mMail_Delete;
    }

    /// <summary>
    /// Sends a single mail id as an int under mail_id, and the reply lands in mMail_Detail.
    /// </summary>
    public void Mail_Detail(int mail_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnMail_Detail), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("mail_id", mail_id);
        HttpRequestToServer(ACTION_MAIL_DETAIL, data, RequestType.POST, listenPack, lockButton);
    }

    private void OnMail_Detail(DataPack pack)
    {
        mMail_Detail = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<Mail_Detail>(pack.apiText, typeof(Mail_Detail), null) as Mail_Detail;
    }

    public APIClass.Mail_Detail GetMail_Detail()
    {
        return mMail_Detail;
    }

    /// <summary>
    /// A parameterless GET; OnMail_List keeps the latest mail list.
    /// </summary>
    public void Mail_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnMail_List), callback, userData);
        HttpRequestToServer(ACTION_MAIL_LIST, null, RequestType.GET, listenPack, lockButton);
    }

    private void OnMail_List(DataPack pack)
    {
        mMail_List = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<Mail_List>(pack.apiText, typeof(Mail_List), null) as Mail_List;
    }

    public APIClass.Mail_List GetMail_List()
    {
        return mMail_List;
    }

    /// <summary>
    /// Uses the same body as Mail_Delete, an int array under mail_id, but with the receive action.
    /// Its reply is parsed by OnMail_Receive.
    /// </summary>
    public void Mail_Receive(int[] mail_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listenPack = createListenPack(new OnReceive(OnMail_Receive), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("mail_id", mail_id);
        HttpRequestToServer(ACTION_MAIL_RECEIVE, data, RequestType.POST, listenPack, lockButton);
    }
}
