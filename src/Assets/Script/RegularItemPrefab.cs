using UnityEngine;

/// <summary>
/// Drop schedule for one category: drops at nextDropPoint, which then grows by interval, e.g. 100
/// and 50 give drops at 100, 150, 200.
/// </summary>
[System.Serializable]
public class RegularItemPrefab 
{
    public Const.GameItemCategory category;     // 종류
    public float nextDropPoint;                 // 지정한 포인트에 도달했을 경우 드랍
    public float interval;                      // nextDropPoint에 + 될 값
}
