using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;

namespace BatchActions
{
    public enum BatchActionCategory
    {
        Tools
    }

    public enum BatchActionResultStatus
    {
        NotProcessed,
        Completed
    }

    /// <summary>
    /// What the program hands to a batch action besides the entry.
    /// </summary>
    public class BatchActionContext
    {
    }

    public class BatchActionResult
    {
        public System.Guid ConnectionId { get; set; }

        public BatchActionResultStatus Status { get; set; }
    }

    /// <summary>
    /// An action that the program runs on each selected entry it applies to.
    /// </summary>
    public abstract class BatchActionBase
    {
        protected IImage big_icon;

        protected IImage small_icon;

        public abstract BatchActionCategory Category { get; }

        public abstract string DisplayName { get; }

        public abstract BatchActionResult Execute(Connection connection, BatchActionContext context);

        public abstract bool IsApplicableTo(Connection connection, BatchActionContext context);
    }
}
