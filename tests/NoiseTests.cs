/*
 * Pins down the Noise text checks with sample strings, each expected to be accepted or rejected.
 */
using Xunit;

public class NoiseTests
{
    [Fact]
    public void WatermarkByDistanceStretchAndFragment()
    {
        Assert.True(Noise.IsWatermark("Activate Windovvs"));
        Assert.True(Noise.IsWatermark("Go to Settings to activ"));
        Assert.True(Noise.IsWatermark("ndows"));
        Assert.False(Noise.IsWatermark("wine"));
        Assert.False(Noise.IsWatermark("Where have you been?"));
    }

    [Fact]
    public void SystemUiAndJunk()
    {
        Assert.True(Noise.IsSystemUi("Pin to taskbar"));
        Assert.False(Noise.IsSystemUi("Recycle"));
        // IsJunk is true both for Task Manager and for the watermark text, and false for a game
        // line.
        Assert.True(Noise.IsJunk("Task Manager"));
        Assert.True(Noise.IsJunk("Activate Windows"));
        Assert.False(Noise.IsJunk("Hurry, the gates are closing!"));
    }
}
