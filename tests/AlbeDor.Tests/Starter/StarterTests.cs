/*
 * Runs the launcher's Main in a temporary working folder that holds shell scripts named like the
 * programs it starts. Mark files show which script ran, and captured console output shows what the
 * launcher printed. These tests change the process's current directory, so the collection defined
 * here runs them one at a time.
 */
using AlbeDor.Starter;
using Xunit;

namespace AlbeDor.Tests.Starter;

/// <summary>
/// Tests that change the process's current directory (or capture Console.Out) run alone.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class CurrentDirectoryCollection
{
    public const string Name = "CurrentDirectory";
}

/// <summary>
/// The launcher run in a temp working folder holding executable scripts named like the programs;
/// each script leaves a mark file when it runs.
/// </summary>
[Collection(CurrentDirectoryCollection.Name)]
public class StarterTests : IDisposable
{
    /// <summary>
    /// Both initializers run before the constructor changes directory, so _previousDirectory holds
    /// the directory the test started in.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("starter_").FullName;
    private readonly string _previousDirectory = Directory.GetCurrentDirectory();

    public StarterTests()
    {
        Directory.SetCurrentDirectory(_dir);
    }

    public void Dispose()
    {
        // Restores the working directory first, then deletes the folder that was current.
        Directory.SetCurrentDirectory(_previousDirectory);
        Directory.Delete(_dir, true);
    }

    [Fact]
    public void StartsTheNamedExecutableFromTheWorkingFolder()
    {
        var mark = MakeExecutable("AlbeDor.Visualizer");

        var output = RunStarter("AlbeDor.Visualizer");

        Assert.True(WaitFor(mark), "AlbeDor.Visualizer.exe was not started");
        Assert.DoesNotContain("Executable not found.", output);
    }

    [Fact]
    public void PrintsNotFoundForANameThatIsNotThere()
    {
        var output = RunStarter("Missing");

        Assert.Contains("Executable not found.", output);
    }

    [Fact]
    public void WithoutANameStartsAlbeDor()
    {
        var mark = MakeExecutable("AlbeDor");

        // With no arguments the launcher starts the program named AlbeDor.
        RunStarter();

        Assert.True(WaitFor(mark), "AlbeDor.exe was not started");
    }

    [Fact]
    public void ANameWithControlIsNeitherStartedNorReported()
    {
        var mark = MakeExecutable("AlbeDor.Control");

        var output = RunStarter("AlbeDor.Control");

        // A started script writes its mark on its own schedule, so the test waits a second before
        // checking that none appeared.
        Thread.Sleep(1000);
        Assert.False(File.Exists(mark));
        Assert.DoesNotContain("Executable not found.", output);
    }

    private string MakeExecutable(string name)
    {
        var mark = Path.Combine(_dir, name + ".mark");
        var path = Path.Combine(_dir, name + ".exe");
        // A shell script under a .exe name; it writes the mark file when run, which shows the
        // launcher found it and started it.
        File.WriteAllText(path, $"#!/bin/sh\necho started > '{mark}'\n");
        // SetUnixFileMode works only on Unix systems; without the execute bit the script could not
        // be started.
        File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        return mark;
    }

    private static string RunStarter(params string[] args)
    {
        // Console.Out is swapped so the output of Main can be captured, and the finally block
        // restores it even if Main throws.
        var output = new StringWriter();
        var previous = Console.Out;
        Console.SetOut(output);
        try
        {
            Program.Main(args);
        }
        finally
        {
            Console.SetOut(previous);
        }
        return output.ToString();
    }

    private static bool WaitFor(string path)
    {
        // Polls every 20 ms for up to 10 seconds, because the started process writes its mark in
        // its own time.
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (DateTime.UtcNow < deadline)
        {
            if (File.Exists(path))
            {
                return true;
            }
            Thread.Sleep(20);
        }
        return false;
    }
}
