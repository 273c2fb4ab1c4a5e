namespace TaldeTec
{
    /// <summary>
    /// The colours a highlighted field can be shown in.
    /// </summary>
    public enum ColorEnum
    {
        YELLOW
    }
}
