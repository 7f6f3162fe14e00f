/*
 * Signed-in variant of the feedback form: only the message is checked, and name and e-mail are
 * read from CurrentUser when the base class asks Fill for them.
 */
using OloApiClient.Entities;

namespace AppCore.ViewModels.Feedback
{
    /// <summary>
    /// The signed-in user's feedback: the message (name and e-mail come from the account).
    /// </summary>
    public class UserFeedbackSubmissionViewModel : FeedbackSubmissionBase
    {
        /// <summary>
        /// Null when no user is signed in; otherwise the first and last name joined by one space.
        /// </summary>
        public string FullName => CurrentUser == null ? null : CurrentUser.FirstName + " " + CurrentUser.LastName;
        public string EmailAddress => CurrentUser?.EmailAddress;

        protected override int Validate()
        {
            if (string.IsNullOrWhiteSpace(Feedback))
            {
                return Fail("Feedback_MessageRequired", (int)UserFeedbackFocusOptions.FeedbackFocus);
            }

            return 0;
        }

        protected override void Fill(FeedbackSubmission submission)
        {
            submission.FullName = FullName;
            submission.EmailAddress = EmailAddress;
        }
    }
}
