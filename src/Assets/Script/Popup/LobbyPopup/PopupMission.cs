using UnityEngine;

/// <summary>
/// 팝업 파라미터
/// </summary>
public class PopupParam
{
	/// <summary>
	/// 어디서 왔는지 클라이언트에서 처리할 일이 있으면 사용될 수 있다.
	/// </summary>
    public Const.PopupType PopupType = Const.PopupType.kInvalid;
}
