/*
 * Runs the robot program SimpleRobot.dll as a child process against the stub server, which is
 * started inside the test process, and checks what both print. The static constructor redirects
 * Console before starting the server, so the server's lines, such as the display calls it echoes
 * and the messages about destroyed robots, collect in serverOutput and can be asserted on. Each
 * test starts the robot with its command-line arguments, reads its output up to an expected line,
 * and then either kills it or waits for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using ControllerNet;
using SimulationServer;
using Xunit;

public class RobotTests
{
    static readonly StringWriter serverOutput = new StringWriter();

    static RobotTests()
    {
        // The redirect must come before Start so that no server line escapes it; the writer is
        // synchronized because each connection thread writes to it.
        Console.SetOut(TextWriter.Synchronized(serverOutput));
        Server.Start();
    }

    static Process StartRobot(params string[] args)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardInput = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "SimpleRobot.dll"));
        foreach (string arg in args)
            start.ArgumentList.Add(arg);
        Process robot = Process.Start(start);
        // With standard input closed, any read of it by the robot meets end of input at once.
        robot.StandardInput.Close();
        return robot;
    }

    // What the robot prints up to the first line holding text, or up to 60 s.
    static string ReadUntil(Process robot, string text)
    {
        string output = "";
        Task.Run(() =>
        {
            // Stops at the text or at end of stream; after the 60 s wait the assert below fails if
            // the text never came.
            for (string line; !output.Contains(text) && (line = robot.StandardOutput.ReadLine()) != null;)
                output += line + "\n";
        }).Wait(60000);
        Assert.Contains(text, output);
        return output;
    }

    [Fact]
    public void PatrolsToTheNextCornerAndDrawsTheField()
    {
        using Process robot = StartRobot("/s", "localhost", "/d", "1");
        string output = ReadUntil(robot, "New target position is 8.0, -6.0");
        robot.Kill();
        Assert.Contains("Playing field size is 20m x 16m", output);
        Assert.Contains("Robot has $1000 to spend on equipment", output);
        Assert.Contains("Robot has $859.4 remaining after purchasing equipment", output);
        Assert.Contains("display: SetToRectangle\t1\t0\t0\t20\t16\t0\t4\t0\t0\t139", serverOutput.ToString());
    }

    [Fact]
    public void ExitsQuietlyWhenDestroyed()
    {
        using Process robot = StartRobot("/s", "localhost");
        ReadUntil(robot, "Use ctrl+C to stop");
        Controller shooter = new Controller();
        shooter.Connect("localhost", 9386);
        // Robots start at the origin, so ten shots of 10 health each bring the 100-health robot to
        // 0 if it is still within 6 m.
        shooter.CreateRobot();
        shooter.EnterSimulation();
        for (int shot = 0; shot < 10; shot++)
            shooter.FireWeapon();
        // The robot must end on its own, with exit code 0, once destroyed.
        Assert.True(robot.WaitForExit(60000));
        Assert.Equal(0, robot.ExitCode);
        Assert.DoesNotContain("An exception occurred", robot.StandardOutput.ReadToEnd());
    }

    [Theory]
    [InlineData("Expected an even number of arguments", "/s")]
    [InlineData("Invalid argument /x", "/x", "1")]
    public void RejectsBadArguments(string message, params string[] args)
    {
        using Process robot = StartRobot(args);
        Assert.Contains("An exception occurred: " + message, robot.StandardOutput.ReadToEnd());
        Assert.True(robot.WaitForExit(60000));
    }
}
