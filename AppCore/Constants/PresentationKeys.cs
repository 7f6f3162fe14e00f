namespace AppCore.Constants
{
    /// <summary>
    /// Keys of a view-model request's presentation values that tell the presenter how to show the
    /// screen.
    /// </summary>
    public static class PresentationKeys
    {
        /// <summary>Close any modal and clear the history before showing the screen.</summary>
        public const string ClearStack = "__CLEAR_STACK__";

        /// <summary>Go back to the screen if it is in the history, else replace the top screen.</summary>
        public const string InPlace = "__IN_PLACE__";

        /// <summary>Go back (through the modal flow, then the main history) to the screen of this view model.</summary>
        public const string NavigateBackClearStack = "_NAVIGATE_BACK_CLEAR_STACK_";

        /// <summary>Close the modal flow (no screen is shown).</summary>
        public const string ClearModalStack = "__CLEAR_MODAL_STACK__";

        /// <summary>Close the modal flow, then show the screen on the main history.</summary>
        public const string ClearModalStackAndContinue = "_CLEAR_MODAL_STACK_AND_CONTINUE_";

        /// <summary>Show the screen as the first of a new modal flow.</summary>
        public const string StartModalStack = "__START_MODAL_STACK__";
    }
}
