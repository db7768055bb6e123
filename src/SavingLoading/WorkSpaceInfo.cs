/*
 * Serializable holder that joins a Form1Info and a ReplayingInfo into one workspace object.
 */
using System;

namespace Weltalor.SavingLoading
{
    [Serializable]
    public class WorkSpaceInfo
    {
        public SLForm1Info Form1Info;
        public SLReplayingInfo ReplayingInfo;

        public WorkSpaceInfo()
        {
        }
    }
}
