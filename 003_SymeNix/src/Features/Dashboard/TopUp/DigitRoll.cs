namespace SymeNix.Features.Dashboard.TopUp
{
    /// <summary>Single rolls only the digits that change; Multiple rolls every digit.</summary>
    public enum DigitRollType
    {
        Single,
        Multiple
    }

    public enum DigitRollDirection
    {
        Up,
        Down
    }
}
