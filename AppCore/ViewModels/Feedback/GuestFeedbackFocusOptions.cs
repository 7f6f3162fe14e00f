namespace AppCore.ViewModels.Feedback
{
    /// <summary>
    /// Results of the guest feedback's submit command: the field to fix (0 when sent).
    /// </summary>
    public enum GuestFeedbackFocusOptions
    {
        FullnameFocus = 1,
        EmailFocus = 2,
        FeedbackFocus = 3
    }
}
