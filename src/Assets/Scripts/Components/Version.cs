/*
 * Holds the app's version numbers in a lazily created singleton and turns them into resource
 * paths, asset bundle list names and a display string. Release drops the instance, so the next
 * Instance access builds a new one with the field defaults.
 */
using UnityEngine;

public class Version
{
    private static Version m_Instance = null;
    public static Version Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new Version();
                return m_Instance;
            }

            return m_Instance;
        }
    }
    public static void Release()
    {
        m_Instance = null;
    }

    public int MajorVersion = 1;
    public int BinaryVersion = 22;
    public int ResourceVersion;
		        
    public int QA_TestVersion;
    public int ResourceVersionByServer;
    public string ResourceFolderVersion;

    // 에셋번들 리스트 파일 이름
    public static string kAssetBundleFileName_Android = "AssetBundlesFileList_Android.xml";
    public static string kAssetBundleFileName_iOS = "AssetBundlesFileList_iOS.xml";
    public static string kAssetBundleFileName_Windows = "AssetBundlesFileList_Windows.xml";

    //플랫폼
    public static string kDeviceName_Android = "Android";
    public static string kDeviceName_iOS = "iOS";
    public static string kDeviceName_Windows = "Windows";

    public string ResourceListPathByServer
    {
        get
        {
            // Example: folder "res" and server version 7 give "res/007/"; the version is
            // zero-padded to three digits.
            return string.Format("{0}/{1:000}/",
                ResourceFolderVersion,
                ResourceVersionByServer);
        }
    }

    public string ResourceUpdatePath
    {
        get
        {
            // The device segment here and AssetBundleFileName below use the Android names on every
            // platform, for example "res/012/Android/".
            string deviceName = string.Empty;

            deviceName = kDeviceName_Android;

            return string.Format("{0}/{1:000}/{2}/",
                ResourceFolderVersion,
                ResourceVersion,
                deviceName);
        }
    }

    public string AssetBundleFileName
    {
        get
        {
            return kAssetBundleFileName_Android;
        }
    }

    public string ShowVersion
    {
        get
        {
            // Release servers show "1.22.012"; other servers append the QA number padded to two
            // digits and the server name, as in "1.22.012_03_name".
            if (NetworkManager.Instance.ServerType == NetworkManager.GameServerType.kRelease)
            {
                return string.Format("{0}.{1:00}.{2:000}",
                    MajorVersion, BinaryVersion, ResourceVersion);
            }
            else
            {
                return string.Format("{0}.{1:00}.{2:000}_{3:00}_{4}",
                    MajorVersion, BinaryVersion, ResourceVersion, QA_TestVersion, NetworkManager.Instance.ServerName);
            }
        }
    }
}
