using System;

namespace Compass.SpeedLimit.Droid.Utilities
{
    public static class MemoryManagerUtils
    {
        /// <summary>
        /// Collects the garbage, waiting for the finalizers when asked
        /// </summary>
        public static void InvokeGCCollect(bool waitForFinalizers = false)
        {
            GC.Collect();
            // Waiting blocks the calling thread until every pending finalizer has run.
            if (waitForFinalizers)
            {
                GC.WaitForPendingFinalizers();
            }
        }
    }
}
