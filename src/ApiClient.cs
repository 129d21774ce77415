/*
 * Sends signed JSON POST requests to a backend and returns the response body as a string. Each
 * public method builds a key/value payload and passes it to PostJson. PostJson serializes the
 * payload with SerializePayload, AppendValue and EscapeJson, then signs that exact JSON string
 * together with a fresh timestamp and nonce. It tries each base URL in SERVERS in order and
 * returns the first successful body. It throws only after every server has failed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Security.Cryptography;

public class ApiClient
{
    /// <summary>
    /// The UTF-8 bytes of this string are the HMAC-SHA256 key used in MakeSignature.
    /// </summary>
    private const string API_SECRET = "YOUR_API_SECRET";
    private static string MakeTimestamp() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(); }
    private static string MakeNonce()     { return Guid.NewGuid().ToString("N"); }
    /// <summary>
    /// Signs the string timestamp + "." + nonce + "." + json; for example, timestamp 123 and nonce
    /// n1 give "123.n1.{...}". The json must be the exact body that is sent, because any change in
    /// spacing or key order changes the hash.
    /// </summary>
    private static string MakeSignature(string timestamp, string nonce, string json)
    {
        string signed = timestamp + "." + nonce + "." + json;
        var key      = Encoding.UTF8.GetBytes(API_SECRET);
        var message  = Encoding.UTF8.GetBytes(signed);
        using var hmac = new HMACSHA256(key);
        // BitConverter yields dash-separated uppercase pairs such as "0A-FF". Removing the dashes
        // and lowercasing turns the 32-byte hash into 64 lowercase hex characters.
        return BitConverter.ToString(hmac.ComputeHash(message)).Replace("-", "").ToLowerInvariant();
    }    

    private static readonly string[] SERVERS = new[] {
        "https://api1.backend.example/api",
        "https://api2.backend.example/api",
    };

    /// <summary>
    /// Shared by every instance and call. The 10-second Timeout applies to each send on its own,
    /// not to the whole loop over servers.
    /// </summary>
    private static readonly HttpClient http = new HttpClient {
        Timeout = TimeSpan.FromSeconds(10)
    };

    async System.Threading.Tasks.Task<string> PostJson(string endpoint, Dictionary<string, object> payload)
    {
        string json      = SerializePayload(payload);
        // The timestamp, nonce and signature are made once and reused for every server attempt, so
        // each retry carries identical headers and body.
        string timestamp = MakeTimestamp();
        string nonce     = MakeNonce();
        string signature = MakeSignature(timestamp, nonce, json);

        foreach (var baseUrl in SERVERS)
        {
            string url = globals.ServerUrl(baseUrl + "/" + endpoint);
            try
            {
                Debug.Log("ApiClient -> " + url);

                var request       = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content   = new StringContent(json, Encoding.UTF8, "application/json");
                request.Headers.Add("X-Timestamp", timestamp);
                request.Headers.Add("X-Nonce",     nonce);
                request.Headers.Add("X-Signature", signature);

                using var resp = await http.SendAsync(request);
                string body    = await resp.Content.ReadAsStringAsync();

                if (resp.IsSuccessStatusCode)
                {
                    Debug.Log("ApiClient <- " + url);
                    return body;
                }

                Debug.LogWarning("ApiClient: " + url + " returned " + (int)resp.StatusCode + " " + resp.StatusCode + ": " + body);
                // try next server
            }
            catch (Exception ex)
            {
                var inner     = ex.InnerException?.Message ?? "n/a";
                // A timeout from HttpClient.Timeout surfaces as TaskCanceledException, which
                // derives from OperationCanceledException.
                bool isTimeout = ex is TaskCanceledException || ex is OperationCanceledException;
                Debug.LogError("ApiClient: request to " + url + " failed. " +
                               "timeout=" + isTimeout + " base='" + baseUrl +
                               "' message='" + ex.Message + "' inner='" + inner + "'");
                // try next server
            }
        }

        // Reached only when each server either returned a non-success status or threw. The
        // individual causes are in the log, not in this exception.
        throw new Exception("ApiClient: all servers failed for endpoint '" + endpoint + "'");
    }

    /// <summary>
    /// Builds a flat JSON object by hand. Entries whose value is null are left out, so {a:1,
    /// b:null} becomes {"a":1}. Nested dictionaries or lists reach AppendValue's default branch and
    /// become quoted ToString() text.
    /// </summary>
    static string SerializePayload(Dictionary<string, object> payload)
    {
        var sb      = new StringBuilder();
        sb.Append('{');
        bool first  = true;
        foreach (var kv in payload)
        {
            if (kv.Value == null) continue;
            if (!first) sb.Append(',');
            first = false;
            sb.Append('"');
            sb.Append(EscapeJson(kv.Key));
            sb.Append("\":");
            AppendValue(sb, kv.Value);
        }
        sb.Append('}');
        return sb.ToString();
    }

    static void AppendValue(StringBuilder sb, object value)
    {
        switch (value)
        {
            case string s: sb.Append('"').Append(EscapeJson(s)).Append('"'); break;
            case bool b:   sb.Append(b ? "true" : "false");                  break;
            case int i:    sb.Append(i);                                     break;
            case long l:   sb.Append(l);                                     break;
            // Invariant culture keeps the decimal separator a dot, so 1.5 is written as 1.5 even
            // on a locale that writes 1,5.
            case float f:  sb.Append(f.ToString(System.Globalization.CultureInfo.InvariantCulture)); break;
            case double d: sb.Append(d.ToString(System.Globalization.CultureInfo.InvariantCulture)); break;
            default:       sb.Append('"').Append(EscapeJson(value.ToString())).Append('"'); break;
        }
    }

    // Minimal JSON string escaper; swap to JsonUtility or Newtonsoft if the
    // payload grows beyond simple scalars.
    static string EscapeJson(string value)
    {
        // Backslashes are doubled first. If this came after the quote step, the backslash added
        // before each quote would be doubled as well, and a"b would not come out as a\"b.
        return value
            .Replace("\\", "\\\\")
            .Replace("\"", "\\\"")
            .Replace("\n", "\\n")
            .Replace("\r", "\\r")
            .Replace("\t", "\\t");
    }
    /// <summary>
    /// email must not be null, because ToLower is called on it. The optional strings default to ""
    /// rather than null, so SerializePayload always sends them as empty strings instead of dropping
    /// them.
    /// </summary>
    public System.Threading.Tasks.Task<string> RegisterAsync(string email, string version="", string os="", string userId="", string pkgtype="", int language = 1)
    {

        var payload = new Dictionary<string, object> { 
                            { "email", email.ToLower() } , 
                            { "language", language } , 
                            { "version", version } , 
                            { "os", os } , 
                            { "userid", userId },
                            { "pkgtype", pkgtype},
                            { "v2", 1}
                        };

        return PostJson("register", payload);
    }
    public System.Threading.Tasks.Task<string> VerifyPinAsync(string email, string pin)
    {

        var payload = new Dictionary<string, object> {
                            { "email", email.ToLower() } ,
                            { "pin", pin }
                        };

        return PostJson("register", payload);
    }

    public System.Threading.Tasks.Task<string> DeleteAccountAsync(string email)
    {
        var payload = new Dictionary<string, object> {
                            { "email", email.ToLower() }
                        };

        return PostJson("delete_account", payload);
    }
    public System.Threading.Tasks.Task<string> GetDepartmentsAsync(string license)
    {
        var payload = new Dictionary<string, object> {
                            { "license", license }
                        };

        return PostJson("departments", payload);
    }
    /// <summary>
    /// Here the email is sent as given, without the lowercasing applied in the register, PIN and
    /// delete calls.
    /// </summary>
    public System.Threading.Tasks.Task<string> SendSmsAsync(string email, string phone)
    {
        var payload = new Dictionary<string, object> { { "email", email }, { "phone", phone } };

        return PostJson("send_sms", payload);
    }
    public System.Threading.Tasks.Task<string> RefreshLicenseAsync(string license, string email)
    {
        var payload = new Dictionary<string, object> { { "license", license }, { "email", email } };

        return PostJson("refresh_license", payload);
    }
    public System.Threading.Tasks.Task<string> SubscribeAsync(string license, string trxId, bool isPaying)
    {
        // isPaying is sent as the integer 1 or 0, not as a JSON boolean.
        var payload = new Dictionary<string, object> {
                            { "license", license },
                            { "trxid", trxId },
                            { "paying", isPaying ? 1 : 0 }
                        };

        return PostJson("subscribe", payload);
    }

}
