// Stand-in for the app's servers (API, media, update, reporting). The app, started with
// -server <base>, asks <base>/<original host>/<path>; answers come from the data folder and from
// what the app uploaded, kept in the store folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

/// <summary>
/// Answers the app's HTTP calls on a loopback port, one request at a time on a background thread,
/// so the tab-separated store files need no locks. Answer drops the first path segment and routes
/// on the rest: media, the end image and the revision come from the data folder, while GetRef and
/// Upload record users and views in the store folder, which UserCount, ExCount and CompanyDb then
/// read back. API calls must carry an HMAC-SHA256 signature over timestamp, nonce and body, and
/// sign-in, licence and purchase calls get one fixed unpaid, no-licence reply. Start must run
/// before any request, and an exception inside Answer becomes a 500 carrying its message.
/// </summary>
public class StandInServer
{
    const string API_SECRET = "YOUR_API_SECRET";    // as ApiClient.cs signs
    HttpListener listener;
    string data, store;

    /// <summary>Port 0 takes a free one; returns the port.</summary>
    public int Start(int port, string dataDir, string storeDir)
    {
        data = dataDir;
        store = storeDir;
        Directory.CreateDirectory(store);
        // Deletions work on a copy of the account list, the data folder stays as it is.
        if (!File.Exists(Path.Combine(store, "accounts.txt")))
            File.Copy(Path.Combine(data, "accounts.txt"), Path.Combine(store, "accounts.txt"));
        if (port == 0)
        {
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
        }
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(Loop) { IsBackground = true }.Start();
        return port;
    }

    public void Stop() { listener.Close(); }

    // One request at a time, so the store files need no locks.
    void Loop()
    {
        while (true)
        {
            HttpListenerContext c;
            try { c = listener.GetContext(); } catch { return; }
            (int code, byte[] body) a;
            try { a = Answer(c.Request); }
            catch (Exception e) { a = (500, Encoding.UTF8.GetBytes(e.Message)); }
            Console.Error.WriteLine(c.Request.HttpMethod + " " + c.Request.RawUrl + " -> " + a.code);
            c.Response.StatusCode = a.code;
            c.Response.ContentLength64 = a.body.Length;
            c.Response.OutputStream.Write(a.body);
            c.Response.Close();
        }
    }

    static (int, byte[]) Text(string s, int code = 200) { return (code, Encoding.UTF8.GetBytes(s)); }

    (int, byte[]) Answer(HttpListenerRequest r)
    {
        var ms = new MemoryStream();
        r.InputStream.CopyTo(ms);
        byte[] body = ms.ToArray();
        string path = r.RawUrl.Split('?')[0];
        // The first segment is the original host.
        string[] p = path.Trim('/').Split('/').Skip(1).Select(WebUtility.UrlDecode).ToArray();
        string a = p.Length > 0 ? p[0] : "";
        if (r.HttpMethod == "POST")
        {
            if (a == "api" && p.Length == 2) return Api(p[1], r, body);
            if ((r.ContentType ?? "").StartsWith("multipart/form-data")) return StoreFile(path, r.ContentType, body);
            if (a == "upload" && p.Length == 2) return Upload(p[1], Form(body)["data"]);
        }
        else if (a == "data" && p.Length == 3 && p[1] == "4.3") return Media(p[2]);
        else if (a == "imgcheck" && p.Length == 2) return ImgCheck(p[1]);
        else if (a == "latest" && p.Length == 2 && p[1].EndsWith(".txt")) return (200, File.ReadAllBytes(Path.Combine(data, "revision.txt")));
        else if (a == "get_ref" && p.Length == 5) return GetRef(p[1], p[2], p[3], p[4]);
        else if (a == "report" && p.Length == 6 && p[1] == "usercount") return UserCount(p[2], long.Parse(p[3]), long.Parse(p[4]), p[5]);
        else if (a == "report" && p.Length == 7 && p[1] == "excount") return ExCount(p[2], long.Parse(p[3]), long.Parse(p[4]), p[5] == "week", p[6]);
        else if (a == "static" && p.Length == 2 && p[1].EndsWith(".db")) return CompanyDb(p[1].Substring(0, p[1].Length - 3));
        return Text("not found", 404);
    }

    // Media: data/media/<name> (globals.GetFilename: catalogue remote name + ".mp4").
    (int, byte[]) Media(string name)
    {
        string f = Path.Combine(data, "media", Path.GetFileName(name));
        return File.Exists(f) ? (200, File.ReadAllBytes(f)) : Text("not found", 404);
    }

    // imgcheck/<lic20>[_<md5 of the app's copy>]: the picture when the app's copy differs, else a
    // short "no" (the app takes 10 bytes or less as no change).
    (int, byte[]) ImgCheck(string arg)
    {
        byte[] img = File.ReadAllBytes(Path.Combine(data, "img_end.jpg"));
        string sHash = arg.Length > 21 ? arg.Substring(21) : "";
        return sHash == Convert.ToHexStringLower(MD5.HashData(img)) ? Text("no") : (200, img);
    }

    // Store files: users.txt (code, lic20, userkey, department), views.txt (code, ts, status).
    List<string[]> Rows(string name)
    {
        string f = Path.Combine(store, name);
        return File.Exists(f) ? File.ReadAllLines(f).Select(l => l.Split('\t')).ToList() : new List<string[]>();
    }

    void Write(string name, IEnumerable<string[]> rows)
    {
        File.WriteAllLines(Path.Combine(store, name), rows.Select(x => string.Join("\t", x)));
    }

    long LastView(string code)
    {
        return Rows("views.txt").Where(v => v[0] == code).Select(v => long.Parse(v[1])).DefaultIfEmpty(0).Max();
    }

    (int, byte[]) GetRef(string lic, string key, string code, string dept)
    {
        var users = Rows("users.txt").Where(u => u[0] != code).ToList();
        users.Add(new[] { code, lic, key, dept });
        Write("users.txt", users);
        return Text("OK:" + LastView(code));
    }

    // data = [{"ts":..,"v":0,"s":1},..]; views the store already holds are skipped.
    (int, byte[]) Upload(string code, string json)
    {
        long last = LastView(code);
        var views = Rows("views.txt");
        foreach (JsonElement v in JsonDocument.Parse(json).RootElement.EnumerateArray())
            if (v.GetProperty("ts").GetInt64() > last)
                views.Add(new[] { code, v.GetProperty("ts").GetInt64().ToString(), v.GetProperty("s").GetInt32().ToString() });
        Write("views.txt", views);
        return Text("OK");
    }

    static Dictionary<string, string> Form(byte[] body)
    {
        return Encoding.UTF8.GetString(body).Split('&').Select(x => x.Split('=', 2))
            .ToDictionary(x => WebUtility.UrlDecode(x[0]), x => x.Length > 1 ? WebUtility.UrlDecode(x[1]) : "");
    }

    // Users of the licence in the department ("-" = all) or below it (levels joined by '%').
    HashSet<string> Members(string lic, string dept)
    {
        return Rows("users.txt").Where(u => u[1] == lic && (dept == "-" || u[3] == dept || u[3].StartsWith(dept + "%")))
            .Select(u => u[0]).ToHashSet();
    }

    // Completed views (status 1) of those users between the two times, both included.
    List<(string code, long ts)> Views(HashSet<string> users, long from, long to)
    {
        return Rows("views.txt").Where(v => users.Contains(v[0]) && v[2] == "1")
            .Select(v => (v[0], long.Parse(v[1]))).Where(v => v.Item2 >= from && v.Item2 <= to).ToList();
    }

    // OK:<users who exercised>:<views>:<users known in the department>
    (int, byte[]) UserCount(string lic, long from, long to, string dept)
    {
        var users = Members(lic, dept);
        var views = Views(users, from, to);
        return Text("OK:" + views.Select(v => v.code).Distinct().Count() + ":" + views.Count + ":" + users.Count);
    }

    // yyyy-MM-dd:n,... or yyyy-WW:n,... (calendar year, week as statistics.GetWeekNumber), local dates.
    (int, byte[]) ExCount(string lic, long from, long to, bool week, string dept)
    {
        var keys = Views(Members(lic, dept), from, to).Select(v => DateTimeOffset.FromUnixTimeSeconds(v.ts).LocalDateTime)
            .Select(d => week ? d.Year + "-" + CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday).ToString("00")
                              : d.ToString("yyyy-MM-dd"))
            .GroupBy(k => k).Select(g => g.Key + ":" + g.Count()).ToList();
        return Text(keys.Count == 0 ? "NO_DATA" : string.Join(",", keys));
    }

    // The company database as dbCompany queries it: tbl_views with the user of each view.
    (int, byte[]) CompanyDb(string lic)
    {
        var users = Members(lic, "-");
        if (users.Count == 0) return Text("not found", 404);
        string f = Path.Combine(store, lic + ".db");
        File.Delete(f);
        using (var db = new SqliteConnection("Data Source=" + f + ";Pooling=False"))
        {
            db.Open();
            var cmd = db.CreateCommand();
            cmd.CommandText = "CREATE TABLE tbl_views(timestamp INTEGER, video INTEGER, status INTEGER, userkey TEXT)";
            cmd.ExecuteNonQuery();
            foreach (var v in Views(users, 0, long.MaxValue))
            {
                cmd = db.CreateCommand();
                cmd.CommandText = "INSERT INTO tbl_views VALUES(?1, 0, 1, ?2)";
                cmd.Parameters.AddWithValue("?1", v.ts);
                cmd.Parameters.AddWithValue("?2", v.code);
                cmd.ExecuteNonQuery();
            }
        }
        return (200, File.ReadAllBytes(f));
    }

    // uploader.cs: one multipart file part, kept under files/<url path>/<file name>.
    (int, byte[]) StoreFile(string path, string contentType, byte[] body)
    {
        byte[] sep = Encoding.ASCII.GetBytes("--" + contentType.Split("boundary=")[1].Trim('"'));
        int start = Find(body, sep, 0);
        int head = Find(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start) + 4;
        int end = Find(body, sep, head) - 2;
        string headers = Encoding.UTF8.GetString(body, start, head - start);
        string name = Regex.Match(headers, "filename=\"?([^\";\r\n]+)").Groups[1].Value;
        string dir = Path.Combine(store, "files", path.Trim('/').Replace('/', '_'));
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(Path.Combine(dir, Path.GetFileName(name)), body[head..end]);
        return Text("OK");
    }

    static int Find(byte[] hay, byte[] needle, int from)
    {
        for (int i = from; i <= hay.Length - needle.Length; i++)
            if (hay.AsSpan(i, needle.Length).SequenceEqual(needle)) return i;
        return -1;
    }

    // ApiClient: signed JSON. Sign-in, licence and purchase are refused: unpaid, no licence.
    (int, byte[]) Api(string endpoint, HttpListenerRequest r, byte[] body)
    {
        byte[] signed = Encoding.UTF8.GetBytes(r.Headers["X-Timestamp"] + "." + r.Headers["X-Nonce"] + ".").Concat(body).ToArray();
        if (r.Headers["X-Signature"] != Convert.ToHexStringLower(HMACSHA256.HashData(Encoding.UTF8.GetBytes(API_SECRET), signed)))
            return Text("bad signature", 401);
        JsonElement j = JsonDocument.Parse(body).RootElement;
        switch (endpoint)
        {
            case "register":
            case "send_sms":
            case "refresh_license":
            case "subscribe":
                return Text("{\"rc\":0,\"paid\":0,\"license\":\"\",\"message\":\"no licence\"}");
            case "departments":
                // data/departments/<lic20>.txt, one path a line (levels joined by '%').
                string f = Path.Combine(data, "departments", Path.GetFileName(j.GetProperty("license").GetString()) + ".txt");
                if (!File.Exists(f)) return Text("");
                string deps = string.Join("/", File.ReadAllLines(f).Where(l => l.Trim() != ""));
                return Text(JsonSerializer.Serialize(new { departments = deps }, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
            case "delete_account":
                string email = j.GetProperty("email").GetString();
                var accounts = File.ReadAllLines(Path.Combine(store, "accounts.txt")).ToList();
                if (!accounts.Remove(email)) return Text("rc:0 no such account");
                File.WriteAllLines(Path.Combine(store, "accounts.txt"), accounts);
                return Text("rc:1");
        }
        return Text("not found", 404);
    }
}
