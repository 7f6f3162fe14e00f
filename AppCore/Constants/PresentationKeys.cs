namespace AppCore.Constants
{
    /// <summary>
    /// Keys of a view-model request's presentation values that tell the presenter how to show the screen.
    /// </summary>
    public static class PresentationKeys
    {
        public const string ClearStack = "__CLEAR_STACK__";
        public const string NavigateBackClearStack = "_NAVIGATE_BACK_CLEAR_STACK_";
        public const string ClearModalStack = "__CLEAR_MODAL_STACK__";
    }
}
