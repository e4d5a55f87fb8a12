// Stand-in for Unity's UnityEngine.WWW and WWWForm: a real HTTP GET, or POST of the form
// (application/x-www-form-urlencoded, UTF-8), run in the background; a coroutine that yields the WWW
// waits until the reply (or the failure) is in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(Encode());
        internal string Encode()
        {
            var sb = new StringBuilder();
            foreach (var f in fields)
                sb.Append(sb.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
            return sb.ToString();
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool done;
        string err;
        byte[] body = Array.Empty<byte>();

        public string url { get; }
        public bool isDone => done;
        /// <summary>null on success, else what went wrong.</summary>
        public string error => done ? err : null;
        public byte[] bytes => done ? body : Array.Empty<byte>();
        public string text => done ? Encoding.UTF8.GetString(body).TrimStart('\uFEFF') : "";
        /// <summary>
        /// Only 0 or 1, whereas Unity reports partial progress while the download runs.
        /// </summary>
        public float progress => done ? 1f : 0f;
        public override bool keepWaiting => !done;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            HttpContent content = form == null ? null : new StringContent(form.Encode(), Encoding.UTF8, "application/x-www-form-urlencoded");
            Task.Run(() => Fetch(content));
        }

        async Task Fetch(HttpContent content)
        {
            try
            {
                using HttpResponseMessage r = content == null ? await client.GetAsync(url) : await client.PostAsync(url, content);
                body = await r.Content.ReadAsByteArrayAsync();
                if (!r.IsSuccessStatusCode) err = $"{(int)r.StatusCode} {r.ReasonPhrase}";
            }
            catch (Exception ex) { err = ex.InnerException?.Message ?? ex.Message; }
            finally { done = true; }
        }

        /// <summary>
        /// The body is empty, so the background request keeps running; Unity's Dispose aborts it.
        /// </summary>
        public void Dispose() { }
    }
}
