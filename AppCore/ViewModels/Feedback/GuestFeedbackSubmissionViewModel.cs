/*
 * Guest variant of the feedback form. It adds bindable name and e-mail fields, checks them
 * together with the message in form order, and copies the trimmed name and e-mail into the
 * submission that the base class builds.
 */
using OloApiClient.Entities;

namespace AppCore.ViewModels.Feedback
{
    /// <summary>
    /// A guest's feedback: full name, e-mail and message.
    /// </summary>
    public class GuestFeedbackSubmissionViewModel : FeedbackSubmissionBase
    {
        private string _fullName;
        private string _emailAddress;
        public string FullName
        {
            get { return _fullName; }
            set { SetProperty(ref _fullName, value); }
        }
        public string EmailAddress
        {
            get { return _emailAddress; }
            set { SetProperty(ref _emailAddress, value); }
        }

        protected override int Validate()
        {
            // Checks stop at the first failure, so only one message shows and the returned code
            // names the field to focus: name, then e-mail, then message.
            if (string.IsNullOrWhiteSpace(FullName))
            {
                return Fail("Feedback_NameRequired", (int)GuestFeedbackFocusOptions.FullnameFocus);
            }

            if (!IsEmail(EmailAddress))
            {
                return Fail("Feedback_EmailRequired", (int)GuestFeedbackFocusOptions.EmailFocus);
            }

            if (string.IsNullOrWhiteSpace(Feedback))
            {
                return Fail("Feedback_MessageRequired", (int)GuestFeedbackFocusOptions.FeedbackFocus);
            }

            return 0;
        }

        protected override void Fill(FeedbackSubmission submission)
        {
            // Fill runs only after Validate returned 0, so FullName is not blank when it is
            // trimmed here.
            submission.FullName = FullName.Trim();
            submission.EmailAddress = EmailAddress.Trim();
        }
    }
}
