/*
 * Final feedback step shared by the guest and signed-in forms. Init stores target, category and
 * context from the earlier steps. The submit command first asks the subclass to validate. A
 * nonzero result is returned at once and nothing is sent. Otherwise it builds a
 * FeedbackSubmission, attaches an order for the Specific context and appends device data. The
 * subclass's Fill then adds name and e-mail. Finally the submission is sent and the thank-you
 * screen is shown.
 */
using System.Linq;
using System.Threading.Tasks;
using AppCore.Services;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Feedback
{
    /// <summary>
    /// Feedback, last step: the message (and, for a guest, name and e-mail) sent to the server.
    /// </summary>
    public abstract class FeedbackSubmissionBase : ViewModelBase
    {
        /// <summary>
        /// These four fields are set only through Init, with the values passed along by
        /// FeedbackContextViewModel.
        /// </summary>
        private string _target;
        private string _category;
        private string _context;
        private string _feedback;

        protected FeedbackSubmissionBase() => SubmitFeedbackCommand = CreateCommand(SubmitAsync);

        public string Feedback
        {
            get { return _feedback; }
            set { SetProperty(ref _feedback, value); }
        }
        public string Target => _target;
        public string Category => _category;
        public string Context => _context;
        public IMvxCommand SubmitFeedbackCommand { get; }

        public void Init(string target, string category, string context)
        {
            _target = target;
            _category = category;
            _context = context;
        }

        protected abstract int Validate();
        protected abstract void Fill(FeedbackSubmission submission);

        private async Task<int> SubmitAsync()
        {
            // Validate runs before anything else. Both subclasses reject a blank Feedback here, so
            // the Trim below sees a non-empty string.
            var invalid = Validate();
            if (invalid != 0)
            {
                return invalid;
            }

            var submission = new FeedbackSubmission
            {
                Target = _target,
                Category = _category,
                Context = _context,
                Text = Feedback.Trim()
            };

            // This fallback order applies: the stored last order first. Only a signed-in user with
            // neither a last order nor a guest order id costs a server call, and that call takes
            // the most recent order by TimePlaced. With only a guest order id, OrderId gets that
            // id and RestaurantId stays null.
            if (_context == "Specific")
            {
                var order = StateManager?.LastOrder;
                if (order == null && StateManager?.LastGuestOrderId == null && IsUserLoggedIn)
                {
                    order = (await ApiClient.GetRecentOrdersAsync()).OrderByDescending(recent => recent.TimePlaced).FirstOrDefault();
                }
                submission.OrderId = order?.Id ?? StateManager?.LastGuestOrderId;
                submission.RestaurantId = order?.RestaurantId;
            }

            var device = TryResolve<IFeedbackDataProvider>()?.GetData();
            if (device != null && device.Any())
            {
                // Device data is appended after a blank line, one "key: value" line per pair. For
                // example, a single pair Os/X turns "Hi" into "Hi\n\nOs: X".
                submission.Text += "\n\n" + string.Join("\n", device.Select(pair => pair.Key + ": " + pair.Value));
            }

            // Fill runs after the text and order are set, so subclasses only add identity fields.
            Fill(submission);
            await ApiClient.SubmitFeedbackAsync(submission);
            ShowViewModel<FeedbackSubmittedViewModel>();
            return CommandSucceeded;
        }
    }
}
