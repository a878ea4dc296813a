/*
 * Runs the ErrorReporter against two servers on the loopback address: an HttpListener on a free
 * port that keeps each posted form, and a netDumbster SMTP server that keeps each mail. Reporter
 * builds the component with every setting in place before it wakes. A Debug.LogError then starts a
 * report, and StepUntil advances the engine one frame at a time until the servers hold what the
 * test expects. The second test covers failure: with nothing listening, the report is written to
 * errorCache.ers under dataPath. A new reporter sends it once a listener is up and leaves the
 * cache empty.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using netDumbster.smtp;
using UnityEngine;
using Xunit;

/// <summary>ErrorReporter: an error logged in the game goes by HTTP POST and by SMTP to servers on this machine.</summary>
public class ErrorReportTests : GameTest
{
    // the e-mail's screenshot is written to the temporary cache
    public ErrorReportTests() => Environment.SetEnvironmentVariable("UNITY_TEMP_CACHE_PATH", dataPath);

    /// <summary>
    /// Clears the variable the constructor set before the base class cleans up, so the cache path
    /// does not outlive this test.
    /// </summary>
    public override void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_TEMP_CACHE_PATH", null);
        base.Dispose();
    }

    /// <summary>
    /// Binding to port 0 makes the system pick an unused port, which is read back and then released
    /// so the HttpListener can take it.
    /// </summary>
    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>Answers each POST with an empty body (the reporter's "sent") and keeps its form.</summary>
    static HttpListener Listen(string url, Action<NameValueCollection> received)
    {
        var http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        // A background thread does not keep the test process alive. GetContext blocks until a
        // request arrives and throws once the listener is stopped, which ends the loop.
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    var ctx = http.GetContext();
                    // The body is parsed as a URL-encoded form, so each field can be looked up by
                    // name.
                    using (var reader = new StreamReader(ctx.Request.InputStream)) received(HttpUtility.ParseQueryString(reader.ReadToEnd()));
                    ctx.Response.Close();
                }
            }
            catch (Exception) { }   // the listener was stopped
        }) { IsBackground = true }.Start();
        return http;
    }

    /// <summary>The reporter as a scene holds it: settings set before its Awake; smtpPort 0: no e-mail.</summary>
    static ErrorReporter.ErrorReporter Reporter(string url, int smtpPort)
    {
        var go = new GameObject("ErrorReporter");
        // Components added to an inactive object do not run Awake until the object is activated,
        // so the fields below are set first.
        go.SetActive(false);
        var r = go.AddComponent<ErrorReporter.ErrorReporter>();
        // EnabledLogTypes is indexed by each LogType's position in Enum.GetValues, not by its
        // numeric value, so the position of Error is looked up.
        r.EnabledLogTypes[Array.IndexOf(Enum.GetValues(typeof(LogType)), LogType.Error)] = true;
        r.EnableSendToServer = true;
        r.ServerURL = url;
        r.ConnectionKey = "key";
        r.EnableSendEmail = smtpPort != 0;
        r.EmailSMTPClient = "127.0.0.1";
        r.EmailPort = smtpPort;
        r.FromEmailAddress = "game@localhost";
        r.ToEmailAddress = "dev@localhost";
        r.EmailSubject = "Bug in {an} {version}";
        r.EmailBody = "{log} ({type})\n{stack}";
        go.SetActive(true);
        return r;
    }

    /// <summary>
    /// Steps the engine one frame of Host.Program.FrameTime per poll and gives up after 10 seconds,
    /// returning false on timeout.
    /// </summary>
    bool StepUntil(Func<bool> done) => SpinWait.SpinUntil(() => { EngineLoop.Step(Host.Program.FrameTime); return done(); }, 10000);

    [Fact]
    public void AnErrorIsPostedAndMailedToTheLocalServers()
    {
        // HttpListener prefixes must end in "/", hence the trailing slash.
        string url = "http://127.0.0.1:" + FreePort() + "/report/";
        NameValueCollection form = null;
        using (var smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build())
        using (var http = Listen(url, f => form = f))
        {
            Reporter(url, smtp.Configuration.Port);
            Debug.LogError("Broken door");

            // The HTTP post and the mail are sent separately, so the wait is for both.
            Assert.True(StepUntil(() => form != null && smtp.ReceivedEmailCount > 0));
            Assert.Equal("key", form["connectionKey"]);
            Assert.Equal("Broken door", form["logString"]);
            Assert.Equal("Error", form["type"]);
            Assert.False(string.IsNullOrEmpty(form["stackTrace"]));

            var mail = smtp.ReceivedEmail[0];
            // The {an} and {version} placeholders of EmailSubject have been filled, giving "Game
            // 1.1.1".
            Assert.Equal("Bug in Game 1.1.1", mail.Subject);
            // The newline in EmailBody reaches the mail as <br>.
            Assert.StartsWith("Broken door (Error)<br>", mail.MessageParts[0].BodyData);
            Assert.Contains("Bug-Report-Screenshot-", mail.Data);
        }
        Run(1f);
        Assert.False(File.Exists(Path.Combine(dataPath, "errorCache.ers")));   // nothing failed, nothing cached
        // The logged error is itself recorded in errors. Single throws unless exactly one entry
        // starts with it, and removing it leaves only unexpected errors.
        errors.Remove(errors.Single(e => e.StartsWith("Broken door")));
        Assert.Empty(errors);
    }

    [Fact]
    public void AReportThatCantBeSentIsCachedAndSentAtTheNextStart()
    {
        string url = "http://127.0.0.1:" + FreePort() + "/report/", cache = Path.Combine(dataPath, "errorCache.ers");
        // Port 0 turns e-mail off, so only the HTTP post can fail here.
        var first = Reporter(url, 0);
        Debug.LogError("Lost key");
        Assert.True(StepUntil(() => File.Exists(cache)));   // nothing listens: the report is cached

        // The first reporter is destroyed at once, so the next one goes through its start again as
        // a new scene would.
        UnityEngine.Object.DestroyImmediate(first.gameObject);
        NameValueCollection form = null;
        using (var http = Listen(url, f => form = f))
        {
            Reporter(url, 0);
            Assert.True(StepUntil(() => form != null));
            Assert.Equal("Lost key", form["logString"]);
        }
        // Once the cached report has been sent, the cache file holds an empty list.
        Assert.Empty(ErrorReporter.ListSaver.Load<ErrorReporter.ErrorReport>(cache));
        errors.Remove(errors.Single(e => e.StartsWith("Lost key")));
        Assert.Empty(errors);
    }
}
