namespace AppCore.ViewModels.Feedback
{
    /// <summary>Results of the signed-in user's feedback submit command: the field to fix (None when sent).</summary>
    public enum UserFeedbackFocusOptions
    {
        None = 0,
        FeedbackFocus = 1
    }
}
