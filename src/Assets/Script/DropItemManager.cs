/*
 * Spawns pickups and boxes from the object pool and decides what an enemy drops.
 * CreateDropItemFromEnemy builds a name list through GetDropItemFromEnemy: fruit first, then the
 * enemy's own drop table, then a weighted roll over m_randomGameItemLsit. For base enemies without
 * fruit, an appointed item or a stage item replaces that list. Every spawn ends in CreateDropItem.
 * Init must run before any roll, because it fills the weighted list. The four special categories
 * share cooldown state through CheckCoolTime, keyed by category and measured in distance.
 */
using UnityEngine;
using System.Collections.Generic;
public class DropItemManager : MonoBehaviour
{
	/// <summary>
	/// Scheduled drops. Each entry fires once the run distance passes its nextDropPoint, and then
	/// pushes that point forward by its interval.
	/// </summary>
	public RegularItemPrefab[] m_appointedItemArray;		
	/// <summary>
	/// Minimum distance that must pass between two drops of the same special category before
	/// CheckCoolTime allows another.
	/// </summary>
	public float m_specialItemCoolTimeDistance;

	/// <summary>
	/// Last stage entry acted on, compared by reference so that each entry spawns only once even
	/// though it is looked up on many calls.
	/// </summary>
	StageBoxInfo m_lastStageBoxInfo = null;
	StageItemInfo m_lastStageItemInfo = null;
	/// <summary>
	/// Distance of the last allowed drop, indexed by the category cast to int, so category values
	/// must stay below 14. A value of 0 means the category has not dropped yet.
	/// </summary>
	float [] m_specialItemRecord = new float[14];

	/// <summary>
	/// Items whose DropProb is above zero. In rush mode an item is only rolled if it was admitted
	/// here by its normal DropProb.
	/// </summary>
	List<GameItemInfo> m_randomGameItemLsit = new List<GameItemInfo>();

	/// <summary>
	/// Rebuilds the weighted drop pool from the item table; until this runs, GetRandomItem finds
	/// nothing and returns null.
	/// </summary>
	public void Init()
	{
		m_randomGameItemLsit.Clear();

		foreach(var pair in ResourceManager.Instance.GameItemInfo.Data){
			if(pair.Value.DropProb > 0){
				m_randomGameItemLsit.Add(pair.Value);
			}
		}
	}
	// Use this for initialization
	void Start ()
	{
		m_lastStageBoxInfo = null;
		m_lastStageItemInfo = null;
	}

	/// <summary>
	/// Takes an object from the pool, moves it to position, gives it an initial push and resets any
	/// Item or Box component on it, so pooled objects start fresh.
	/// </summary>
	public GameObject CreateDropItem(string objectName, Vector3 position, Vector2 force)
	{

		GameObject dropItem = ObjectPoolManager.Instance.GetPoolObject(objectName);
		
		Vector3 pos = position;
		// Keeps the pooled object's own z, so drops stay on their layer whatever z the caller
		// passes.
		pos.z = dropItem.transform.localPosition.z;
		dropItem.transform.localPosition = pos;

		MovingObject moving = dropItem.GetComponent<MovingObject>();
		if(moving)moving.SetAdditionalSpeed(force.x, force.y);

		Item item = dropItem.GetComponent<Item>();
		if(item)item.Init ();

		Box box = dropItem.GetComponent <Box>();
		if(box){
			box.Init ();
		}

		return dropItem;
	}

	/// <summary>
	/// Fans out multiple drops by their order. Order 0 gives (0, 200). Order 2 gives x from -100 to
	/// 98 in steps of 2 and y of 300, so later drops fly wider and higher.
	/// </summary>
	public GameObject CreateDropItem(string objectName, Vector3 position, int order)
	{
		return CreateDropItem( objectName, position, new Vector2(Random.Range(-50,50) * order, order * 50 + 200));
	}

	/// <summary>
	/// Spawns everything an enemy leaves behind, plus extras from point magic and the two player or
	/// friend skills.
	/// </summary>
	public void CreateDropItemFromEnemy(Enemy enemy, int distance)
	{
		List<string> objectName;
		GetDropItemFromEnemy(enemy, distance, out objectName);

		int count = objectName.Count;

		// When nothing is listed, the method returns here, so point bonus and skill extras are
		// also skipped.
		if(count == 0)return;

		int curDistance = (int)GameGlobalManager.Instance.GameScene.Distance;
		// Only plain base enemies without fruit can give appointed or stage items, and either of
		// them replaces the whole normal drop.
		if(enemy.Category == Const.EnemyCategory.kBase && enemy.FruitId == 0)
		{
			if (CheckAppointedItem(curDistance, enemy.transform.position))
				return;
			
			if (CheckStageItem(curDistance, enemy.transform.position))
				return;
		}

		for (int i = 0; i < count; ++i)
			CreateDropItem(objectName[i], enemy.transform.position, i);

		if(GameGlobalManager.Instance.GameScene.PointMagicOn){
			GameItemInfo info = ResourceManager.Instance.GetGameItemInfo("pointbonus");
			// The three bonus points continue the order numbering after the regular drops, so they
			// fan out beyond them.
			for (int i = count; i < count + 3; ++i)
				CreateDropItem(info.ObjectName, enemy.transform.position, i);
			
		}

		if(GameGlobalManager.Instance.Player.CheckPlayerAndFriendSkill( Const.CharacterSkillType.kCokeMania)){
			// Random.Range(0,100) gives 0 to 99, so values below 12 give a 12 percent chance.
			if(Random.Range (0,100)< 12){
				Vector2 randomForce;
				randomForce.x = Random.Range(-100, 100);
				randomForce.y = Random.Range(400, 500);
				
				
				GameItemInfo itemInfo = ResourceManager.Instance.GetGameItemInfo("coke");
				CreateDropItem(itemInfo.ObjectName, enemy.transform.position, randomForce);
			}
		}
		if(GameGlobalManager.Instance.Player.CheckPlayerAndFriendSkill( Const.CharacterSkillType.kAlchemy)){
			// Same roll with a 6 percent threshold.
			if(Random.Range (0,100)< 6){
				Vector2 randomForce;
				randomForce.x = Random.Range(-100, 100);
				randomForce.y = Random.Range(400, 500);
				
				
				GameItemInfo itemInfo = ResourceManager.Instance.GetGameItemInfo("liquid");
				CreateDropItem(itemInfo.ObjectName, enemy.transform.position, randomForce);
			}
		}
			
	}

	/// <summary>
	/// Called with the current distance. It spawns a box the first time a stage box entry is
	/// returned, and does nothing for a null or repeated entry.
	/// </summary>
	public void CheckStageBox(int curDistance)
	{

		StageBoxInfo boxInfo = ResourceManager.Instance.GetStageBoxInfo(curDistance);
		if(boxInfo == null)return;
		if(boxInfo == m_lastStageBoxInfo)return;

		m_lastStageBoxInfo = boxInfo;
		CreateBox(boxInfo.Category);
	}

	void CreateBox(Const.BoxCategory category)
	{
		Vector2 createPosition;
		// Integer Random.Range gives x from -240 to 239, with a fixed spawn height of 460.
		createPosition.x = Random.Range(-240,240);

		
		createPosition.y = 460f;

		GameObject box = null;
		if(category == Const.BoxCategory.kFriendBox)
		{
			CreateFriendBox(createPosition);
		}
		else{
			BoxInfo info = ResourceManager.Instance.GetBoxInfo(category, 0);

			
			box = CreateDropItem(info.ObjectName, createPosition, Vector2.zero);


			// Pauses enemy spawning for 3 seconds after a non-friend box appears.
			GameGlobalManager.Instance.GameScene.SetNoEnemyTime(3f);

			
			Box boxScript = box.GetComponent<Box>();
			boxScript.Init();
			
		}
	}

	/// <summary>
	/// Scans the array in order and handles at most one entry whose nextDropPoint has been passed.
	/// </summary>
	bool CheckAppointedItem(int curDistance, Vector2 position)
	{
		foreach (var appointedItem in m_appointedItemArray)
		{
			if (appointedItem.nextDropPoint < curDistance)
			{
				if (IsSpecialItem(appointedItem.category))
				{
					// A special item still in cooldown ends the scan with false, so later due
					// entries wait for a later call.
					if (!CheckCoolTime((int)appointedItem.category))
						return false;
				}

				GameItemInfo info = ResourceManager.Instance.GetGameItemInfo(appointedItem.category, 0);
				CreateDropItem(info.ObjectName, position, Vector2.zero);
				// For example, nextDropPoint 500 and interval 1000 reached at 510 spawn the item
				// and set the next point to 1510.
				appointedItem.nextDropPoint = curDistance + appointedItem.interval;
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Spawns the stage's item the first time a given stage item entry appears and returns true. It
	/// returns false when there is no entry, the entry repeats, or no item matches it.
	/// </summary>
	bool CheckStageItem(int curDistance, Vector3 position)
	{
		StageItemInfo itemInfo = ResourceManager.Instance.GetStageItemInfo(curDistance);
		if (itemInfo == null)
			return false;
		if (m_lastStageItemInfo == itemInfo)
			return false;
		
		// The entry counts as used before the item lookup, so an entry with an unknown name is
		// still consumed.
		m_lastStageItemInfo = itemInfo;

		GameItemInfo info = ResourceManager.Instance.GetGameItemInfo(itemInfo.Name);
		if (info == null)
			return false;
		CreateDropItem(info.ObjectName, position, Vector2.zero);
		return true;
	}



	/// <summary>
	/// Weighted roulette over the pool, using rush weights in rush mode and normal weights
	/// otherwise.
	/// </summary>
	string GetRandomItem()
	{
		int point = 0;
		// The roll range comes from the table's DropItemProbSum rather than from the weights in
		// this list.
		int randomObjectPoint = Random.Range(0, ResourceManager.Instance.GameItemInfo.DropItemProbSum );
		int probPoint=0;
		foreach(GameItemInfo item in m_randomGameItemLsit)
		{
			if(PlayerInfo.Instance.RushMode){
				probPoint = item.DropProbRushMode;
			}
			else{
				probPoint = item.DropProb ;
			}
			if(probPoint == 0)continue;
			point += probPoint;
			// For example, weights A 10, B 5 and C 20 with a roll of 12: A gives 10, which is not
			// above 12, and B gives 15, so B is picked.
			if (randomObjectPoint < point)
			{
				if (IsSpecialItem(item.Category))
				{
					// A rejected pick goes on to the next positive weight, whose running total
					// also exceeds the roll. In the example, a blocked B gives C.
					if (!CheckCoolTime((int)item.Category))
						continue;

					// The cooldown record has already been stamped when a booster is refused here
					// outside normal mode.
					if (item.Category == Const.GameItemCategory.kBooster && !GameGlobalManager.Instance.GameScene.IsNormalMode())
						continue;
				}

				return item.ObjectName;

			}
		}
		// Reached when the roll is not below any running total or every candidate was rejected.
		return null;
	}


	/// <summary>
	/// These four categories are the ones subject to the shared distance cooldown.
	/// </summary>
	bool IsSpecialItem(Const.GameItemCategory category)
	{
		switch (category)
		{
			case Const.GameItemCategory.kBooster:
			case Const.GameItemCategory.kMagnet:
			case Const.GameItemCategory.kPunch:			
			case Const.GameItemCategory.kPointMagic:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Picks drops in priority order and stops at the first source that yields anything: fruit,
	/// then the enemy's table, then the general pool.
	/// </summary>
	void GetDropItemFromEnemy(Enemy enemy, int distance, out List<string> objectName)
	{
		objectName = new List<string>();
		if (enemy.FruitId > 0)
		{
			int getAmount = 1;
			// From a roll of 0 to 99: 0 to 4 gives 3 fruits (5 percent), 5 to 19 gives 2 (15
			// percent) and the rest gives 1.
			int addPercent = Random.Range(0, 100);
			if(addPercent < 5)
				getAmount = 3;
			else if(addPercent < 20)
				getAmount = 2;
			else
				getAmount = 1;

			// FruitId counts from 1, so FruitId 1 maps to fruit index 0.
			GameItemInfo InfoFruit = ResourceManager.Instance.GetGameItemInfo(Const.GameItemCategory.kFruit, enemy.FruitId-1);
			if (InfoFruit != null && !string.IsNullOrEmpty(InfoFruit.ObjectName))
			{
				for(int ix = 0; ix < getAmount; ++ix)
					objectName.Add(InfoFruit.ObjectName);

				if (objectName.Count > 0)
					return;
			}
		}
		
		// The ability value is truncated to int before it is passed to the enemy drop roll.
		if (ResourceManager.Instance.HasEnemyGameItemInfo(enemy.Name))
		{
			float probPoint = 0;
			bool exist = false;
			PlayerInfo.Instance.TryGetAbilityParam(Const.AbilitySkillType.kItemPointJewel, out probPoint, out exist);
			string enemyDropName = ResourceManager.Instance.GetRandomEnemyGameItem(enemy.Name, distance, (int)probPoint);
			if (!string.IsNullOrEmpty(enemyDropName))
			{
				objectName.Add(enemyDropName);
				return;
			}
		}

		// Fallback. A null result leaves the list empty, which makes the caller drop nothing.
		string itemDropName = GetRandomItem();
		if(!string.IsNullOrEmpty(itemDropName))
			objectName.Add(itemDropName);
	}

	/// <summary>
	/// Returns whether a special category may drop now and, if so, records the current distance for
	/// it.
	/// </summary>
	bool CheckCoolTime(int category)
	{
		float curDistance = GameGlobalManager.Instance.GameScene.Distance;

		float temp = 0;
		// A stored distance of 0 counts as never dropped, so a drop allowed at distance 0 leaves
		// the next check treated as a first drop too.
		if (m_specialItemRecord[category] > 0)
			temp = m_specialItemRecord[category];
		else
		{
			m_specialItemRecord[category] = curDistance;
			return true;
		}

		// With a cooldown of 300 and the last drop at 1000, distance 1200 is refused, while 1300
		// is allowed and stored.
		if (curDistance - temp < m_specialItemCoolTimeDistance)
			return false;

		m_specialItemRecord[category] = curDistance;
		return true;
	}

	public GameObject CreateTreasureBox(Vector3 position)
	{
		BoxInfo info = ResourceManager.Instance.GetBoxInfo( Const.BoxCategory.kTreasureBox, 0);
		return CreateDropItem(info.ObjectName, position, Vector2.zero);
	}

	/// <summary>
	/// Spawns the next friend's box, registers it globally and shows the notice, skipping pool push
	/// and component resets other than FriendBox.Init.
	/// </summary>
	public void CreateFriendBox(Vector3 pos)
	{
		// Only one friend box may be active; a live one blocks new ones.
		if(GameGlobalManager.Instance.FriendBox && 
		   GameGlobalManager.Instance.FriendBox.gameObject.activeSelf) return;
		

		GameFriendInfo friendInfo = GameFriendsInfo.Instance.GetNextFriendInfoInGame(true);
		if(friendInfo == null) return;

		BoxInfo boxInfo = ResourceManager.Instance.GetBoxInfo( Const.BoxCategory.kFriendBox, 0);
		GameObject friendBoxObj = ObjectPoolManager.Instance.GetPoolObject(boxInfo.ObjectName);

		// Uses the full position; from CreateBox the Vector2 converts with z set to 0.
		friendBoxObj.transform.SetLocalPosition(pos);

		FriendBox friendBox = friendBoxObj.GetComponent<FriendBox>();
		friendBox.Init();

		float curDistance = GameGlobalManager.Instance.GameScene.Distance;
		friendBox.Set(friendInfo, curDistance);

		GameGlobalManager.Instance.FriendBox = friendBox;

		GameGlobalManager.Instance.GameScene.ShowFindFriendBoxTween(friendInfo);


	}
	/// <summary>
	/// Scatters single coins, each with its own push. The x spread widens with amount: 5 coins give
	/// x from -150 to 149, and y is from 200 to 499.
	/// </summary>
	public void CreateRandomGolds(int amount, Vector3 position)
	{
		for (int i = 0; i < amount; i++)
		{
			Vector2 randomForce;
			randomForce.x = Random.Range(-100-amount*10, 100+amount*10);
			randomForce.y = Random.Range(200, 500);

			CreateRandomGolds(1, position, randomForce);
			
		}
	}

	/// <summary>
	/// Every coin in this call shares the same force, so they fly together.
	/// </summary>
	public void CreateRandomGolds(int amount, Vector3 position, Vector2 force)
	{
		for (int i = 0; i < amount; i++)
		{
			// From 0 to 99: 0 and 1 give goldbig (2 percent), 2 to 34 give gold2 (33 percent) and
			// the rest give gold1.
			int randomObject = Random.Range(0, 100);
			if (randomObject < 2)
			{
				GameItemInfo itemInfo = ResourceManager.Instance.GetGameItemInfo("goldbig");
				// Spawns through the globally registered manager, which must be set for this to
				// work.
				GameGlobalManager.Instance.DropItemManager.CreateDropItem(itemInfo.ObjectName, position, force);
			}
			else if(randomObject < 35)
			{
				GameItemInfo itemInfo2 = ResourceManager.Instance.GetGameItemInfo("gold2");
				GameGlobalManager.Instance.DropItemManager.CreateDropItem(itemInfo2.ObjectName, position, force);
			}
			else
			{
				GameItemInfo itemInfo1 = ResourceManager.Instance.GetGameItemInfo("gold1");
				GameGlobalManager.Instance.DropItemManager.CreateDropItem(itemInfo1.ObjectName, position, force);
			}
		}
	}

	/// <summary>
	/// Point drops with the same scatter as coins, split 70, 10, 10 and 10 percent across the four
	/// point items.
	/// </summary>
	public void CreateRandomPoints(int amount, Vector3 position)
	{
		for (int i = 0; i < amount; i++)
		{
			Vector2 randomForce;
			randomForce.x = Random.Range(-100-amount*10, 100+amount*10);
			randomForce.y = Random.Range(200, 500);

			int randomValue = Random.Range(0 , 100);	// 0~99값 반황한다.
			if(randomValue < 70)// 0~69
			{
				GameItemInfo itemInfo = ResourceManager.Instance.GetGameItemInfo("point1");
				GameGlobalManager.Instance.DropItemManager.CreateDropItem(itemInfo.ObjectName, position, randomForce);
			}
			else if(randomValue < 80)//70~79
			{
				GameItemInfo itemInfo = ResourceManager.Instance.GetGameItemInfo("point2");
				GameGlobalManager.Instance.DropItemManager.CreateDropItem(itemInfo.ObjectName, position, randomForce);
			}
			else if(randomValue < 90)//80~89
			{
				GameItemInfo itemInfo = ResourceManager.Instance.GetGameItemInfo("point3");
				GameGlobalManager.Instance.DropItemManager.CreateDropItem(itemInfo.ObjectName, position, randomForce);
			}
			else //90~99
			{
				GameItemInfo itemInfo = ResourceManager.Instance.GetGameItemInfo("point4");
				GameGlobalManager.Instance.DropItemManager.CreateDropItem(itemInfo.ObjectName, position, randomForce);
			}
			
			
		}
	}
	/// <summary>
	/// A negative index asks the game scene for a random fruit id; the item name is then "fruit"
	/// followed by the id.
	/// </summary>
	public void CreateFruit(int index, Vector3 position, Vector2 force)
	{
		if(index<0){
			index = GameGlobalManager.Instance.GameScene.GetRandomFruitId();
		}
		
		string name = "fruit"+index;
		GameItemInfo itemInfo = ResourceManager.Instance.GetGameItemInfo(name);
		GameGlobalManager.Instance.DropItemManager.CreateDropItem(itemInfo.ObjectName, position, force);
	}
	/// <summary>
	/// Same as CreateFruit, but with the big variant's name suffix.
	/// </summary>
	public void CreateBigFruit(int index, Vector3 position, Vector2 force)
	{
		if(index<0){
			index = GameGlobalManager.Instance.GameScene.GetRandomFruitId();
		}
		
		string name = "fruit"+index+"big";
		GameItemInfo itemInfo = ResourceManager.Instance.GetGameItemInfo(name);
		GameGlobalManager.Instance.DropItemManager.CreateDropItem(itemInfo.ObjectName, position, force);
	}
	
}
