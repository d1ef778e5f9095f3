/// <summary>
/// 配信ファイル情報
/// </summary>
public class DeliverFileInfo
{
    public string dir;	// 相対パス(/バンドルディレクトリ) + ファイル名
    public string path;	// 相対パス(/バンドルディレクトリ)
    /// <summary>
    /// This starts false at construction, and Mark sets it true. Nothing here resets it, and
    /// isMarked only reads it.
    /// </summary>
    bool _needToDownload;	// ファイルが更新確認対象かどうか

    /// <summary>
    /// Both strings are stored exactly as given.
    /// </summary>
    public DeliverFileInfo(string dir_, string path_)
    {
        dir = dir_;
        path = path_;
        _needToDownload = false;
    }

    public void Mark()
    {
        _needToDownload = true;
    }

    public bool isMarked()
    {
        return _needToDownload;
    }
}
