using System;

namespace AppCore.Data.Entities
{
    /// <summary>
    /// A message shown to the user; AfterCloseAction runs with Id when the user closes it.
    /// </summary>
    public class UserMessagePayload
    {
        public UserMessagePayload()
        {
        }

        public UserMessagePayload(string message, Action<int> afterCloseAction = null, int id = 0)
        {
            Message = message;
            AfterCloseAction = afterCloseAction;
            Id = id;
        }

        public int Id { get; set; }
        public string Message { get; set; }
        public Action<int> AfterCloseAction { get; set; }
    }
}
