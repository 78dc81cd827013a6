namespace ElneRo
{
    /// <summary>
    /// A board that is set up with its data when it is shown.
    /// </summary>
    public interface IInitial
    {
        void Initial(params object[] data);
    }
}
