using UnityEngine;
using Xunit;

public class EngineTests
{
    [Fact]
    public void TimerCoroutineRunsOverFramesToItsMaximum()
    {
        Engine.Reset();
        Timer timer = new GameObject("Timer").AddComponent<Timer>();
        timer.timerSet(1f);
        timer.timerStart();
        Engine.RunFrames(10);
        Assert.InRange(timer.curTime, 0.45f, 0.55f);
        Engine.RunFrames(20);
        Assert.Equal(1f, timer.curTime);
    }
}
