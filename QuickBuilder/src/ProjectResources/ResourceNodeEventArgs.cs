/*
 * Carries event data for resource nodes: why the event fired and an untyped payload. Both values
 * are fixed in the constructor and exposed read-only.
 */
using System;

namespace QuickBuilder.ProjectResources
{
    [Serializable]
    public class ResourceNodeEventArgs : EventArgs
    {
        public enum ResourceNodeEventReasonEnum
        {
            resourceNodeDeleting,
            nodeCollectionChanged,
            updateFNCalled
        };
        readonly ResourceNodeEventReasonEnum reason;
        public ResourceNodeEventReasonEnum Reason
        {
            get { return reason; }
        }
        /// <summary>
        /// Info is typed as object, so receivers must cast it according to Reason.
        /// </summary>
        readonly object info;
        public object Info
        {
            get { return info; }
        }

        public ResourceNodeEventArgs(ResourceNodeEventReasonEnum reason, object info)
        {
            this.reason = reason;
            this.info = info;
        }
    }
}
