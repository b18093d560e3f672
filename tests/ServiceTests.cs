/*
 * These tests check the sign-in view model and the client against an HTTP service on a loopback
 * port. ServiceFixture starts that service once for the class and publishes its address through a
 * process-wide environment variable. Most tests sign in through Connected(), fetch segments,
 * classifiers, tables, classes or relation maps, and compare ids or codes with fixed arrays in
 * order. Other tests cover sign-in input rules, server error messages, password encryption, null
 * answers after disconnecting, and connecting where nothing listens. That last test swaps the
 * shared variable and restores it in finally.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Pelvodor.DataAccess;
using Pelvodor.DataModels.PelvodorAPI;
using Pelvodor.UI.WPF.ViewModel;
using Xunit;

namespace Pelvodor.Tests;

/// <summary>Starts the stand-in classification service on a free port and points the plug-in at it.</summary>
public sealed class ServiceFixture : IDisposable
{
    public const string Email = "demo@example.com", Password = "demo-pass";
    private readonly HttpListener _server;

    public ServiceFixture()
    {
        // The port is chosen before the server starts so the same number can go both to Start and
        // into the base URI.
        int port = FreePort();
        _server = ClassificationService.Server.Start(port);
        Environment.SetEnvironmentVariable("PELVODOR_BASE_URI", $"http://127.0.0.1:{port}");
    }

    public static int FreePort()
    {
        // Binding to port 0 makes the operating system pick an unused loopback port, which
        // LocalEndpoint then reports.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        // Stopping the probe releases the port so the caller can bind to it next.
        probe.Stop();
        return port;
    }

    /// <summary>
    /// xUnit disposes a class fixture after the last test of the class, so the listener is closed
    /// only then.
    /// </summary>
    public void Dispose() => _server.Close();
}

/// <summary>
/// IClassFixture makes xUnit build one ServiceFixture before the first test here and share it among
/// all of them.
/// </summary>
public class ServiceTests : IClassFixture<ServiceFixture>
{
    /// <summary>
    /// Asserting Connect here makes a failed sign-in fail the test at once, not later through null
    /// results.
    /// </summary>
    private static PelvodorClient Connected()
    {
        var client = new PelvodorClient(ServiceFixture.Email, ServiceFixture.Password);
        Assert.True(client.Connect());
        return client;
    }

    /// <summary>
    /// Producing an array lets Assert.Equal compare ids element by element, so order matters.
    /// </summary>
    private static int[] Ids<T>(System.Collections.Generic.IEnumerable<T> items, Func<T, int> id) => items.Select(id).ToArray();

    [Fact]
    public void Login_SignsInWithTheRightPair()
    {
        var vm = new LoginViewModel(ServiceFixture.Email, ServiceFixture.Password);
        vm.LoginCommand.Execute(null);
        Assert.True(vm.DialogResult);
        Assert.True(vm.PelvodorClient.IsConnected);
        Assert.Null(vm.ErrorMessage);
    }

    [Fact]
    public void Login_WrongPassword_ShowsTheServersMessage()
    {
        var vm = new LoginViewModel(ServiceFixture.Email, "not-the-password");
        vm.LoginCommand.Execute(null);
        // DialogResult stays null on failure, not false, so the dialog is left open.
        Assert.Null(vm.DialogResult);
        Assert.False(vm.PelvodorClient.IsConnected);
        Assert.Equal(401, vm.PelvodorClient.Result.Code);
        Assert.Equal("Wrong email or password", vm.ErrorMessage);
    }

    [Fact]
    public void Credentials_AreKeptEncryptedAndTheDefaultPasswordDecrypts()
    {
        // The first sign-in decrypts the saved password, which is then still the default.
        Assert.Equal("", Pelvodor.Utils.Common.EncryptionHelper.Decrypt(Pelvodor.Properties.Settings.Default.Password));
        string stored = Pelvodor.Utils.Common.EncryptionHelper.Encrypt(ServiceFixture.Password);
        Assert.NotEqual(ServiceFixture.Password, stored);
        Assert.Equal(ServiceFixture.Password, Pelvodor.Utils.Common.EncryptionHelper.Decrypt(stored));
    }

    [Theory]
    [InlineData("ab", "secret", false)]
    [InlineData("   ", "secret", false)]
    [InlineData("user", "ab", false)]
    [InlineData("user", null, false)]
    [InlineData("usr", "   ", true)]
    public void Login_NeedsThreeCharactersEach(string username, string password, bool canExecute)
    {
        // By these cases a three-space username cannot execute, while "usr" with a three-space
        // password can, and a null password cannot.
        Assert.Equal(canExecute, new LoginViewModel(username, password).LoginCommand.CanExecute(null));
    }

    [Fact]
    public void Client_ListsSegmentsAndFiltersClassifiersBySegment()
    {
        using (var client = Connected())
        {
            var segments = client.GetSegments();
            Assert.Equal(new[] { 1, 2, 3 }, Ids(segments, s => s.Id));
            Assert.Equal(new[] { 1, 2, 5 }, Ids(client.GetClassifiers(null), c => c.Id));
            // segments[1] is the segment with id 2, which should yield only classifiers 2 and 5 of
            // the three.
            Assert.Equal(new[] { 2, 5 }, Ids(client.GetClassifiers(segments[1]), c => c.Id));
        }
    }

    [Fact]
    public void Client_WalksTablesAndNestedClasses()
    {
        using (var client = Connected())
        {
            var classifier = client.GetClassifiers(null).Single(c => c.Id == 1);
            var tables = client.GetTables(classifier);
            Assert.Equal(new[] { 11, 12 }, Ids(tables, t => t.Id));

            // tables[0] is table 11; only its top-level classes come back as roots, with
            // subclasses under Children.
            var roots = client.GetClasses(tables[0]);
            Assert.Equal(new[] { "BE.1", "BE.2" }, roots.Select(c => c.FullCode));
            Assert.Equal(new[] { "BE.1.1", "BE.1.2" }, roots[0].Children.Select(c => c.FullCode));
            Assert.All(roots[0].Children, leaf => Assert.Empty(leaf.Children));
            Assert.Empty(roots[1].Children);
        }
    }

    [Fact]
    public void Client_LoadsThePropertyNameTree()
    {
        using (var client = Connected())
        {
            // This overload takes two plain ids instead of a table, and each result is wrapped in
            // LevelClass to build the tree.
            var tree = client.GetClasses(5, 44).Select(c => new LevelClass(c)).ToList();
            Assert.Equal(new[] { "Identification", "Physical" }, tree.Select(c => c.Title));
            Assert.Equal("FireRating", tree[1].Children.Single().Children.Single().Title);
            // Leaves that come without a children array, or with null.
            var leaves = JsonConvert.DeserializeObject<Class[]>("[{\"id\":1},{\"id\":2,\"children\":null}]");
            // LevelClass must turn both a missing and a null children array into an empty
            // collection.
            Assert.All(leaves, leaf => Assert.Empty(new LevelClass(leaf).Children));
        }
    }

    [Fact]
    public void Client_MapsRelationIds()
    {
        using (var client = Connected())
        {
            // The ids are asked for as 903 then 901, and the expected names are checked in the
            // order the client returns them.
            var maps = client.GetClassifierRelationshipMap(new[] { 903, 901 });
            Assert.Equal(new[] { "M.01 Reinforced concrete", "M.03 Timber" }, maps.Select(m => m.DisplayName));
            Assert.Equal(200, client.Result.Code);
        }
    }

    [Fact]
    public void Client_AnswersNullWhenNotConnected()
    {
        // As the palette's logout leaves it.
        var client = Connected();
        client.Disconnect();
        Assert.Null(client.GetSegments());
        Assert.Null(client.GetClassifiers(null));
        Assert.Null(client.GetTables(new Classifier { Id = 1 }));
        Assert.Null(client.GetClasses(5, 44));
        Assert.Null(client.GetClassifierRelationshipMap(new[] { 901 }));
        // Result holds the last call's outcome, which is 400 after each call returns null while
        // disconnected.
        Assert.Equal(400, client.Result.Code);
    }

    [Fact]
    public void Connect_FailsWithServerErrorWhenNoServerRuns()
    {
        string baseUri = Environment.GetEnvironmentVariable("PELVODOR_BASE_URI");
        try
        {
            // FreePort gives a port with no listener, so Connect fails and reports the localized
            // ServerError message.
            Environment.SetEnvironmentVariable("PELVODOR_BASE_URI", $"http://127.0.0.1:{ServiceFixture.FreePort()}");
            var client = new PelvodorClient(ServiceFixture.Email, ServiceFixture.Password);
            Assert.False(client.Connect());
            Assert.False(client.IsConnected);
            Assert.Equal(Pelvodor.Localization.Resources.ServerError, client.Result.Message);
        }
        finally
        {
            // Restoring the variable lets later tests in this class reach the fixture's server
            // again.
            Environment.SetEnvironmentVariable("PELVODOR_BASE_URI", baseUri);
        }
    }
}
