namespace AppCore.ViewModels.Feedback
{
    /// <summary>
    /// Results of the signed-in user's feedback submit command: the field to fix (0 when sent).
    /// </summary>
    public enum UserFeedbackFocusOptions
    {
        FeedbackFocus = 1
    }
}
