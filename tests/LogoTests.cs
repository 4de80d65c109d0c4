using Xunit;

public class LogoTests
{
    [Fact] // Fades in 0.5 s, holds 1.2 s, fades out 0.5 s, then level 1 loads.
    public void logo_fades_then_loads_level_1()
    {
        var play = new Play();
        Assert.Contains(" level=0 ", play.run("run 60"));
        Assert.Contains(" level=1 ", play.run("run 90"));
    }
}
