// Stand-in for Unity 4's WWW and WWWForm: a real HTTP request, made at once (the frame loop has no real time).
// Only hosts mapped by the Player (Engine.MapHost, to a loopback port) are reached; any other host fails.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW
	{
		static readonly HttpClient m_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }

		public WWW(string url, WWWForm form)
		{
			text = "";
			Uri uri = new Uri(url);
			string target;
			if (!Engine.m_hosts.TryGetValue(uri.Host, out target)) { error = "Couldn't resolve host '" + uri.Host + "'"; return; }
			try {
				HttpResponseMessage r = m_client.PostAsync("http://" + target + uri.PathAndQuery, new FormUrlEncodedContent(form.m_fields)).Result;
				text = r.Content.ReadAsStringAsync().Result;
				if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception e) { error = e.GetBaseException().Message; }
		}
	}
}
