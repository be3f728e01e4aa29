/*
 * Routes a character skill to its handler. The handler switches the effect on for the friend or
 * the player through GameGlobalManager, then asks GameScene to show the skill effect. The
 * experience, fruit and gold skills have no handler here. IsCharacterSkillGauge tells callers
 * which skill types use a skill gauge, and TransformAllEnemy turns enemies below a set height into
 * a named drop item.
 */
using UnityEngine;

public class SkillManager : MonoBehaviour {
    void Start() {
    }

    /// <summary>
    /// skillParam is passed unchanged to each handler, and its meaning depends on the skill;
    /// unlisted types are ignored.
    /// </summary>
    public void UseSkill(Const.CharacterSkillType skillType, float skillParam, bool isFriend) {
        switch (skillType) {
        case Const.CharacterSkillType.kExpUp:
        case Const.CharacterSkillType.kFruitPlus:
        case Const.CharacterSkillType.kGoldUp: 
            break;
        case Const.CharacterSkillType.kSkillPunch:
            StartSkillSkillPunch(skillParam, isFriend);
            break;
        case Const.CharacterSkillType.kTripleShot:
            StartSkillTripleShot(skillParam, isFriend);
            break;
        case Const.CharacterSkillType.kMagnet:
            StartSkillMagnet(skillParam, isFriend);
            break;
        case Const.CharacterSkillType.kCokeMania:
            StartSkillCokeMania(skillParam, isFriend);
            break;
        case Const.CharacterSkillType.kItemBox:
            // ItemBox and LaserBeam share StartSkillMissile, but only LaserBeam passes showGauge
            // as true, so only it sets the gauge spend time.
            StartSkillMissile(skillType, "ItemBox", skillParam, isFriend, false);
            break;
        case Const.CharacterSkillType.kShield:
            StartSkillCounterShield(skillParam, isFriend);
            break;
        case Const.CharacterSkillType.kLaserBeam:
            StartSkillMissile(skillType, "LaserBeam", skillParam, isFriend, true);
            break;
        case Const.CharacterSkillType.kAlchemy:
            StartSkillAlchemy(skillParam, isFriend);
            break;
        default:
            break;
        }
    }
    
    /// <summary>
    /// name selects the GameItemInfo whose ObjectName is dropped. Each active Enemy-tagged object
    /// with a world y under 460 and an Enemy component is returned to the pool. A pooled explosion
    /// takes its local position, and one drop item is left there.
    /// </summary>
    public void TransformAllEnemy(string name) {
        GameItemInfo info = ResourceManager.Instance.GetGameItemInfo(name);
        GameObject[] array = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject refObject in array) {
            if (refObject.activeSelf) {
                // Enemies at or above a y of 460 are left untouched.
                if (refObject.transform.position.y < 460.0f) {
                    Enemy refEnemy = refObject.GetComponent<Enemy>();
                    if (refEnemy) {
                        ObjectPoolManager.Instance.ReturnPoolObject(refEnemy.gameObject);

                        EffectInfo ein = ResourceManager.Instance.GetEffectInfo("enemy_explosion");
                        GameObject o = ObjectPoolManager.Instance.GetPoolObject(ein.ObjectName);
                        o.transform.localPosition = refEnemy.transform.localPosition;

                        // The item drops with zero initial velocity.
                        GameGlobalManager.Instance.DropItemManager.CreateDropItem(info.ObjectName, refEnemy.transform.localPosition, Vector2.zero);
                    }
                }
            }
        }
    }

    private void StartSkillTripleShot(float skillParam, bool isFriend) {
        if (isFriend) {
            GameGlobalManager.Instance.Friend.SetTripleOn(skillParam);
        }
        else {
            GameGlobalManager.Instance.Player.SetTripleOn(skillParam);
        }

        GameGlobalManager.Instance.GameScene.ShowSkillEffect(Const.CharacterSkillType.kTripleShot, isFriend);
    }

    private void StartSkillSkillPunch(float skillParam, bool isFriend) {
        if (isFriend) {
            GameGlobalManager.Instance.Friend.SetSkillPunchOn(skillParam);
        }
        else {
            GameGlobalManager.Instance.Player.SetSkillPunchOn(skillParam);
        }

        GameGlobalManager.Instance.GameScene.ShowSkillEffect(Const.CharacterSkillType.kTripleShot, isFriend);
    }

    /// <summary>
    /// Only the player strengthens the magnet range; a friend's magnet only shows the effect.
    /// </summary>
    private void StartSkillMagnet(float skillParam, bool isFriend) {
        if (isFriend == false) {
            StrengthenMagnet(skillParam);
        }
        GameGlobalManager.Instance.GameScene.ShowSkillEffect(Const.CharacterSkillType.kMagnet, isFriend);
    }
    
    private void StrengthenMagnet(float skillParam) {
        GameGlobalManager.Instance.GameScene.UpdateMagnetRange(skillParam);
    }
        
    private void StartSkillCounterShield(float skillParam, bool isFriend) {
        if (isFriend) {
            GameGlobalManager.Instance.Friend.SetCounterShield(skillParam);
        }
        else {
            GameGlobalManager.Instance.Player.SetCounterShield(skillParam);
        }

        GameGlobalManager.Instance.GameScene.ShowSkillEffect(Const.CharacterSkillType.kShield, isFriend);
    }
    
    private void StartSkillCokeMania(float skillParam, bool isFriend) {
        if (isFriend) {
            GameGlobalManager.Instance.Friend.SetSkillGaugeSpendTime(skillParam);
        }
        else {
            GameGlobalManager.Instance.Player.SetSkillGaugeSpendTime(skillParam);
        }
        
        // The booster time is set for either side, not only for the player.
        GameGlobalManager.Instance.GameScene.SetBoosterTime(skillParam, 2.5f, false);
        GameGlobalManager.Instance.GameScene.ShowSkillEffect(Const.CharacterSkillType.kCokeMania, isFriend);
    }

    /// <summary>
    /// Returns silently, with no effect and no gauge change, if the missile info or a pooled object
    /// is not available. The pooled object must carry a SkillMissileBase.
    /// </summary>
    private void StartSkillMissile(Const.CharacterSkillType skillType, string name, float skillParam, bool isFriend, bool showGauge) {
        SkillMissileInfo info = ResourceManager.Instance.GetSkillMissileInfo(name);
        if (info == null) {
            return;
        }
        
        GameObject o = ObjectPoolManager.Instance.GetPoolObject(info.ObjectName);
        if (o == null) {
            return;
        }
        
        SkillMissileBase refBase = o.GetComponent<SkillMissileBase>();
        refBase.Init(skillParam, isFriend);
        GameGlobalManager.Instance.GameScene.ShowSkillEffect(skillType, isFriend);
        
        if (showGauge) {
            if (isFriend) {
                GameGlobalManager.Instance.Friend.SetSkillGaugeSpendTime(skillParam);
            }
            else {
                GameGlobalManager.Instance.Player.SetSkillGaugeSpendTime(skillParam);
            }
        }
    }
    
    private void StartSkillAlchemy(float skillParam, bool isFriend) {
        GameGlobalManager.Instance.GameScene.ShowSkillEffect(Const.CharacterSkillType.kAlchemy, isFriend);
    }
    
    /// <summary>
    /// Types not listed fall through the default case and return false.
    /// </summary>
    public bool IsCharacterSkillGauge(Const.CharacterSkillType type) {
        switch (type) {
        case Const.CharacterSkillType.kExpUp:
        case Const.CharacterSkillType.kFruitPlus:
        case Const.CharacterSkillType.kGoldUp:
        case Const.CharacterSkillType.kMagnet: return false;
        case Const.CharacterSkillType.kShield:
        case Const.CharacterSkillType.kSkillPunch:
        case Const.CharacterSkillType.kCokeMania:
        case Const.CharacterSkillType.kItemBox:
        case Const.CharacterSkillType.kLaserBeam:
        case Const.CharacterSkillType.kTripleShot:
        case Const.CharacterSkillType.kAlchemy: 
            return true;
        default: break;
        }
        return false;
    }
}
