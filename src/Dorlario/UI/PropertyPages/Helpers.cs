using Ixvovia.Control;

namespace Dorlario.UI.PropertyPages
{
    /// <summary>
    /// Shared state of the property pages.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Forgets the control labels handed out so far, so a page that is built again can take
        /// its labels anew; IDs go on counting and are never reused.
        /// </summary>
        public static void Reset()
        {
            ControlManager.Instance.Reset();
        }
    }
}
