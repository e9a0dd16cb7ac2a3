/*
 * Builds the scene with the player's heroes, followers and towers, and tracks where they stand.
 * Start hides the loading UI, picks background music from the territory level and sets up in-app
 * purchases. OnEnable caches the deck map and deck UI, then runs a chain: CreateHeroesCoroutine
 * places pooled heroes, starts CreateFollowersCoroutine, which places instantiated followers and
 * finally builds towers. Spawned units are kept in listHeros and listFollowers. Free slots are
 * child transforms with no children under "Char Pos", collected into the empty-slot lists and
 * removed from them once used. OnDisable strips hero weapons and movement components and stops the
 * music.
 */
using UnityEngine;
using System.Collections;
using TorroRo;
using System.Collections.Generic;

public class MainScene : MonoBehaviour {
	/// <summary>
	/// Assigned in Start, so it refers to the most recently started instance.
	/// </summary>
	public static MainScene my;
	public List<Transform> listFollowers = new List<Transform>();
	public List<Transform> listHeros = new List<Transform>();
	public List<Transform> listEmptyHeroSlots = new List<Transform>();
	public List<Transform> listEmptyFollowerSlots = new List<Transform>();

	DefenceDeckMap deck;
	DefenceDeckUI deckUI;

	int current = 0;
	void Start() {

		UISprite.isStarted = true;
		my = this;


		GameObject gameObject = GameObject.Find("GameScene");
		Transform jsonLoadingUI = gameObject.transform.FindChild("UI Root/JsonLoadingUI");
		jsonLoadingUI.gameObject.SetActive(false);

		string bgm = AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex, "ilevel");
		int bgmIndex = int.Parse(bgm);
		// Cycles the music through six tracks. Level 6 gives town_6, level 7 gives town_1 and
		// level 13 gives town_1. Because C# remainder keeps the sign, level 0 gives town_0.
		bgmIndex = ((bgmIndex - 1) % 6) + 1;
		string bgmName = "town_" + bgmIndex.ToString();

		SoundManager.my.bgmSoundPlay(bgmName, true);

		// 인앱 초기화.
		SelsaTra.InAppInit();
	}

	/// <summary>
	/// Treats the slots as one flat sequence numbered i * (children in group i) + j and returns the
	/// first slot whose number reaches charPosIndex. With groups of four, index 5 gives group 1,
	/// slot 1. It returns null past the end.
	/// </summary>
	Transform getCharPos(Transform charPos, int charPosIndex) {

		for (int i = 0; i < charPos.childCount; i++) {
			Transform tempT = charPos.GetChild(i);
			int pos_temp_num = tempT.childCount;

			for (int j = 0; j < pos_temp_num; ++j) {
				int increase = i * pos_temp_num + j;
				if (increase >= charPosIndex) {
					return tempT.GetChild(j);
				}
			}
		}
		return null;
	}

	/**
	 * 필드에 배치되어 있지않은 따르는 유닛들을 위한 자리를 파악한다.
	 */
	public void initEmptyFollowerSlot(Transform charPos) {
		
		// Cleared first so that repeated calls do not list a slot twice. A slot counts as empty
		// when it has no children.
		listEmptyFollowerSlots.Clear();

		for (int i = 0; i < charPos.childCount; i++) {
			Transform tempT = charPos.GetChild(i);
			int pos_temp_num = tempT.childCount;

			for (int j = 0; j < pos_temp_num; ++j) {
				Transform slot = tempT.GetChild(j);
				if (slot.childCount <= 0) {
					listEmptyFollowerSlots.Add(slot);
				}
			}
		}
	}

	
	/**
	 * 필드에 배치되어 있지 않은 캐릭터들을을 위한 자리를 파악 한다.
	 */
	public void initEmptyHeroSlot(Transform charPos) {

		int territoryindex = SelsaTra.getTerritoryIndex();

		// In CPos mode, only groups named "CPos" plus three more characters are scanned. For
		// example, "CPos001" loses characters 4 to 6 and equals "CPos". Shorter names make Remove
		// throw.
		if( SelsaTra.isInCPos( charPos ) ) {
			for( int i = 0; i < charPos.childCount; ++i ) {
				Transform tempT = charPos.GetChild( i );

				if( tempT.name.Remove( 4, 3 ) != "CPos" ) { continue; }

				int pos_temp_num = tempT.childCount;

				for( int j = 0; j < pos_temp_num; ++j ) {
					Transform slot = tempT.GetChild( j );
					if( slot.childCount <= 0 ) {
						listEmptyHeroSlots.Add( slot );
					}
				}
			}
		} else {
			for (int i = 0; i < charPos.childCount; ++i) {
				Transform tempT = charPos.GetChild(i);
				int pos_temp_num = tempT.childCount;

				for (int j = 0; j < pos_temp_num; ++j) {
					Transform slot = tempT.GetChild(j);
					if (slot.childCount <= 0) {
						listEmptyHeroSlots.Add(slot);
					}
				}
			}
		}
	}

	
	/**
	 * 
	 * 캐릭터를 배치할 수 있는 장소를 반환해준다.
	 */
	public Transform getCharPosEmpty(Transform charPos, bool bIsHero) {


		// Returns the first empty slot in child order, or null if all are occupied. The CPos
		// filter applies only to heroes.
		if( SelsaTra.isInCPos( charPos ) && bIsHero ) {
			for( int i = 0; i < charPos.childCount; i++ ) {
				Transform tempT = charPos.GetChild( i );

				if( tempT.name.Remove( 4, 3 ) != "CPos" ) { continue; }

				int pos_temp_num = tempT.childCount;

				for( int j = 0; j < pos_temp_num; ++j ) {
					Transform slot = tempT.GetChild( j );
					if( slot.childCount <= 0 ) { return slot; }
				}
			}
		} else {
			for (int i = 0; i < charPos.childCount; ++i) {
				Transform tempT = charPos.GetChild(i);
				int pos_temp_num = tempT.childCount;

				for (int j = 0; j < pos_temp_num; ++j) {
					Transform slot = tempT.GetChild(j);
					if (slot.childCount <= 0) { return slot; }
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Hands every hero and follower back to TerritoryPoolManager. Both lists keep their entries.
	/// </summary>
	public void setMoveHeroToManager()
	{
		for (int i = 0; i < listHeros.Count; ++i)
		{
			TerritoryPoolManager.my.Despawn(listHeros[i].gameObject, false);
		}

		for (int i = 0; i < listFollowers.Count; ++i)
		{
			TerritoryPoolManager.my.Despawn(listFollowers[i].gameObject, false);
		}
	}

	public void DespawnUnEquipedFollower(string strKeyIndex)
	{
		// The key must exist in hasMonster, because Find returns null otherwise and the next line
		// uses the result.
		Monster follower = UserData.userInfo.hasMonster.Find(x => x.M_key.Equals(strKeyIndex));
		string strFollowerIndex = follower.Dataindex.ToString();
		string strFollowerImageIndex = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", strFollowerIndex, "iimageindex");

		for ( int i = 0; i < listFollowers.Count; ++i)
		{
			Transform t = listFollowers[i];
			// Instances are matched by name with "(Clone)" removed against the follower's image
			// index from the XML table. Only the first match is removed; the break also stops
			// iteration right after the list changes.
			if (t.name.Replace("(Clone)", string.Empty).Equals(strFollowerImageIndex))
			{
				TerritoryPoolManager.my.Despawn(listFollowers[i].gameObject, true);
				listFollowers.Remove(t);
				Destroy(t.gameObject);
				break;
			}
		}
	}

	public void SpawnEquipedFollower(int nDataIndex)
	{
		string strFollowerIndex = nDataIndex.ToString();
		string strFollowerImageIndex = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", strFollowerIndex, "iimageindex");

		if (listEmptyFollowerSlots.Count > 0)
		{
			// Random.Range with ints excludes the upper bound, so every free slot can be picked.
			// The slot is removed so it is not used twice. With no free slot, nothing is spawned.
			Transform parent = listEmptyFollowerSlots[Random.Range(0, listEmptyFollowerSlots.Count)];
			listEmptyFollowerSlots.Remove(parent);
			CreateFollower(parent, strFollowerImageIndex);
		}
	}

	void OnDisable()
	{
		for (int i = 0; i < listHeros.Count; ++i)
		{
			// Clears everything under the right-hand weapon bone and removes MainNavMove from
			// heroes only. Followers are left as they are.
			Transform weaponParent = listHeros[i].FindChild("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/Weapon R Prop");
			if (weaponParent != null)
			{
				for (int j = 0; j < weaponParent.childCount; ++j)
				{
					Destroy(weaponParent.GetChild(j).gameObject);
				}
			}
			Destroy(listHeros[i].GetComponent<MainNavMove>());
		}

		SoundManager.my.bgmSoundStop();
	}

	void OnEnable() {

		// A NullReferenceException from closing windows is ignored so that scene setup still runs.
		try {
			DelegateWizard.uiAllWindowClose();
		} catch( System.NullReferenceException ) { }

		Resources.UnloadUnusedAssets();
		GameObject deck_obj = GameObject.FindWithTag("Territory");
		// deck and deckUI must be cached here because hero creation and tower building both use
		// them.
		deck = deck_obj.transform.GetComponent<DefenceDeckMap>();
		deckUI = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/DefenseDeckUI").GetComponent<DefenceDeckUI>();

		GameObject gameObject = GameObject.Find("GameScene");
		Transform mainUI = gameObject.transform.FindChild("UI Root/MainUI");
		mainUI.gameObject.SetActive( true );

		// Started by name so that StopCoroutine with the same string can end it.
		StartCoroutine( "CreateHeroesCoroutine" );
	}

	/// <summary>
	/// Runs synchronously despite the name. BuildPoint is reset to 0 before the towers are rebuilt.
	/// </summary>
	private void CreateTowersCoroutine() {
		Transform weapon = deck.transform.FindChild( "Arrangement/SelectBox/Weapon" );
		if( weapon != null ) {
			deckUI.BuildPoint = 0;
			CreateTowers( weapon );
		}
	}

	private void CreateTowers( Transform weapon )
	{
		string[] strDefenceList = UserData.userInfo.defensePosition;

		// 40번 이후의 값은 무기들이기 때문에.
		for (int i = 40; i < strDefenceList.Length; ++i)
		{
			// 타워 버튼 타일
			Transform tempTra = weapon.FindChild((i + 1).ToString("000"));
			if (tempTra != null)
			{
				string temp_num = strDefenceList[i];
				if (temp_num.Length == 8) // 8자라면 타워다.
				{
					// For example, "12340002" drops its first four characters to "0002", which
					// gives tier 1.
					int tempTier = int.Parse(temp_num.Remove(0, 4)) - 1; // 앞4자 제거.
					deck.CreateTower(tempTra, tempTier);
				}
			}
		}
	}

	

	/// <summary>
	/// Places the lead hero's followers into random free slots, skipping empty keys and keys not
	/// found in hasMonster. Towers are built after all followers.
	/// </summary>
	IEnumerator CreateFollowersCoroutine() {

		Transform pos = transform.FindChild("Char Pos");
		List<Char> hasHeroes = UserData.userInfo.charList;

		initEmptyFollowerSlot(pos);
		Char hero = UserData.userInfo.charList[UserData.userInfo.leadCharIndex];

		for (int i = 0; i < hero.FollwerIndex_Key.Length; ++i)
		{
			string strFollowerIndex_Key = hero.FollwerIndex_Key[i];
			if (strFollowerIndex_Key == null || strFollowerIndex_Key.Length <= 0)
			{
				continue;
			}

			Monster follower = UserData.userInfo.hasMonster.Find(x => x.M_key.Equals(strFollowerIndex_Key));
			if (follower == null)
			{
				continue;
			}
			else
			{
				if (listEmptyFollowerSlots.Count > 0)
				{
					Transform parent = listEmptyFollowerSlots[Random.Range(0, listEmptyFollowerSlots.Count)];
					listEmptyFollowerSlots.Remove(parent);

					// StopCoroutine by name ends this coroutine at the following yield.
					if (parent == null)
					{
						StopCoroutine("CreateFollowersCoroutine");
						yield return null;
					}

					string strFollowerIndex = follower.Dataindex.ToString();
					string strFollowerImageIndex = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", strFollowerIndex, "iimageindex");

					bool isInUnit = TerritoryPoolManager.my.isInUnit(strFollowerImageIndex);
					CreateFollower(parent, strFollowerImageIndex);

					// Waits 0.01 s only when isInUnit returned false for this image index.
					// Otherwise the next follower is created in the same frame.
					if (!isInUnit)
					{
						yield return new WaitForSeconds(0.01f);
					}
				}
			}
		}

		CreateTowersCoroutine();
	}

	/**
	 * 팔로워의 프리팹을 불러와서 캐릭터 포지션 동적 생성후 이동 컴퍼넌트를 붙인다.
	 * 소환수들은 Char Pos 아래에 배치된다
	 * 
	 * @param parent
	 *            캐릭터 생성 위치
	 * @param strIndex
	 *            팔로워 프리팹 키
	 */
	void CreateFollower(Transform parent, string strIndex) {

		// Followers are instantiated directly rather than taken from TerritoryPoolManager. The
		// object stays inactive while it is reparented and reconfigured, and is activated only at
		// the end.
		Transform tempt = ((GameObject)Instantiate(YMManager.my.prefabDic[strIndex])).transform;
		Transform skill = tempt.FindChild("Skill");
		if (skill != null) { Destroy(skill.gameObject); }
		tempt.gameObject.SetActive(false);
		tempt.transform.parent = parent;

		tempt.transform.localPosition = Vector3.zero;
		tempt.transform.localScale = Vector3.one;
		tempt.transform.localEulerAngles = Vector3.zero;


		// Battle logic and the state machine are switched off so that MainNavMove alone moves the
		// unit in this scene.
		tempt.transform.gameObject.GetComponent<CharBattle>().enabled = false;
		tempt.transform.gameObject.GetComponent<StateMachine.StateMachineBehaviour>().enabled = false;

		MainNavMove mainNavMove = tempt.GetComponent<MainNavMove>();
		if (mainNavMove == null) {
			mainNavMove = tempt.gameObject.AddComponent<MainNavMove>();
		}
		mainNavMove.enabled = true;
		// The key is the name of the slot's group under "Char Pos", which getRandomPos later uses
		// to find destinations.
		mainNavMove.key = tempt.parent.parent.name;

		tempt.gameObject.SetActive(true);
		listFollowers.Add(tempt);


	}

	IEnumerator CreateHeroesCoroutine() {

		Transform pos = transform.FindChild( "Char Pos" );
		List<Char> hasHeros = UserData.userInfo.charList;

		// 캐릭터가 배치되는 pos
		int charPosIndex = 0;
		// Without a deck map no heroes are placed, and followers and towers are never built.
		if( deck == null ) {
			StopCoroutine("CreateHeroesCoroutine");
			yield return null;
		}

		Transform tileParent = deck.transform.FindChild( "Arrangement/Arrangement/Pos/My" );
		initEmptyHeroSlot( pos );

		// Ten defence slots, each taking four consecutive entries of defensePosition. Slot i reads
		// its character index from entry i*4, so slot 2 reads entry 8.
		for( int i = 0; i < 10; ++i) {

			int nCharIndex = int.Parse( UserData.userInfo.defensePosition[i * 4] );

			if( nCharIndex == -1 || nCharIndex < 0 || nCharIndex >= 99 ) { continue; }

			// A slot without a matching tile is reset by writing "-1" into all four of its entries
			// (8 to 11 for slot 2).
			if( i >= tileParent.childCount ) {
				for( int j = 0; j < 4; ++j ) {
					UserData.userInfo.defensePosition[i * 4 + j] = "-1";
				}
				continue;
			}

			Char hasHero = null;
			// If several heroes share the CharIndex, the last one in the list is used.
			for( int j = 0; j < hasHeros.Count; ++j ) {
				if( hasHeros[j].CharIndex == nCharIndex ) {
					hasHero = hasHeros[j];
				}
			}

			if( hasHero == null ) { continue; }

			// Both branches create the hero; only the branch where isInUnit is false waits before
			// the next one.
			if (TerritoryPoolManager.my.isInUnit(hasHero.DefIndex.ToString("00000000"))) {
				CreateHero( pos, i + 1, hasHero );
			}
			else {
				CreateHero( pos, i + 1, hasHero );
				yield return new WaitForSeconds(0.01f);
			}
		}

		StartCoroutine("CreateFollowersCoroutine");
	}

	/**
	 * 영웅의 프리팹을 불러온뒤 캐릭터 포지션 동적 생성후 이동 컴퍼넌트를 붙인다.
	 * 캐릭터는 Char Pos > POS 아래에 배치된다.
	 * 
	 * @param charPos
	 *            캐릭터 생성 위치
	 * @param nPosIndex
	 *            현재 캐릭터 생성위치
	 * @param hasHero
	 *            Contains info about user's heroes.
	 */
	public Transform CreateHero( Transform charPos, int nPosIndex, Char hasHero ) {

		// The pool key is DefIndex as eight digits, so 123 becomes "00000123".
		string charName = hasHero.DefIndex.ToString("00000000");
		Transform hero_trans = TerritoryPoolManager.my.Spawn(charName).transform;
		hero_trans.gameObject.SetActive(false);


		Transform skill = hero_trans.FindChild("Skill");

		if (skill != null) { Destroy(skill.gameObject); }

		// The hero takes the first empty slot, and that slot is removed from listEmptyHeroSlots.
		hero_trans.parent = getCharPosEmpty( charPos,true );
		listEmptyHeroSlots.Remove(hero_trans.parent);

		hero_trans.localPosition = Vector3.zero;
		hero_trans.localEulerAngles = Vector3.zero;
		hero_trans.localScale = Vector3.one;
		hero_trans.name = hero_trans.name.Replace("(Clone)", string.Empty);

		hero_trans.gameObject.GetComponent<CharBattle>().enabled = false;
		hero_trans.gameObject.GetComponent<StateMachine.StateMachineBehaviour>().enabled = false;

		MainNavMove mainNavMove = hero_trans.GetComponent<MainNavMove>();
		if (mainNavMove == null) {
			mainNavMove = hero_trans.gameObject.AddComponent<MainNavMove>();
		}
		mainNavMove.enabled = true;
		mainNavMove.key = hero_trans.parent.parent.name;
		KingdomCharacters kc = hero_trans.gameObject.GetComponent<KingdomCharacters>();

		// The weapon comes from the charList entry whose DefIndex matches, formatted as eight
		// digits for weaponSet.
		string weaponName = UserData.userInfo.charList.Find(x => x.DefIndex.ToString("00000000") == charName).WeaponIndex.ToString("00000000");
		kc.weaponSet(weaponName);




		SelsaTra.setLayer( hero_trans, LayerMask.NameToLayer( "Default" ) );

		hero_trans.GetComponent<KingdomCharacters>().animationPlay( "Idle01" );


		// The collider is set up as a trigger lifted half a unit but left disabled, so hero
		// touches register only after other code enables it.
		BoxCollider boxCol = hero_trans.GetComponent<BoxCollider>();
		if( boxCol == null ) { boxCol = hero_trans.gameObject.AddComponent<BoxCollider>(); }
		boxCol.isTrigger = true;
		boxCol.center = Vector3.up * 0.5f;
		boxCol.enabled = false;

		UIButtonMessage heroButton = hero_trans.GetComponent<UIButtonMessage>();
		if( hero_trans.GetComponent<UIButtonMessage>() == null ) { heroButton = hero_trans.gameObject.AddComponent<UIButtonMessage>(); }
		// A touch on the hero sends "HeroTouch" to the deck map object.
		heroButton.target = deck.gameObject;
		heroButton.functionName = "HeroTouch";

		CharDeck heroDeck = hero_trans.GetComponent<CharDeck>();
		if( heroDeck == null ) { heroDeck = hero_trans.gameObject.AddComponent<CharDeck>(); }
		// nPosIndex is the 1-based defence slot number (i + 1 in CreateHeroesCoroutine).
		heroDeck.TargetDefSlot = nPosIndex;

		listHeros.Add(hero_trans);
		hero_trans.gameObject.SetActive(true);

		return hero_trans;

	}

	public void DeleteHero(Transform hero)
	{
		// The hero is both handed back to TerritoryPoolManager and destroyed.
		TerritoryPoolManager.my.Despawn(hero.gameObject, true);
		listHeros.Remove(hero);
		Destroy(hero.gameObject);
	}

	public void ActiveUnits(bool bIsActive)
	{
		for (int i = 0; i < listFollowers.Count; ++i)
		{
			// Destroyed entries compare as false under Unity's null check and are skipped. The
			// slot holding the follower is toggled, not the follower itself.
			if (listFollowers[i])
			{
				listFollowers[i].parent.gameObject.SetActive(bIsActive);
			}
		}
	}

	public Vector3 getRandomPos(string parentKey)
	{
		// parentKey matches the group names stored in MainNavMove.key. The result is the world
		// position of one random slot in that group.
		Transform parent = transform.FindChild("Char Pos/" + parentKey);
		
		return parent.GetChild(Random.Range(0,parent.childCount)).position;
	}
}
