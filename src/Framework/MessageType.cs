namespace ElneRo
{
    /// <summary>
    /// Kind of the common message window (Popup_CommonMessage): which buttons it shows and what they do.
    /// </summary>
    public enum MessageType
    {
        Confirm,
        Custom,
        ExitGame,
        ExitGameplay,
        AssetUpdate,
        Update,
        RestartGame,
        RetryApi,
        BackPanel,
        GotoBuyQuartz,
        GotoBuyGold,
        GotoGameLobby,
        GotoGuild,
        PurchaseFurniture,
        PurchaseFloor,
    }
}
