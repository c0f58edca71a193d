// Stand-in for the SysFont plug-in: UISysFontLabel, an NGUI widget that renders text with the phone's native font.
// Here it keeps its text and font size (nothing is drawn).
public class UISysFontLabel : UIWidget {
	public string Text { get; set; }
	public int FontSize { get; set; }
}
