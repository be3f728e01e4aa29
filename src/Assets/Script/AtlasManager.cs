/*
 * Keeps three groups of UIAtlas references, each paired with an array of resource paths, and lets
 * callers swap all of them in one call. Reload runs each group by index. It loads the prefab at
 * the matching path through ResourceManager and sets the existing atlas's replacement to the
 * loaded one.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AtlasManager : MonoBehaviour 
{
    public UIAtlas[] m_uiAtlasUI = null;
    public UIAtlas[] m_uiAtlasIcon = null;
    public UIAtlas[] m_uiAtlasCharacter = null;

    public string[] m_uiAtlasUIPath = null;
    public string[] m_uiAtlasIconPath = null;
    public string[] m_uiAtlasCharacterPath = null;

	#region System
    /// <summary>
    /// The first instance to wake becomes the shared Instance; later instances leave it unchanged.
    /// </summary>
    public static AtlasManager Instance = null;
    private void Awake()
    {
        if( Instance == null )
            Instance = this;
    }
	
    private void OnDestory()
    {
        if( Instance == this )
            Instance = null;
    }
	#endregion

    #region Public
    public void Reload()
    {
        Reload( m_uiAtlasUI, m_uiAtlasUIPath );
        Reload( m_uiAtlasIcon, m_uiAtlasIconPath );
        Reload( m_uiAtlasCharacter, m_uiAtlasCharacterPath );
    }

    // 리소스 로드
    public void Reload( UIAtlas[] atlas, string[] path )
    {
        // Paths are read by the atlas index, so path needs at least as many entries as atlas.
        // Entries whose resource fails to load, or that lack a UIAtlas component, keep their
        // current replacement.
        for( int i = 0; i < atlas.Length; i++ )
        {
            GameObject res = ResourceManager.Instance.LoadResource( path[i], typeof( GameObject ) ) as GameObject;
            if( res == null )
                continue;

            UIAtlas uiAtlas = res.GetComponent<UIAtlas>();
            if( uiAtlas == null )
                continue;

            atlas[i].replacement = uiAtlas;
        }
    }
    #endregion

    private void Update()
    {
    }
}
