namespace AppCore.Converters
{
    /// <summary>
    /// Where a step of a delivery's tracker stands.
    /// </summary>
    public enum DispatchStepState
    {
        Inactive,
        Current,
        Completed,
        Cancelled
    }
}
