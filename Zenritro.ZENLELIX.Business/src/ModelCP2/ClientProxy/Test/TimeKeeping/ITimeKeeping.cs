/*
 * Holds separate time keepers for the whole test, the current testlet and the current task. It has
 * start and stop calls and raises a TimerTick event while running.
 */
using System;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Data;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.TimeKeeping
{
    public interface ITimeKeeping
    {
        ITimeKeeper CurrentTestTimeKeeper { get; }
        ITimeKeeper CurrentTestletTimeKeeper { get; }
        ITimeKeeper CurrentTestTaskTimeKeeper { get; }

        void StartTimeKeeping();
        event EventHandler TimerTick;
        void StopTimeKeeping();
    }
}
