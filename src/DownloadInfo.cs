/// <summary>
/// Holds one download's index, file info and WebClient, and formats its progress as padded
/// percentage text.
/// </summary>
public class DownloadInfo
{
	public int 			index;
	public DeliverFileInfo 	info;
	public WebClient	www;

	public string getProgressText {
		get {
			if (this.www == null) {
				return string.Empty;
			} else {
				return string.Format("{0, 3}%", (int)(this.www.progress * 100f));
			}
		}
	}
}
