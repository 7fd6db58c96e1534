using System.Threading.Tasks;

namespace VELVAVIK.Framework.Threading
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Reports the task's faults to VELVAVIKTaskFactory.Instance.Error.
        /// </summary>
        public static Task ObserveErrors(this Task task)
        {
            VELVAVIKTaskFactory.Instance.ObserveErrors(task);
            return task;
        }
    }
}
