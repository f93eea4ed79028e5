/*
 * Drives the KDS settings page over HTTP for the tests, keeping a list of its form controls
 * between requests. Every GET or POST response goes through Read, which replaces the whole list by
 * scraping input and select tags out of the returned HTML. Tests then edit that list with Tick and
 * Set, and PostBack or Click sends every field marked On. A change made to the list is lost at the
 * next request unless it was sent and the page echoes it back. The one HttpClient keeps its
 * cookies, so the page's session lasts across requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace KdsSetting.Tests
{
    // Opens the page and posts its form back as a browser does: the fields of the last response,
    // the ticked boxes, the selected options, the session cookie, and the clicked button or __EVENTTARGET.
    public class Browser
    {
        /// <summary>
        /// One scraped control; On says whether it is sent on post: a checked box or radio, a
        /// select's chosen option, or any hidden or text input.
        /// </summary>
        class Field
        {
            public string Name, Value, Type;
            public bool On;
        }

        /// <summary>
        /// KDS_URL overrides the page address; Open appends its query string to it.
        /// </summary>
        static readonly string Url = Environment.GetEnvironmentVariable("KDS_URL") ?? "http://127.0.0.1:18080/Preferences/settingKDS.aspx";
        readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        List<Field> fields = new List<Field>();

        public string Html { get; private set; }
        public HttpResponseMessage Response { get; private set; }

        public Browser()
        {
            Open();
        }

        public void Open(string query = "")
        {
            Read(client.GetAsync(Url + query).Result);
        }

        public void Tick(string list, string value, bool on = true)
        {
            // Item names look like chkListGroup$0, so matching the list name plus $ keeps other
            // controls with a longer name out; Single throws unless exactly one item of the list
            // has this value.
            fields.Single(f => f.Name.StartsWith(list + "$") && f.Value == value).On = on;
        }

        public void Set(string name, string value, int index = 0)
        {
            var named = fields.Where(f => f.Name == name).ToList();
            // A radio group shares one name, so every member is set and only the one whose value
            // matches stays On; for other controls, index picks among repeated names, such as the
            // second table row's txtDelay. Throws if no field has the name.
            if (named[0].Type == "radio")
                named.ForEach(f => f.On = f.Value == value);
            else
                named[index].Value = value;
        }

        public void PostBack(string target)
        {
            // Mimics an ASP.NET auto-postback: the control goes into __EVENTTARGET and no button
            // is sent.
            Set("__EVENTTARGET", target);
            Post(null);
        }

        public void Click(string button)
        {
            // An empty __EVENTTARGET makes the post a button submit; the button is added by hand
            // because submit inputs are never On.
            Set("__EVENTTARGET", "");
            Post(fields.Single(f => f.Name == button));
        }

        public List<string> Items(string list, bool tickedOnly = false)
        {
            // Sorts by the number after the $ as an integer, so chkListProduct$10 follows $9
            // rather than $1; int.Parse throws if a name has anything else there.
            return fields.Where(f => f.Name.StartsWith(list + "$") && (f.On || !tickedOnly)).OrderBy(f => int.Parse(f.Name.Substring(list.Length + 1))).Select(f => f.Value).ToList();
        }

        public string Selected(string name, int index = 0)
        {
            // index counts only the On fields of that name; ElementAt throws
            // ArgumentOutOfRangeException past the last one, which a report test relies on.
            return fields.Where(f => f.Name == name && f.On).ElementAt(index).Value;
        }

        void Post(Field button)
        {
            // Only On fields are sent, as a browser leaves out unticked boxes.
            var form = fields.Where(f => f.On).Select(f => new KeyValuePair<string, string>(f.Name, f.Value)).ToList();
            if (button != null)
                form.Add(new KeyValuePair<string, string>(button.Name, button.Value));
            Read(client.PostAsync(Url, new FormUrlEncodedContent(form)).Result);
        }

        void Read(HttpResponseMessage response)
        {
            Response = response;
            Html = response.Content.ReadAsStringAsync().Result;
            fields = new List<Field>();
            // Singleline lets a select body span lines; the lazy body ends at the first closing
            // select tag.
            foreach (Match control in Regex.Matches(Html, @"<input\s[^>]*>|<select\s[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                string tag = Regex.Match(control.Value, "^<[^>]*>").Value;
                string name = Attribute(tag, "name");
                if (name == null) continue;
                if (tag.StartsWith("<select"))
                {
                    var options = Regex.Matches(control.Groups[1].Value, "<option[^>]*>").Select(m => m.Value).ToList();
                    // With no option marked selected the first option is sent, as a browser does;
                    // a select with no options is kept but not sent.
                    string option = options.FirstOrDefault(o => o.Contains("selected")) ?? options.FirstOrDefault();
                    fields.Add(new Field { Name = name, Value = option == null ? "" : Attribute(option, "value"), Type = "select", On = option != null });
                    continue;
                }
                string type = Attribute(tag, "type");
                fields.Add(new Field
                {
                    Name = name,
                    Value = Attribute(tag, "value") ?? "",
                    Type = type,
                    On = type == "hidden" || type == "text" || ((type == "checkbox" || type == "radio") && tag.Contains("checked")),
                });
            }
        }

        static string Attribute(string tag, string name)
        {
            // Matches the attribute only after whitespace and only in double or single quotes;
            // just one of groups 2 and 3 matched, so joining them yields its text. An unquoted or
            // missing attribute gives null.
            var match = Regex.Match(tag, @"\s" + name + @"=(""([^""]*)""|'([^']*)')");
            return match.Success ? WebUtility.HtmlDecode(match.Groups[2].Value + match.Groups[3].Value) : null;
        }
    }
}
