// Stand-in for the classification service: a small HTTP server on http://127.0.0.1:{port}/ that
// answers the requests PelvodorClient sends (sign-in, segments, classifiers, tables, class trees and
// metafield relations), computing every answer from a JSON data file (data.json beside the exe).
// Run: mono ClassificationService.exe PORT [DATA_FILE]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ClassificationService
{
    public static class Server
    {
        /// <summary>data.json in the application's folder (the exe's, or a test run's output).</summary>
        public static string DefaultDataFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");

        public static void Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: ClassificationService.exe PORT [DATA_FILE]");
                Environment.Exit(2);
                return;
            }
            Start(port, args.Length > 1 ? args[1] : null);
            Console.WriteLine($"Listening on http://127.0.0.1:{port}/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Serves dataFile (default: DefaultDataFile) until the returned listener is closed.</summary>
        public static HttpListener Start(int port, string dataFile = null)
        {
            var data = JObject.Parse(File.ReadAllText(dataFile ?? DefaultDataFile));
            var tokens = new ConcurrentDictionary<string, bool>();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { break; }
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try { Handle(ctx, data, tokens); }
                        catch (Exception e) { try { Reply(ctx, 500, "Internal Server Error", Envelope(e.Message, null)); } catch { } }
                    });
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Handle(HttpListenerContext ctx, JObject data, ConcurrentDictionary<string, bool> tokens)
        {
            var req = ctx.Request;
            string method = req.HttpMethod, path = req.Url.AbsolutePath.TrimEnd('/');

            if (method == "POST" && path == "/api/authenticate")
            {
                var form = ReadForm(req);
                string email = form.FirstOrDefault(f => f.Key == "email").Value;
                string password = form.FirstOrDefault(f => f.Key == "password").Value;
                if (!data["users"].Any(u => (string)u["email"] == email && (string)u["password"] == password))
                {
                    Reply(ctx, 401, "Wrong email or password", Envelope("Wrong email or password", null));
                    return;
                }
                var bytes = new byte[32];
                using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
                string token = BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
                tokens[token] = true;
                Reply(ctx, 200, "OK", new JObject { ["token_type"] = "Bearer", ["access_token"] = token });
                return;
            }

            string auth = req.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || !tokens.ContainsKey(auth.Substring(7).Trim()))
            {
                Reply(ctx, 401, "Unauthorized", Envelope("Unauthenticated.", null));
                return;
            }

            Match m;
            if (method == "GET" && path == "/api/segments")
            {
                Ok(ctx, data["segments"]);
            }
            else if (method == "GET" && path == "/api/classifiers")
            {
                string segment = req.QueryString["ContentSegment"];
                Ok(ctx, new JArray(data["classifiers"].Where(c =>
                    segment == null || c["segments"].Any(s => (string)s == segment))));
            }
            else if (method == "GET" && (m = Regex.Match(path, @"^/api/classifiers/(\d+)/tables(?:/(\d+))?$")).Success)
            {
                int cid = int.Parse(m.Groups[1].Value);
                if (!data["classifiers"].Any(c => (int)c["id"] == cid))
                {
                    NotFound(ctx, "Classifier not found.");
                }
                else if (!m.Groups[2].Success)
                {
                    Ok(ctx, new JArray(data["tables"].Where(t => (int)t["classifier_id"] == cid)));
                }
                else
                {
                    int tid = int.Parse(m.Groups[2].Value);
                    if (!data["tables"].Any(t => (int)t["id"] == tid && (int)t["classifier_id"] == cid))
                        NotFound(ctx, "Table not found.");
                    else
                        Ok(ctx, Tree(data["classes"].Where(c => (int)c["table_id"] == tid && (int)c["classifier_id"] == cid).ToList(), 0));
                }
            }
            else if (method == "POST" && path == "/api/helpers/metafields/relations")
            {
                var ids = new HashSet<string>(ReadForm(req).Where(f => f.Key == "relations[]").Select(f => f.Value.Trim()));
                Ok(ctx, new JArray(data["relations"].Where(r => ids.Contains((string)r["id"]))));
            }
            else
            {
                NotFound(ctx, $"No route for {method} {path}.");
            }
        }

        /// <summary>The classes under parentId, each given a "children" array (empty for a leaf).</summary>
        static JArray Tree(List<JToken> classes, int parentId) =>
            new JArray(classes.Where(c => (int)c["parent_id"] == parentId).Select(c =>
            {
                var node = (JObject)c.DeepClone();
                node["children"] = Tree(classes, (int)c["id"]);
                return node;
            }));

        static List<KeyValuePair<string, string>> ReadForm(HttpListenerRequest req)
        {
            string body;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            return body.Split('&').Where(p => p.Length > 0).Select(p =>
            {
                string[] kv = p.Split(new[] { '=' }, 2);
                return new KeyValuePair<string, string>(Decode(kv[0]), kv.Length > 1 ? Decode(kv[1]) : "");
            }).ToList();
        }

        static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        static JObject Envelope(string errors, JToken data) =>
            new JObject { ["errors"] = errors == null ? JValue.CreateNull() : new JValue(errors), ["data"] = data ?? JValue.CreateNull() };

        static void Ok(HttpListenerContext ctx, JToken data) => Reply(ctx, 200, "OK", Envelope(null, data));

        static void NotFound(HttpListenerContext ctx, string message) => Reply(ctx, 404, "Not Found", Envelope(message, null));

        static void Reply(HttpListenerContext ctx, int status, string reason, JToken body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            var res = ctx.Response;
            res.StatusCode = status;
            res.StatusDescription = reason;
            res.ContentType = "application/json; charset=utf-8";
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
            res.Close();
        }
    }
}
