/*
 * Holds frames as an array for serialization. The list constructor copies the list's frame
 * references into a new array, and the parameterless constructor leaves Frames null.
 */
using System;
using Weltalor.Replaying;
using System.Collections.Generic;

namespace Weltalor.SavingLoading
{
    [Serializable]
    public class SLReplayingInfo
    {
        public Frame[] Frames;

        public SLReplayingInfo(List<Frame> frames)
        {
            Frames = frames.ToArray();
        }

        public SLReplayingInfo()
        {

        }
    }
}
