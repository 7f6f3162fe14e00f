namespace AppCore.Domain.Enums
{
    /// <summary>
    /// Result codes of commands that failed validation (the view focuses the field named).
    /// </summary>
    public static class ErrorCode
    {
        public const int InValidated_EMailAddress = 1001;
        public const int InValidated_PhoneNumber = 1004;
    }
}
