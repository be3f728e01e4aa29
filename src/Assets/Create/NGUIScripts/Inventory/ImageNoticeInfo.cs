/// <summary>
/// Title, image URL, link URL and platform number of one image notice.
/// </summary>
public struct ImageNoticeInfo
{
	public string Title;
	public string ImgUrl;
	public string LinkUrl;
	public int Platform;
}
