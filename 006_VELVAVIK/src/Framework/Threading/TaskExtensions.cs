using System.Threading.Tasks;

namespace VELVAVIK.Framework.Threading
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Meldet Fehler der Task an VELVAVIKTaskFactory.Instance.Error.
        /// </summary>
        public static Task ObserveErrors(this Task task)
        {
            VELVAVIKTaskFactory.Instance.ObserveErrors(task);
            return task;
        }
    }
}
