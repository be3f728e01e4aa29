/*
 * Singleton holding two image notice lists, a general one and one for new users. The lists are
 * exposed by reference, so callers fill and clear them directly. After Release, the next access
 * starts with new empty lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class NoticeInfo{
	private NoticeInfo(){}
	
	private static NoticeInfo m_Instance = null;

	public List<ImageNoticeInfo> ImageNoticeList
	{
		get { return m_imageNoticeList; }
	}
    private List<ImageNoticeInfo> m_imageNoticeList = new List<ImageNoticeInfo>();

    public List<ImageNoticeInfo> ImageNoticeNewUserList
    {
        get { return m_imageNoticeNewUserList; }
    }
    private List<ImageNoticeInfo> m_imageNoticeNewUserList = new List<ImageNoticeInfo>();
	
    public static NoticeInfo Instance
	{
		get
		{
            if (m_Instance == null)
            {
                m_Instance = new NoticeInfo();
            }
			return m_Instance as NoticeInfo;
		}
	}
	
	static public void Release()
	{
		m_Instance = null;
	}
}
