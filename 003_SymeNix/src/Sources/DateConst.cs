namespace SymeNix.Sources
{
    public static class DateConst
    {
        /// <summary>The date of birth format, as typed and shown.</summary>
        public const string PatternFormat = "dd/MM/yyyy";
    }
}
