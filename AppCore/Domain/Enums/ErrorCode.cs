namespace AppCore.Domain.Enums
{
    /// <summary>
    /// Result codes of commands that failed validation; a view compares them with the int result
    /// its focus action receives.
    /// </summary>
    public static class ErrorCode
    {
        public const int None = 0;
        public const int InValidated_EMailAddress = 1001;
        public const int InValidated_Password = 1002;
        public const int InValidated_Name = 1003;
        public const int InValidated_PhoneNumber = 1004;
        public const int Api_Error = 1100;
    }
}
