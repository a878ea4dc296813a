// Stand-in for Unity (UnityEngine): not the engine; WWW sends a real HTTP request (System.Net.Http) on a background task.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }

    /// <summary>A coroutine that yields it waits until the request ends.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        string err;
        byte[] body = Array.Empty<byte>();

        // a form with fields goes as a POST, application/x-www-form-urlencoded
        public WWW(string url, WWWForm form)
        {
            Task.Run(async () =>
            {
                try
                {
                    var req = new HttpRequestMessage(form != null ? HttpMethod.Post : HttpMethod.Get, url);
                    if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
                    using (var resp = await client.SendAsync(req, cancel.Token))
                    {
                        body = await resp.Content.ReadAsByteArrayAsync(cancel.Token);
                        int code = (int)resp.StatusCode;
                        if (code >= 400) err = code + " " + resp.ReasonPhrase;
                    }
                }
                catch (OperationCanceledException) when (cancel.IsCancellationRequested) { err = "Request aborted"; }
                catch (Exception e) { err = string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message; }
                done = true;
            });
        }

        public bool isDone => done;
        /// <summary>null while running and when the request succeeded.</summary>
        public string error => done ? err : null;
        public string text => done ? Encoding.UTF8.GetString(body) : "";
        public override bool keepWaiting => !done;
        public void Dispose() { if (!done) cancel.Cancel(); }
    }
}
