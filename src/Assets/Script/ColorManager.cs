/*
 * Holds color tables set in the inspector and checks their sizes on Awake. It expects 7 fruit
 * colors and 4 each for deco names and deco skills, and logs an error for any other count without
 * stopping.
 */
using UnityEngine;

public class ColorManager : MonoBehaviour 
{
    public Color[] m_fruitColor;
    public Color[] m_decoNameColor;
    public Color[] m_decoSkillColor;

    #region System
    public static ColorManager Instance = null;
    private void Awake()
    {
        if( Instance == null )
            Instance = this;

        if( m_fruitColor.Length != 7 )
            Logger.LogError( "fruit color count not equal ( prefabs/EventInitializer - uiPanel[0] )" );

        if( m_decoNameColor.Length != 4 )
            Logger.LogError( "deco color count not equal ( prefabs/EventInitializer - uiPanel[1] )" );

        if( m_decoSkillColor.Length != 4 )
            Logger.LogError( "deco skill color count not equal ( prefabs/EventInitializer - uiPanel[2] )" );
    }

    private void OnDestory()
    {
        if( Instance == this )
            Instance = null;
    }
    #endregion

    #region Public
    public Color GetFruitColor( int fruitId )
    {
        // Fruit ids are 1-based, so id 1 returns m_fruitColor[0]; id 0 or any id above the array
        // length is out of range.
        return m_fruitColor[fruitId - 1];
    }
    #endregion
}
