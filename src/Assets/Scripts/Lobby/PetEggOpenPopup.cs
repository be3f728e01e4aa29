/*
 * Plays the pet egg opening sequence and then shows the pet that came out. Load resets the
 * visuals, fills the result panel through InitItemUI and starts ShowPetEggOpen. That coroutine
 * pauses lobby music, plays the egg animation for the grade, then reveals the result with a tween.
 * m_waitShowReward stays true for the whole sequence, and ClosePopup ignores requests while it is
 * set, so no button can dismiss the popup mid-animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PetEggOpenPopup : Popup 
{
	#region Property

	/// <summary>
	/// Animator state name played on both egg animators, so both controllers need a state with this
	/// name.
	/// </summary>
	const string kAnimStatusString = "PetEggGacha";
	public GameObject m_uiPetEggNormal;
	public Animator m_uiPetEggNormalAnimator;
	public GameObject m_uiPetEggSpecial;
	public Animator m_uiPetEggSpecialAnimator;
	public UISpriteAnimation m_uiResultEffect;
	public TweenController m_tween;
	public UILabel m_uiName;
	public UISprite m_uiGrade;
	public UILabel m_uiDescription;
	public UILabel m_uiSkillDescription;
	public UISprite m_uiIconPet;
	public UnityEngine.GameObject m_uiIconNew;
	public UnityEngine.GameObject m_uiIconUpgrade;
	public UnityEngine.GameObject m_uiBtOk;
	public UnityEngine.GameObject m_uiBtOkSelect;

	/// <summary>
	/// Seconds the egg animation gets before the result appears. The close lock lasts this time
	/// plus one second, 4.6 seconds by default.
	/// </summary>
	public float m_animationTime = 3.6f;
	private int m_itemId;
	private bool m_waitShowReward;

	#endregion	// Property

	#region Method
    
	/// <summary>
	/// Everything starts hidden so nothing shows before Load runs.
	/// </summary>
	private void Awake()
	{
		m_uiResultEffect.gameObject.SetActive(false);
		m_uiPetEggNormal.SetActive(false);
		m_uiPetEggSpecial.SetActive(false);
		m_tween.gameObject.SetActive(false);
		m_uiIconNew.SetActive(false);
		m_uiIconUpgrade.SetActive(false);
	}
	
	public void Load(Const.PetEggGradeType grade, int resultItemId, bool isNew)
	{
		m_uiResultEffect.gameObject.SetActive(false);
		m_uiPetEggNormal.SetActive(false);
		m_uiPetEggSpecial.SetActive(false);
		m_tween.gameObject.SetActive(false);
		
		m_itemId = resultItemId;
		InitItemUI(resultItemId, isNew);
		// Started by name, so ShowPetEggOpen must keep its name.
		StartCoroutine("ShowPetEggOpen", grade);
	}
	
	IEnumerator ShowPetEggOpen(Const.PetEggGradeType grade)
	{
		m_waitShowReward = true;

        // main_bgm 일시 정지
        LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
        if (lobby)
        {
            lobby.PauseBgm();
        }

        SoundManager.Instance.PlaySoundPetEgg();

		// kGradeBC uses the normal egg, and kGradeAB and kGradeSA use the special one. Any other
		// grade shows neither egg but still waits the full time.
		switch(grade) {
		case Const.PetEggGradeType.kGradeBC:
			m_uiPetEggNormal.SetActive(true);
			m_uiPetEggSpecial.SetActive(false);
			// Layer -1 with normalized time 0 restarts the state from its first frame, even if the
			// animator was already in that state.
			m_uiPetEggNormalAnimator.Play(kAnimStatusString, -1, 0f);
			break;
		case Const.PetEggGradeType.kGradeAB:
        case Const.PetEggGradeType.kGradeSA:
			m_uiPetEggNormal.SetActive(false);
			m_uiPetEggSpecial.SetActive(true);
			m_uiPetEggSpecialAnimator.Play(kAnimStatusString, -1, 0f);
			break;
		}


		yield return new WaitForSeconds(m_animationTime);

        m_uiPetEggNormal.gameObject.SetActive(false);
        m_uiPetEggSpecial.gameObject.SetActive(false);

        m_tween.gameObject.SetActive(true);
		m_tween.PlayTweenOpenAnim();

        yield return new WaitForSeconds(1);
        
        // lobby was fetched before the waits, so music resumes on the same scene object that was
        // paused. If there was no lobby, music is left untouched.
        if (lobby)
        {
            lobby.ResumeBgm();
        }
        m_waitShowReward = false;
    }

	private void InitItemUI(int itemId, bool isNew)
	{
        // 팝업 버튼 설정
        if (!ItemCategoryInfo.Instance.IsSelected(Const.ItemCategory.kPet, itemId))
        {
            // The select button is offered only when this pet is not already the selected one.
            m_uiBtOk.SetActive(false);
            m_uiBtOkSelect.SetActive(true);
        }
        else
        {
            m_uiBtOk.SetActive(true);
            m_uiBtOkSelect.SetActive(false);
        }

		ShopItem shopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kPet, itemId);
		if(shopItem != null) {
			m_uiName.text = shopItem.Name;
			// The grade maps to a class mark sprite, from S to classMark_001 through C to
			// classMark_004. Other grades keep the previous sprite.
			switch((Const.GradeType)shopItem.Grade)
			{
			case Const.GradeType.kGradeS:
				m_uiGrade.spriteName = "classMark_001";
				break;
			case Const.GradeType.kGradeA:
				m_uiGrade.spriteName = "classMark_002";
				break;
			case Const.GradeType.kGradeB:
				m_uiGrade.spriteName = "classMark_003";
				break;
			case Const.GradeType.kGradeC:
				m_uiGrade.spriteName = "classMark_004";
				break;
			}
		}
		else
		{
			m_uiGrade.gameObject.SetActive(false);
			m_uiIconNew.SetActive(false);
			m_uiIconUpgrade.SetActive(false);
		}

		// These assignments come after the null branch, so the New and Upgrade icons always end up
		// set from isNew: a new pet shows New, an owned one shows Upgrade.
		m_uiIconNew.SetActive(isNew);
		m_uiIconUpgrade.SetActive(isNew==false);
		m_uiDescription.text = ItemCategoryInfo.Instance.GetItemDescription(Const.ItemCategory.kPet, itemId);
		m_uiSkillDescription.text = ItemCategoryInfo.Instance.GetSkillDescription(Const.ItemCategory.kPet, itemId);
		// The sprite name zero-pads the id to three digits: id 7 gives pet_007, and id 1234 gives
		// pet_1234.
		m_uiIconPet.spriteName = string.Format("pet_{0:000}", itemId);
	}
	
	public void OnBtMessage(GameObject go)
	{
		switch (go.name)
		{
		case "Bt_Ok":
        case "Bt_Close":
			ClosePopup();
			break;
		case "Bt_Select":
        {
				LobbyScene scene = SceneManager.Instance.GetLobbyScene();
				
				if (scene)
				{
					// The selection is applied even while the animation lock is on; only the close
					// that follows is ignored then.
					scene.SelectItem(Const.ItemCategory.kPet, m_itemId);
				}
				ClosePopup();
			}
			break;
		}
	}

    public override void ClosePopup()
    {
        if (!m_waitShowReward)
        {
            base.ClosePopup();
        }
    }

	#endregion	// Method
}
