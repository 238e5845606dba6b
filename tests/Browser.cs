using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace DorneNia.NET.Tests
{
    /// <summary>
    /// A visitor of the example site that tests/run starts (SITE_URL), signed in through Basic
    /// credentials when a login is given. It keeps its session cookie.
    /// </summary>
    public class Browser
    {
        public static readonly string Site = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8480";
        private readonly CookieContainer cookies = new CookieContainer();
        private readonly string login;

        public Browser(string login) { this.login = login; }

        public HttpStatusCode Status { get; private set; }
        public string Location { get; private set; }
        public string Challenge { get; private set; }
        public string Body { get; private set; }

        public string Get(string path)
        {
            return Send(path, null);
        }

        /// <summary>
        /// Posts the form of the last page back as a browser would: hidden and text fields, checked
        /// boxes, then the given name=value pairs (a button, or a field to change); a bare name
        /// removes that field, as unchecking a box does.
        /// </summary>
        public string PostBack(string path, params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Body, "<input[^>]*>"))
            {
                string type = Attribute(input.Value, "type"), name = Attribute(input.Value, "name");
                if (name == null || type == "submit" || (type == "checkbox" && !input.Value.Contains("checked"))) continue;
                form[name] = type == "checkbox" ? "on" : Attribute(input.Value, "value") ?? string.Empty;
            }
            foreach (string field in fields)
            {
                string[] pair = field.Split(new[] { '=' }, 2);
                if (pair.Length == 1) form.Remove(pair[0]); else form[pair[0]] = pair[1];
            }
            return Send(path, string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value))));
        }

        public static string Attribute(string tag, string name)
        {
            Match match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return match.Success ? HttpUtility.HtmlDecode(match.Groups[1].Value) : null;
        }

        private string Send(string path, string form)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Site + path);
            request.AllowAutoRedirect = false;
            request.CookieContainer = cookies;
            if (login != null) request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":secret"));
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (StreamWriter writer = new StreamWriter(request.GetRequestStream())) writer.Write(form);
            }

            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                Status = response.StatusCode;
                Location = response.Headers["Location"];
                Challenge = response.Headers["WWW-Authenticate"];
                return Body = reader.ReadToEnd();
            }
        }
    }
}
