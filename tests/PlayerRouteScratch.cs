using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class PlayerRouteScratch : GameTest
{
    readonly ITestOutputHelper log;
    public PlayerRouteScratch(ITestOutputHelper log) { this.log = log; HealthContainer.allHealthContainers.Clear(); }
    [Fact]
    public void Route()
    {
        SceneManager.LoadScene("Game");
        EngineLoop.Step();
        EngineLoop.Run(2f);
        var sw = new StringWriter();
        var console = new GameConsole(sw);
        int n = 0;
        foreach (string line in File.ReadAllLines("/tmp/j3/route.txt"))
        {
            console.Execute(line);
            if (line == "show") { File.WriteAllText("/tmp/j3/show" + (++n) + ".txt", sw.ToString()); sw.GetStringBuilder().Clear(); }
        }
        foreach (var e in EngineLoop.Errors) log.WriteLine(e.ToString());
    }
}
