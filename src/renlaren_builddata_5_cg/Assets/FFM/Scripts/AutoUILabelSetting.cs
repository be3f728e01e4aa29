using UnityEngine;

public class AutoUILabelSetting : MonoBehaviour {

	public UIFont[] setedFont;
	public UIFont[] matchFont;

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// setedFont and matchFont are parallel. Returns the match for the first name that matches, or
	/// null.
	/// </summary>
	public UIFont GetMatchFont(string name){

		int size = 0;
		int index = 0;
		while (index < setedFont.Length) {
			if(name.CompareTo(setedFont[index].name) == 0){
				break;
			}
			++index;
			++size;
		}

		if (size >= setedFont.Length) {
			return null;
		}

		return matchFont [size];
	}
}
