namespace AppCore.ViewModels.Feedback
{
    /// <summary>Results of the guest feedback's submit command: the field to fix (None when sent).</summary>
    public enum GuestFeedbackFocusOptions
    {
        None = 0,
        FullnameFocus = 1,
        EmailFocus = 2,
        FeedbackFocus = 3
    }
}
