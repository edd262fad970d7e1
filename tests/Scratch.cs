using Xunit;
using Xunit.Abstractions;
public class Scratch
{
    private readonly ITestOutputHelper o;
    public Scratch(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Debug()
    {
        Play play = Play.Start("hub", ("tutorial", 2));
        play.Run("drag -480 0", "frames 30"); for (int i = 0; i < 10; i++) { play.Run("hold Vertical 1 10"); o.WriteLine(Play.Player.position + " cam " + UnityEngine.Camera.main.transform.position + " " + UnityEngine.Camera.main.transform.eulerAngles); }
        play.Run("frames 60"); o.WriteLine(play.Shown());
    }
}
