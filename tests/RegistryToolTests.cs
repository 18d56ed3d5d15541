using System;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

public class RegistryToolTests : IDisposable
{
    readonly string path = @"SOFTWARE\RegistryToolTests_" + Guid.NewGuid().ToString("N");
    readonly string missing = @"SOFTWARE\RegistryToolTests_Missing_" + Guid.NewGuid().ToString("N");
    readonly RegistryKey key;

    public RegistryToolTests() { key = Registry.LocalMachine.CreateSubKey(path); }

    public void Dispose()
    {
        key.Close();
        Registry.LocalMachine.DeleteSubKeyTree(path, false);
        Registry.LocalMachine.DeleteSubKeyTree(missing, false);
    }

    static void Run(params string[] args) =>
        Assembly.Load("ConsoleApplication1").GetType("ConsoleApplication1.Program")
            .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });

    object Value(string name)
    {
        using (var k = Registry.LocalMachine.OpenSubKey(path)) return k.GetValue(name);
    }

    [Fact]
    public void SetsValuesAndSkipsAMissingKey()
    {
        Run(missing + "|x|0", path + "|a|1", "b|2");
        Assert.Equal("1", Value("a"));
        Assert.Equal("2", Value("b"));
        Assert.Null(Registry.LocalMachine.OpenSubKey(missing));
    }

    [Fact]
    public void RemovesOneValue()
    {
        key.SetValue("a", "1");
        key.SetValue("b", "2");
        Run("remove|" + path + "|a");
        Assert.Null(Value("a"));
        Assert.Equal("2", Value("b"));
    }

    [Fact]
    public void PairAfterAMissingKeyIsNotWrittenToTheEarlierKey()
    {
        Run(path + "|a|1", missing + "|x|0", "b|2");
        Assert.Equal("1", Value("a"));
        Assert.Null(Value("b"));
    }
}
