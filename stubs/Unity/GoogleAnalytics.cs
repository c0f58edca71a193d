// Stand-in for the Google Analytics plug-in (GoogleAnalytics, GAEvent): events are kept in a list; Dispatch marks them sent.
using System.Collections.Generic;

public class GAEvent {
	public string category { get; private set; }
	public string action { get; private set; }
	public string label { get; private set; }
	public bool sent;

	public GAEvent(string category, string action, string label = null) {
		this.category = category;
		this.action = action;
		this.label = label;
	}
}

public class GoogleAnalytics {
	static GoogleAnalytics s_instance;
	public static GoogleAnalytics Instance {
		get { return s_instance ?? (s_instance = new GoogleAnalytics()); }
	}

	public readonly List<GAEvent> events = new List<GAEvent>();

	public void Add(GAEvent gaEvent) {
		events.Add(gaEvent);
	}

	public void Dispatch() {
		// No hit leaves the process; events stay listed.
		foreach (GAEvent e in events)
			e.sent = true;
	}
}
