using UnityEngine;

// The publisher's app : its main page holds the player's profile
public class App
{
	private static App m_Instance = null;
	public static App Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = new App();

			return m_Instance;
		}
	}

	public void Main()
	{
		Application.OpenURL(NetworkManager.Instance.SysURL);
	}
}
