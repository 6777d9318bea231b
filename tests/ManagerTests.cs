using UnityEngine;
using Xunit;

// The scene, time and input are the engine's, one for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ManagerTests
{
    [Fact]
    public void TunnelingSlowdownEasesTimeDownAndRemovingItRestoresIt()
    {
        Program.BuildScene();
        Program.Play("1");
        TimeManager.m_TimeManagerInstance.CreateTimeChangeEvent(1.0f, 0.15f, 0.3f, 0.0f, TimeChangeEventType.TUNNELING_SLOWDOWN_EVENT, false, true);

        Program.Play("5");
        Assert.InRange(Time.timeScale, 0.16f, 0.99f);
        Program.Play("100");
        Assert.Equal(0.15f, Time.timeScale, 3);

        Assert.True(TimeManager.m_TimeManagerInstance.RemoveEventWithID(TimeChangeEventType.TUNNELING_SLOWDOWN_EVENT));
        Program.Play("1");
        Assert.Equal(1.0f, Time.timeScale);
    }
}
