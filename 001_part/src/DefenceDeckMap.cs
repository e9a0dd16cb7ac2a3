/*
 * Drives the defence-deck arrangement map, where towers are placed on weapon tiles and heroes on
 * numbered hero slots. listTileState holds one state per tile in 96 entries: the first 40 are Hero
 * and entries 40 to 95 map to the weapon tiles named "041" to "096" under
 * "Arrangement/SelectBox/Weapon". Taps arrive as UIButtonMessage calls that this class attaches to
 * towers and heroes, or as calls from UI icons. Each call is routed through nSceneMode: most
 * handlers check the mode, clear old icons and selection marks, then switch to a new mode. Results
 * are written into UserData.userInfo.defensePosition, where "-1" marks an empty entry and each
 * hero slot fills four consecutive entries.
 */
using UnityEngine;
using TorroRo;
using System.Collections.Generic;
/// <summary>
/// 타워 배치(Defence Deck)의 맵 제어 스크립트
/// </summary>
public class DefenceDeckMap : MonoBehaviour {
	/// <summary>
	/// Found by its scene path in Start; CreateTower looks it up again if it is still null when
	/// CreateTower runs.
	/// </summary>
	private DefenceDeckUI defenceUI;
	
	/// <summary>
	/// 맵 하단, 배치 가능한 타일 상태
	/// </summary>
	public enum TileState { None=-1, Icon = 1, Tower = 2, Hero = 3 };
	/// <summary>
	/// The tower being handled: the preview made by CreateAlphaTower, or a placed tower picked by
	/// TowerTouch. ResetSelectMark checks its name "Tower_Obj" before restoring the shadow
	/// material.
	/// </summary>
	public Transform dragTower;
	/// <summary>
	/// The placed hero picked by HeroTouch; its parent is its hero slot, and HeroDeleteIconTouch
	/// sets it back to null.
	/// </summary>
	public Transform dragHero;
	/// <summary>
	/// Local position of the drag preview. CreateAlphaTower sets its starting value and Update adds
	/// touch offsets to it.
	/// </summary>
	private Vector3 vDragPos;
	/// <summary>
	/// Filled lazily from MainScene.listHeros by SetHeroDefenceMode, SetHeroIdleMode and
	/// HeroIconTouch; ActiveAllHero does not fill it, so one of those must run first.
	/// </summary>
	private List<Transform> listHero;
	/// <summary>
	/// Set by HeroTouch or HeroIconTouch. HeroTileTouch reads it to write defensePosition and to
	/// create the hero in AddHero mode.
	/// </summary>
	private Char selectedHeroInfo;
	/// <summary>
	/// The three materials are taken from YMManager.my.materialsDic the first time they are needed
	/// and then kept.
	/// </summary>
	private  Material matAlpha;
	private  Material matShadow;
	private Material matMChoice;
	private Transform territory;
	private Camera mainCamera;
	/// <summary>
	/// Last tile chosen by setActiveTile or TowerTouch. CreateBuildIcon returns early when it gets
	/// this same tile again.
	/// </summary>
	private Transform lastOverdTile;
	private Transform lastOverdHeroTile;
	private _SceneMode nSceneMode;
	/// <summary>
	/// 맵 평면 터치 이동속도
	/// </summary>
	public float Speed;
	private Vector2 nowPos;
	private Vector2 prePos;
	private Vector3 movePos;
	/// <summary>
	/// No member of this class reads it except through DragLimit.
	/// </summary>
	private float dragLimit;
	/// <summary>
	/// Index is the tile number minus one, so tile "041" is entry 40.
	/// </summary>
	public List<TileState> listTileState = new List<TileState>();
	/// <summary>
	/// Update only moves a preview in DragNewTower and DragOldTower. TowerTouch and HeroTouch only
	/// react in Normal, TowerSelect and HeroSelect.
	/// </summary>
	public enum _SceneMode
	{
		None=0,
		Normal =1,
		DragNewTower = 2,
		TowerSelect =3,
		HeroSelect=4,
		MoveHero=5,
		AddHero=6,
		DragOldTower=7,
		DeleteEffect=8,
	}

	public Transform LastOverdTile {
		get {
			return lastOverdTile;
		}
		set {
			lastOverdTile = value;
		}
	}
	public _SceneMode SceneMode {
		get {
			return nSceneMode;
		}
		set {
			nSceneMode = value;
		}
	}
	/// <summary>
	/// 평면의 터치 가능한 최대, 최소 이동 제한
	/// </summary>
	/// <value>The drag limit.</value>
	public float DragLimit {
		get {
			return dragLimit;
		}
		set {
			dragLimit = value;
		}
	}

	// Use this for initialization
	void Start () {
		try{
			}catch(System.Exception){
		}
		// The path is absolute from the GameScene object; if any node on it is missing, FindChild
		// returns null and the GetComponent call throws.
		Transform groot = GameObject.Find("GameScene").transform;
		defenceUI = groot.FindChild("UI Root/BrisaDex/DefenseDeckUI").GetComponent<DefenceDeckUI>();
		// Hides the node that holds the hero slot tree "Pos/My" until it is needed.
		transform.FindChild("Arrangement/Arrangement").gameObject.SetActive(false);
	}
	void OnEnable(){
		// Builds the 96 entries only once; later enables keep the tile states they already have.
		if (listTileState.Count <= 0) {
			initTileList();
		}

		// mainCamera is what CreateHeroMoveAndDeleteIcon uses for icon facing and, on some
		// territories, for icon zoom.
		territory = GameObject.FindWithTag("Territory").transform;
		mainCamera = territory.FindChild ("Main Camera").GetComponent<Camera> ();
		// Starting in None blocks every tap handler that checks the mode until InitDefenceDeck
		// switches to Normal.
		nSceneMode = _SceneMode.None;
		transform.FindChild ("Arrangement/SelectBox").gameObject.SetActive (true);
	}
	/// <summary>
	/// Drops any tower reference, enters Normal and destroys leftover build icons on tiles 41 to
	/// 96. It does not change listTileState.
	/// </summary>
	public void InitDefenceDeck(){
		dragTower = null;
		nSceneMode = _SceneMode.Normal;
		
		//배치 초기화
		for(int i=40;i<96;i++)
		{
			string strIndex = string.Empty;

			// Pads the tile number to three digits: i=40 gives "0" plus "41", that is "041".
			if(i<10) strIndex = "00";
			else if(i<100) strIndex = "0";

			Transform tileDelete = transform.FindChild("Arrangement/SelectBox/Weapon/"+strIndex+(i+1));
			if(tileDelete!=null){
				for(int j=0;j<tileDelete.childCount;j++){
					// Instantiated prefabs keep Unity's "(Clone)" suffix, so icons are found by
					// that exact name.
					if(tileDelete.GetChild(j).name=="BuildIcon(Clone)"){
						Destroy(tileDelete.GetChild(j).gameObject);
					}
				}
			}

		}
	
	}
	/// <summary>
	/// Activates the node at strPath, then turns the mesh renderer of each direct child on or off;
	/// a path that does not exist throws.
	/// </summary>
	public void setImpossibleAreaRed(string strPath,bool isActive){
		Transform warTiles = transform.FindChild(strPath);
		warTiles.gameObject.SetActive(true);
		
		for(int i=0;i<warTiles.childCount;i++)
		{
			Transform tile = warTiles.GetChild(i);
			tile.GetComponent<MeshRenderer>().enabled = isActive;

		}
	}
	/// <summary>
	/// Each child slot i must contain a child named with the padded number i+1: i=0 gives "001",
	/// i=9 gives "010", and i=99 gives "100".
	/// </summary>
	public void setHeroAreaRed(string strPath,bool isActive){
		Transform warTiles = transform.FindChild(strPath);
		for(int i=0;i<warTiles.childCount;i++)
		{
			string newDigit = "00";
			if(i>=99){
				newDigit = string.Empty;
			}else if(i>=9){
				newDigit = "0";
			}
			Transform tile = warTiles.GetChild(i).FindChild(newDigit+(i+1));
			tile.GetComponent<MeshRenderer>().enabled = isActive;
		}
	}
	/// <summary>
	/// Toggles the renderer of every direct child tile. The hero move and add flows use it on the
	/// weapon tiles.
	/// </summary>
	public void setTowerAreaRed(string strPath,bool isActive){
		Transform warTiles = transform.FindChild(strPath);
		for(int i=0;i<warTiles.childCount;i++)
		{
			Transform tile = warTiles.GetChild(i);
			tile.GetComponent<MeshRenderer>().enabled = isActive;
		}
	}

	private void objTouch(GameObject obj){
		
	}

	/// <summary>
	/// Builds a tower preview from the prefab keyed by 15090001 + nType as a decimal string;
	/// nType=2 gives "15090003". The preview keeps full scale and gets no UIButtonMessage, so it
	/// cannot be tapped. It becomes dragTower and its parts get the "Tower Select" material.
	/// </summary>
	public void CreateAlphaTower(Transform parent,int nType,int nBuildPrice,int nBuildCost,Vector3 tilePos){
		string charName = ( 15090001 + nType ).ToString();
		Transform character = (Instantiate( YMManager.my.prefabDic[charName] ) as GameObject ).transform;
		// The battle, state-machine and NavMeshAgent components are destroyed while the object is
		// inactive. Unity's Destroy only takes effect at the end of the frame.
		character.gameObject.SetActive(false);
		DestroyObject( character.gameObject.GetComponent<CharBattle>( ) );
		DestroyObject( character.gameObject.GetComponent<StateMachine.StateMachineBehaviour>( ) );
		DestroyObject( character.gameObject.GetComponent<NavMeshAgent>( ) );
		
		character.gameObject.SetActive(true);
		character.parent = parent;
		character.localPosition = tilePos;
		character.localEulerAngles = new Vector3(0f,270f,0f);
		character.localScale = new Vector3(1f,1f,1f);
		character.name = "Tower_Obj";
		
		// Center (0,1,0) with size 2 makes the box span y from 0 to 2, so it rests on the pivot.
		BoxCollider boxColider = character.gameObject.AddComponent("BoxCollider") as BoxCollider;
		boxColider.center = Vector3.up;
		boxColider.size = Vector3.one * 2f;
		
		
		SelsaTra.setLayer( character , LayerMask.NameToLayer("Default"));
		
		character.gameObject.animation.Play ("01" );
		
		TowerObject tower = character.gameObject.AddComponent ("TowerObject") as TowerObject;
		tower.TowerType = nType;
		tower.BuildPrice = nBuildPrice;
		tower.BuildCost = nBuildCost;
		
		

		dragTower = character;
		if (matAlpha == null) {
			matAlpha = YMManager.my.materialsDic["Tower Select"];
		}
		// Update adds touch offsets to this value, so it starts from where the preview was placed.
		vDragPos = dragTower.localPosition;
		SetAlphaAllChild(dragTower);
		
	}

	/// <summary>
	/// 지정된 오브젝트(Transform)에 해당하는 타일의 인덱스번호를 반환
	/// </summary>
	/// <returns>The tile index.</returns>
	/// <param name="obj">Object.</param>
	public int getTileIndex(Transform obj){
		// Compares local positions, so the object's parent must share the tiles' local frame;
		// setActiveTile copies a tile's localPosition onto dragTower to make them match. Returns
		// the 1-based tile number, or -1 when no tile matches.
		for(int i=0;i<96;i++)
		{
			string strIndex = string.Empty;
			
			if(i<10) strIndex = "00";
			else if(i<100) strIndex = "0";
			
			Transform nowTile = transform.FindChild("Arrangement/SelectBox/Weapon/"+strIndex+(i+1));
			if(nowTile!=null){
				if(nowTile.localPosition==obj.localPosition){
					return i+1;
				}
			}
			
		}
		return -1;
	}

	/// <summary>
	/// 타워생성
	/// </summary>
	/// <returns><c>true</c>, if tower was created, <c>false</c> otherwise.</returns>
	/// <param name="tile">Tile.</param>
	/// <param name="nType">N type.</param>
	public bool CreateTower(Transform tile,int nType){
		if (listTileState.Count <= 0) {
			initTileList();
		}
		string charName = ( 15090001 + nType ).ToString();
		int nIndex = int.Parse(tile.name);
		// Rejects tile numbers outside 1 to Count before they are used as a list index.
		if(nIndex<1||nIndex>listTileState.Count){
			Debug.Log("error!! tower nIndex is "+nIndex+" tile.name is "+tile.name +" listTileState.Count="+listTileState.Count);
			return false;
		}
		Transform parentTile = tile;
		
		Transform character = (Instantiate( YMManager.my.prefabDic[charName] ) as GameObject ).transform;
		character.gameObject.SetActive(false);
		DestroyObject( character.gameObject.GetComponent<CharBattle>( ) );
		DestroyObject( character.gameObject.GetComponent<StateMachine.StateMachineBehaviour>( ) );
		DestroyObject( character.gameObject.GetComponent<NavMeshAgent>( ) );
		
		character.gameObject.SetActive(true);
		character.parent = parentTile;
		character.localPosition = Vector3.zero;
		character.localEulerAngles = new Vector3(0f,270f,0f);
		// Placed towers use half scale, while the preview uses full scale.
		character.localScale = Vector3.one*.5f;
		character.name = "Tower_Obj";
		
		TowerObject tower = character.gameObject.AddComponent ("TowerObject") as TowerObject;
		tower.TowerType = nType;
		tower.BuildPrice = int.Parse(AutoXmlParser.Instance.getAttributeFind("ecastleweapon", "idataindex", ""+(99090001+nType).ToString(), "igold"));
		tower.BuildCost = int.Parse(AutoXmlParser.Instance.getAttributeFind("ecastleweapon", "idataindex", ""+(99090001+nType).ToString(), "icost"));
		BoxCollider boxColider = character.gameObject.AddComponent("BoxCollider") as BoxCollider;
		boxColider.center = Vector3.up;
		boxColider.size = Vector3.one * 2f;
		// NGUI's UIButtonMessage sends "TowerTouch" by name to this object, which is how the
		// private handler is reached; renaming the method stops taps from arriving.
		UIButtonMessage msg = character.gameObject.AddComponent ("UIButtonMessage") as UIButtonMessage;
		msg.target = gameObject;
		msg.functionName = "TowerTouch";
		
		SelsaTra.setLayer( character , LayerMask.NameToLayer("Default"));
		
		character.gameObject.animation.Play ("01" );

		listTileState[nIndex-1] = TileState.Tower;
		
		if (defenceUI == null) {
			defenceUI = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/DefenseDeckUI").GetComponent<DefenceDeckUI>();
		}
		defenceUI.BuildPoint +=  tower.BuildCost;
		return true;
	}
	/// <summary>
	/// Entries 0 to 39 become Hero, so getEmptyTile and CreateTowerToDragTower never treat them as
	/// free. Entries 40 to 95 become None.
	/// </summary>
	public void initTileList(){
		listTileState.Clear ();
		listTileState = new List<TileState>();
		for (int i=0; i<40; i++) {
			listTileState.Add(TileState.Hero);
		}
		for (int i=40; i<96; i++) {
				listTileState.Add(TileState.None);
		}
	}
	/// <summary>
	/// 타워생성(드래그타워인경우)
	/// </summary>
	/// <returns><c>true</c>, if tower to drag tower was created, <c>false</c> otherwise.</returns>
	public bool CreateTowerToDragTower(){
		int nType = dragTower.GetComponent<TowerObject>().TowerType;
		string charName = ( 15090001 + nType ).ToString();
		
		int nIndex = getTileIndex(dragTower);
		
		if(nIndex==-1){
			return false;
		}
		
		if(listTileState[nIndex-1]!=TileState.None)
		{
			return false;
		}
		// getTileToIndex takes a 0-based index and adds 1 back to build the tile name.
		Transform parentTile = getTileToIndex(nIndex-1);
		
		Transform character = (Instantiate( YMManager.my.prefabDic[charName] ) as GameObject ).transform;
		character.gameObject.SetActive(false);
		DestroyObject( character.gameObject.GetComponent<CharBattle>( ) );
		DestroyObject( character.gameObject.GetComponent<StateMachine.StateMachineBehaviour>( ) );
		DestroyObject( character.gameObject.GetComponent<NavMeshAgent>( ) );
		
		character.gameObject.SetActive(true);
		character.parent = parentTile;
		character.localPosition = Vector3.zero;
		character.localEulerAngles = new Vector3(0f,270f,0f);
		character.localScale = Vector3.one*.5f;
		character.name = "Tower_Obj";
		
		TowerObject tower = character.gameObject.AddComponent ("TowerObject") as TowerObject;
		tower.TowerType = nType;
		tower.BuildPrice = dragTower.GetComponent<TowerObject>().BuildPrice;
		tower.BuildCost = dragTower.GetComponent<TowerObject>().BuildCost;
		BoxCollider boxColider = character.gameObject.AddComponent("BoxCollider") as BoxCollider;
		boxColider.center = Vector3.up;
		boxColider.size = Vector3.one * 2f;
		UIButtonMessage msg = character.gameObject.AddComponent ("UIButtonMessage") as UIButtonMessage;
		msg.target = gameObject;
		msg.functionName = "TowerTouch";
		
		SelsaTra.setLayer( character , LayerMask.NameToLayer("Default"));
		
		character.gameObject.animation.Play ("01" );
		
		Destroy (dragTower.gameObject);
		dragTower = null;
		listTileState[nIndex-1] = TileState.Tower;
		defenceUI.transform.FindChild ("BuildConfirmButton").gameObject.SetActive (false);
		defenceUI.transform.FindChild ("CancelButton").gameObject.SetActive (false);
		defenceUI.transform.FindChild ("MoveConfirmButton").gameObject.SetActive (false);

		// Uses the same 0-based index as listTileState, and writes the key as a string: nType=0
		// saves "99090001".
		UserData.userInfo.defensePosition[nIndex-1] = ""+(99090001+nType);
		return true;
	}
	// Update is called once per frame
	void Update () {
		// Runs only while a preview exists and a drag mode is active.
		if (dragTower == null) {
			return;
		}
		if (nSceneMode != _SceneMode.DragOldTower && nSceneMode != _SceneMode.DragNewTower) {
			return;
		}

		if (Input.touchCount == 1) {// Touch

			Touch touch = Input.GetTouch(0);
			
			if (touch.phase==TouchPhase.Began){
				// Began, Moved and Ended all store position minus delta, so the next Moved
				// measures from that point.
				prePos = touch.position - touch.deltaPosition;
			}else if(touch.phase==TouchPhase.Moved){
				nowPos = touch.position - touch.deltaPosition;

				// The offset is the pixel difference scaled by 0.03 with the axes swapped: a
				// difference of (-100, 50) changes z by -3 and x by -1.5. Update only stores the
				// result in vDragPos; the preview's transform moves when setActiveTile snaps it to
				// a tile.
				movePos = (Vector3)(prePos - nowPos) * 0.03f ;

				Transform trans = dragTower.transform.GetComponent<Transform>();
				Vector3 dragPos = vDragPos;
				dragPos.z += movePos.x;
				dragPos.x -= movePos.y;
				vDragPos = dragPos;
				prePos = touch.position - touch.deltaPosition;
			}
			else if (touch.phase == TouchPhase.Ended) {
				prePos = touch.position - touch.deltaPosition;
			}
		} else if(Input.GetMouseButton(0)){

		}
	}

	/// <summary>
	/// Compares the tile's world x with _pos.z and its world z with _pos.x, each within 1 unit. For
	/// example, _pos (3,0,5) matches a tile at x 4.5, z 3.2. Returns the first match in tile order,
	/// or null.
	/// </summary>
	private Transform getTileFromPos(Vector3 _pos){
		for (int i=0; i<96; i++) {
			string strIndex = string.Empty;
			
			if(i<10) strIndex = "00";
			else if(i<100) strIndex = "0";
			
			Transform nowTile = transform.FindChild("Arrangement/SelectBox/Weapon/"+strIndex+(i+1));
			if(nowTile!=null){
				Vector3 tilePos = nowTile.position;
				if( Mathf.Abs(tilePos.x-_pos.z) <1f &&
				    Mathf.Abs(tilePos.z-_pos.x) <1f){
						return nowTile;
				}
			}
			
		}
		return null;
	}

	/// <summary>
	/// 타워 터치
	/// </summary>
	/// <param name="obj">Object.</param>
	private void TowerTouch(GameObject obj){
		if(nSceneMode!=_SceneMode.Normal&&nSceneMode!=_SceneMode.TowerSelect&&nSceneMode!=_SceneMode.HeroSelect){
			return;
		}
		// ResetSelectMark has to run before dragTower is reassigned, because it restores the
		// shadow of the previously selected tower or hero.
		ResetSelectMark();
		ResetBuildIcon();
		RemoveAllMoveAndDeleteIcon();
		RemoveAllHeroMoveAndDelIcon();
		defenceUI.ResetHeroIconSelect();
		dragTower = obj.transform;

		if (matMChoice == null) {
			matMChoice = YMManager.my.materialsDic["MChoice"];
		}
		// Tower prefabs must have a child at "1/Shadow", or this line throws.
		dragTower.FindChild("1/Shadow").GetComponent<MeshRenderer>().material = matMChoice;

		CreateMoveAndDeleteIcon(dragTower);
		nSceneMode = _SceneMode.TowerSelect;
		// Because the tower's tile is recorded here, a later setActiveTile on that same tile only
		// clears the selection: CreateBuildIcon returns early instead of adding an icon.
		lastOverdTile = dragTower.parent;
	}
	/// <summary>
	/// Walks the tree depth-first and only recolors children tagged "AlphaPossible"; the root
	/// itself is not checked. matAlpha must be set before the call.
	/// </summary>
	private void SetAlphaAllChild(Transform _transObj){
		for(int i=0;i<_transObj.childCount;i++){
			Transform child = _transObj.GetChild(i);
			
			if(child.tag=="AlphaPossible"){
				child.GetComponent<MeshRenderer>().material = matAlpha;
			}
			SetAlphaAllChild(child);
		}
	}
	/// <summary>
	/// Turns every Icon entry back to None by destroying its "BuildIcon(Clone)" child. The fixed
	/// count of 96 needs a list of at least that size, which initTileList provides.
	/// </summary>
	public void ResetBuildIcon(){
		
		for(int i=0;i<96;i++){
			if(listTileState[i]==TileState.Icon){
				string strIndex = string.Empty;
				if(i<10) strIndex = "00";
				else if(i<100) strIndex = "0";
				Transform nowTile = transform.FindChild("Arrangement/SelectBox/Weapon/"+strIndex+(i+1));
				
				for(int j=0;j<nowTile.childCount;j++){
					Transform nowTileChild = nowTile.GetChild(j);
					if(nowTileChild.name=="BuildIcon(Clone)"){
						listTileState[i]=TileState.None;
						Destroy(nowTileChild.gameObject);
					}
				}
			}
		}
	}
	/// <summary>
	/// Puts the "Shadow" material back on the selected tower and hero, but leaves dragTower and
	/// dragHero set.
	/// </summary>
	public void ResetSelectMark(){
		if (dragTower != null && dragTower.name=="Tower_Obj") {
			if (matShadow == null) {
				matShadow = YMManager.my.materialsDic["Shadow"];
			}
			dragTower.FindChild("1/Shadow").GetComponent<MeshRenderer>().material = matShadow;
		}
		if(dragHero != null){
			
			if (matShadow == null) {
				matShadow = YMManager.my.materialsDic["Shadow"];
			}
			dragHero.FindChild ("Shadow").GetComponent<MeshRenderer> ().material = matShadow;
		}
	}

	/// <summary>
	/// 지정된 번호의 타일 반환
	/// </summary>
	/// <returns>The tile to index.</returns>
	/// <param name="nIndex">N index.</param>
	public Transform getTileToIndex(int nIndex){
		
		
		// nIndex is 0-based: 40 gives the name "041". Returns null if there is no such tile.
		string strIndex = string.Empty;
		
		if(nIndex<10) strIndex = "00";
		else if(nIndex<100) strIndex = "0";

		Transform nowTile = transform.FindChild("Arrangement/SelectBox/Weapon/"+strIndex+(nIndex+1));
		
		return nowTile;
	}
	/// <summary>
	/// 생성 가능한 타일 반환(터치해서 생성시), null이면 비어있는 타일 없음.
	/// </summary>
	/// <returns>The empty tile.</returns>
	public Transform getEmptyTile(){
		for(int i=0;i<96;i++){
			if(listTileState[i]==TileState.None){
				string strIndex = string.Empty;
				
				if(i<10) strIndex = "00";
				else if(i<100) strIndex = "0";
				
				Transform nowTile = transform.FindChild("Arrangement/SelectBox/Weapon/"+strIndex+(i+1));
				if(nowTile!=null){
					return nowTile;
				}
			}
			
		}
		return null;		
	}
	/// <summary>
	/// nIndex is 0-based (tile number minus one); an index outside the list throws.
	/// </summary>
	public void setTileState(int nIndex,TileState nState){
		listTileState[nIndex] = nState;
	}
	/// <summary>
	/// 타일 상태에 맞춰 감시의 탑 설치 위치 정보를 세팅
	/// </summary>
	public void setDefensePositionFromTileState(){

		Transform wTile = transform.FindChild("Arrangement/SelectBox/Weapon");
		for (int i=41; i<=96; i++) {
			Transform wT = wTile.FindChild(i.ToString("000")+"/Tower_Obj");
			if (wT != null) {
				UserData.userInfo.defensePosition[i-1] = ""+(99090001 + wT.GetComponent<TowerObject>().TowerType);
			}else{
				if(UserData.userInfo.defensePosition[i-1]!="-1"){
					UserData.userInfo.defensePosition[i-1] = "-1";
				}

			}
		}
	}
	/// <summary>
	/// In Normal or TowerSelect, a tap drops any tower selection and puts a build icon on the tile.
	/// In other modes it only records the tile and, while dragging, snaps the preview to the tile's
	/// localPosition, which getTileIndex later matches.
	/// </summary>
	public void setActiveTile(Transform tile){
		if(nSceneMode==_SceneMode.Normal||nSceneMode == _SceneMode.TowerSelect){
			if(nSceneMode==_SceneMode.TowerSelect){
				nSceneMode = _SceneMode.Normal;
				ResetSelectMark();
				// tile.parent is the container of all weapon tiles, so move and delete icons are
				// cleared from every tile, not only the tapped one.
				Transform nowHeroTile = tile.parent;
				for(int i=0;i<nowHeroTile.childCount;i++){
					Transform child = nowHeroTile.GetChild(i);
					RemoveMoveAndDeleteIcon(child);
				}
				
			}
			CreateBuildIcon(tile);
			
			lastOverdTile = tile;
		}else{
			// 이동
			
			lastOverdTile = tile;
			if(dragTower!=null&&lastOverdTile!=null){
				if (nSceneMode == _SceneMode.DragNewTower || nSceneMode == _SceneMode.DragOldTower) {
					dragTower.transform.localPosition = lastOverdTile.transform.localPosition;
				}
			}
		}
			
	}
	
	/// <summary>
	/// Goes through every hero slot under "Pos/My" and destroys the move and delete icons made by
	/// CreateHeroMoveAndDeleteIcon.
	/// </summary>
	public void RemoveAllHeroMoveAndDelIcon(){
		Transform heroTile = transform.FindChild("Arrangement/Arrangement/Pos/My");
		for(int i=0;i<heroTile.childCount;i++){
			Transform nowTile = heroTile.GetChild(i);
			for(int j=0;j<nowTile.childCount;j++){
				Transform child = nowTile.GetChild(j);
				if(child.name=="DeleteHeroIcon(Clone)"||child.name=="MoveHeroIcon(Clone)"){
					Destroy(child.gameObject);
				}
			}
		}
	}
	public void RemoveAllMoveAndDeleteIcon(){
		Transform tile = transform.FindChild("Arrangement/SelectBox/Weapon/");
		for(int i=0;i<tile.childCount;i++){
			Transform nowTile = tile.GetChild(i);
			for(int j=0;j<nowTile.childCount;j++){
				Transform child = nowTile.GetChild(j);
				if(child.name=="DeleteIcon(Clone)"||child.name=="MoveIcon(Clone)"){
				Destroy(child.gameObject);
				}
			}
		}
	}
	/// <summary>
	/// Unity's Destroy is deferred to the end of the frame, so childCount and the indices stay
	/// valid while this loop runs.
	/// </summary>
	public void RemoveMoveAndDeleteIcon(Transform tile){
		for(int i=0;i<tile.childCount;i++){
			Transform child = tile.GetChild(i);
			if(child.name=="DeleteIcon(Clone)"||child.name=="MoveIcon(Clone)"){
				Destroy(child.gameObject);
			}
		}
	}
	/// <summary>
	/// 배치된 모든 영웅의 활성 상태 설정
	/// </summary>
	/// <param name="isActive">If set to <c>true</c> is active.</param>
	public void ActiveAllHero(bool isActive){
		
		// Each hero is activated or deactivated, and on activation its default animation clip is
		// played again.
		for(int i=0;i<listHero.Count;i++){
			listHero[i].gameObject.SetActive(isActive);
			if(isActive)listHero[i].animation.Play ();
		}
		
	}	
	/// <summary>
	/// The prefab key is the charList entry's DefIndex formatted to eight digits. Unlike towers,
	/// the NavMeshAgent is kept. If a "Char Pos" node exists, MainScene supplies the parent and a
	/// MainNavMove is added; otherwise the hero goes to slot "Pos/My/(nIndex+1)", where nIndex 0
	/// gives "1", without padding.
	/// </summary>
	public Transform CreateHero(int nIndex,Char haveChar){
		string charName = UserData.userInfo.charList[nIndex].DefIndex.ToString("00000000");
		Transform character = (Instantiate( YMManager.my.prefabDic[charName] ) as GameObject ).transform;
		character.gameObject.SetActive(false);
		DestroyObject( character.gameObject.GetComponent<CharBattle>( ) );
		DestroyObject( character.gameObject.GetComponent<StateMachine.StateMachineBehaviour>( ) );
		
		character.gameObject.SetActive(true);
		
		Transform charPosT = transform.FindChild("Char Pos");
		if(charPosT!=null){
			character.parent = transform.GetComponent<MainScene>().getCharPosEmpty(charPosT,true);
			character.gameObject.AddComponent<MainNavMove>().key = charPosT.name;
		}else{
			character.parent = transform.FindChild("Arrangement/Arrangement/Pos/My/"+(nIndex+1));
		}
		character.localPosition = Vector3.zero;
		character.localEulerAngles = Vector3.zero;
		character.localScale = Vector3.one;
		// Removing "(Clone)" lets HeroTouch and HeroIconTouch read the character number from fixed
		// positions in the name.
		character.name = character.name.Replace("(Clone)","");
		
		// Find returns the first entry with a matching DefIndex, which may not be charList[nIndex]
		// if two entries share it; if none matches, the chained call throws.
		string charWeaponIndex = UserData.userInfo.charList.Find(x=>x.DefIndex.ToString("00000000")==charName).WeaponIndex.ToString("00000000");
		character.gameObject.GetComponent<SevenChar>( ).weaponSet( charWeaponIndex );
		
		SelsaTra.setLayer( character , LayerMask.NameToLayer("Default") );
		
		character.gameObject.animation.Play (YMManager.my.aniDic["Idle01"] );
		
		BoxCollider boxColider = character.gameObject.AddComponent<BoxCollider>();
		// The collider is a trigger centered half a unit up, and it is the target the
		// UIButtonMessage below needs for taps.
		boxColider.isTrigger = true;
		boxColider.center = Vector3.up *.5f;
		
		UIButtonMessage msg = character.gameObject.AddComponent<UIButtonMessage> ();
		msg.target = gameObject;
		msg.functionName = "HeroTouch";
		return character;
	}

	/// <summary>
	/// 영웅을 터치한경우(맵에 배치되어 있는 상태에서 터치한 경우)
	/// </summary>
	/// <param name="obj">Object.</param>
	public void HeroTouch(GameObject obj){
		// In MoveHero mode, tapping a hero is handled as tapping its slot's marker: slot "3"
		// forwards its child "003".
		if(nSceneMode==_SceneMode.MoveHero){
			string strIndex = (int.Parse(obj.transform.parent.name)).ToString("000");
			HeroTileTouch(obj.transform.parent.FindChild(strIndex).gameObject);
			return;
		}else if(nSceneMode!=_SceneMode.Normal&&nSceneMode!=_SceneMode.HeroSelect&&nSceneMode!=_SceneMode.TowerSelect){
			return;
		}
		ResetSelectMark();
		ResetBuildIcon();
		RemoveAllMoveAndDeleteIcon();
		RemoveAllHeroMoveAndDelIcon();
		defenceUI.ResetHeroIconSelect();
		dragHero = obj.transform;

		// Keeps characters 2 and 3 of the name, so a name like "xx07yyyy" gives 7 and charIndex 6,
		// which lights up "Hero7". Names must be at least eight characters long.
		string strName = dragHero.name.Remove(4,4);
		string strRemove = strName.Remove(0,2);
		int charIndex = int.Parse(strRemove) -1;
		defenceUI.transform.FindChild ("HeroIcon/Hero"+(charIndex+1) +"/select").gameObject.SetActive (true);
		selectedHeroInfo = UserData.userInfo.charList[charIndex];
		
		if (matMChoice == null) {
			matMChoice = YMManager.my.materialsDic["MChoice"];
		}
		dragHero.FindChild("Shadow").GetComponent<MeshRenderer>().material = matMChoice;

		CreateHeroMoveAndDeleteIcon(dragHero.parent);
		nSceneMode = _SceneMode.HeroSelect;
		// Records the hero's slot, the same way TowerTouch records a tower's tile.
		lastOverdHeroTile = dragHero.parent;
	}
	/// <summary>
	/// 체크아이콘을 누른 경우
	/// </summary>
	/// <param name="obj">Object.</param>
	public void HeroMoveIconTouch(GameObject obj){
		// obj is the icon's sprite; its parent is the icon root and the parent above that is the
		// hero slot, which holds the matching delete icon.
		nSceneMode = _SceneMode.MoveHero;
		if(obj!=null){
			Destroy(obj.transform.parent.parent.FindChild("DeleteHeroIcon(Clone)").gameObject);
			Destroy(obj.transform.parent.gameObject);
		}

		setTowerAreaRed("Arrangement/SelectBox/Weapon",true);
	}
	/// <summary>
	/// 지움 아이콘을 누른 경우
	/// </summary>
	/// <param name="obj">Object.</param>
	public void HeroDeleteIconTouch(GameObject obj){
		// The mode becomes Normal before the one-hero check, so a refused delete still leaves
		// HeroSelect.
		nSceneMode = _SceneMode.Normal;
		if(MainScene.my.listHeros.Count<=1){
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("영웅은 반드시 한명 이상 배치되어야 합니다."));
			return;
		}
		if(obj!=null){
			Transform nowTile = obj.transform.parent.parent;
			Transform child = obj.transform.parent;
			if(dragHero!=null){
				// Slot "2" gives index 1, so entries 4 to 7 are reset to "-1".
				int nHeroIndex = int.Parse(nowTile.name)-1;
				for(int k=0;k<4;k++){
					UserData.userInfo.defensePosition[nHeroIndex*4+k] ="-1";
				}
				
				GetComponent<MainScene>().DeleteHero(dragHero);
				dragHero = null;
				selectedHeroInfo = null;
			}
			Destroy(nowTile.FindChild("MoveHeroIcon(Clone)").gameObject);
			Destroy(child.gameObject);
			
			ResetSelectMark();
			setTowerAreaRed("Arrangement/SelectBox/Weapon",false);
			defenceUI.ResetHeroIconSelect();
		}

	}
	/// <summary>
	/// 타일을 누른 경우, 체크된 영웅에 따라서 기능이 변경됨(이동인지/추가인지 등등)
	/// </summary>
	/// <param name="obj">Object.</param>
	public void HeroTileTouch(GameObject obj){
		// obj is a slot's marker tile and nowTile is the slot that holds it.
		Transform nowTile = obj.transform.parent;
		if(nSceneMode == _SceneMode.MoveHero){
			// 움직일 영웅, 움직일 위치가 선정된 경우
			if(dragHero!=null){
				// nHeroIndex is the slot the hero leaves. Each slot n uses defensePosition entries
				// (n-1)*4 to (n-1)*4+3.
				int nHeroIndex = int.Parse(dragHero.parent.name) -1;
				
				// Every slot holds its marker, so a second child means something else is there,
				// such as a hero, and the heroes are swapped.
				if(obj.transform.parent.childCount>1){ // swap만 가능함.
					Transform lastTile = obj.transform.parent;
					for(int i=0;i<lastTile.childCount;i++){
						
						Transform child = lastTile.GetChild(i);
						CharDeck temp = child.GetComponent<CharDeck>();
						if(temp!=null){
							child.parent = dragHero.parent;
							child.localPosition = Vector3.zero;
							string strName = child.name.Remove(4,4);
							string strRemove = strName.Remove(0,2);
							int charIndex = int.Parse(strRemove) -1;
							
							for(int k=0;k<4;k++){
								UserData.userInfo.defensePosition[nHeroIndex*4+k] =""+UserData.userInfo.charList[charIndex].CharIndex;
							}
							temp.TargetDefSlot = dragHero.GetComponent<CharDeck>().TargetDefSlot;
							
						}
					}
				}else{
					for(int k=0;k<4;k++){
						UserData.userInfo.defensePosition[nHeroIndex*4+k] ="-1";
					}
				}
				
				// Example: moving from slot 2 to marker "005" clears or swaps entries 4 to 7 and
				// fills entries 16 to 19.
				int newHeroIndex = int.Parse(obj.name) -1;
				for(int k=0;k<4;k++){
					UserData.userInfo.defensePosition[newHeroIndex*4+k] =""+selectedHeroInfo.CharIndex;
				}
				
				// With false, the hero keeps its local values, so it sits at the new slot's origin
				// just as it sat at the old one's.
				dragHero.SetParent(obj.transform.parent,false);
				dragHero.GetComponent<CharDeck>().TargetDefSlot = int.Parse (obj.name);
				
				
			}
			ResetSelectMark();
			nSceneMode = _SceneMode.Normal;
			setTowerAreaRed("Arrangement/SelectBox/Weapon",false);
			defenceUI.ResetHeroIconSelect();
			
		}else if(nSceneMode == _SceneMode.AddHero && selectedHeroInfo!=null){
			// 영웅전술대에 배치된 영웅을 추가하려는 경우
			Transform hero = transform.FindChild("Arrangement/Arrangement/Pos/My");
			// Counts the slots that hold more than their marker. At five the popup is shown and
			// the mode stays AddHero.
			int nCntH=0;
			for(int i=0;i<hero.childCount;i++){
				Transform t = hero.GetChild(i);
				if(t.childCount>1){
					nCntH++;
				}
			}
			if(nCntH>=5){
				PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("영웅은 5명까지만 배치 가능합니다."));
				return;
			}
			int nHeroIndex = int.Parse(obj.name)-1;
			Transform nT = transform.GetComponent<MainScene>().CreateHero(transform.FindChild("Char Pos"), nHeroIndex+1,selectedHeroInfo);
			nT.position = obj.transform.position;
			nT.GetComponent<CharDeck>().SetHeroDefenceMode(transform);
			nSceneMode = _SceneMode.Normal;
			
			// Arrays are reference types, so writing to DefPos writes to userInfo.defensePosition
			// directly.
			string[] DefPos = UserData.userInfo.defensePosition;
			for(int k=0;k<4;k++){
				DefPos[nHeroIndex*4+k] =""+selectedHeroInfo.CharIndex;
			}
			
			selectedHeroInfo = null;
			defenceUI.ResetHeroIconSelect();
			ResetSelectMark();
			setTowerAreaRed("Arrangement/SelectBox/Weapon",false);
			setHeroAreaRed("Arrangement/Arrangement/Pos/My",false);
		}
		
	}
	
	/// <summary>
	/// 터치됨 타워에 이동, 삭제 아이콘 생성
	/// </summary>
	/// <param name="tower">Tower.</param>
	public void CreateMoveAndDeleteIcon(Transform tower){
		// Existing icons on the tile are removed first, so tapping again does not stack a second
		// pair.
		Transform nowTile = tower.parent;
		RemoveMoveAndDeleteIcon(nowTile); 
		
		GameObject iconMove = Instantiate(YMManager.my.prefabDic["MoveIcon"]) as GameObject;
		iconMove.transform.parent = nowTile;
		iconMove.transform.localPosition = Vector3.zero;
		iconMove.transform.localEulerAngles = Vector3.zero;
		iconMove.transform.localScale = new Vector3(0.015f,0.015f,0.015f);
		iconMove.SetActive(true);

		UISprite iconMoveSprite = iconMove.transform.GetChild(0).GetComponent<UISprite>();
		iconMoveSprite.transform.localPosition = new Vector3(65f,100f,40f);
		iconMoveSprite.transform.localEulerAngles = new Vector3(30f,45f,0f);
		iconMoveSprite.SetDimensions(174,112);
		iconMoveSprite.transform.localScale = Vector3.one;

		// Both sprites are 174 wide. With center +43 and size 87, the move collider spans -0.5 to
		// 86.5; with center -43, the delete collider spans -86.5 to 0.5. Each icon takes one half
		// of the area.
		iconMoveSprite.GetComponent<BoxCollider>().center = new Vector3(43f,0f,0f);
		iconMoveSprite.GetComponent<BoxCollider>().size = new Vector3(87f,112f,0f);

		iconMoveSprite.spriteName = "DefenseDeck_Move";
		
		GameObject iconBroken = Instantiate(YMManager.my.prefabDic["DeleteIcon"]) as GameObject;
		iconBroken.transform.parent = nowTile;
		iconBroken.transform.localPosition = Vector3.zero;
		iconBroken.transform.localEulerAngles = Vector3.zero;
		iconBroken.transform.localScale = new Vector3(0.015f,0.015f,0.015f);
		iconBroken.SetActive(true);
		
		UISprite iconBrokenSprite = iconBroken.transform.GetChild(0).GetComponent<UISprite>();
		iconBrokenSprite.transform.localPosition = new Vector3(20f,120f,40f);
		iconBrokenSprite.transform.localEulerAngles = new Vector3(30f,45f,0f);
		iconBrokenSprite.transform.localScale = Vector3.one;
		iconBrokenSprite.SetDimensions(174,112);

		iconBrokenSprite.GetComponent<BoxCollider>().center = new Vector3(-43f,0f,0f);
		iconBrokenSprite.GetComponent<BoxCollider>().size = new Vector3(87f,112f,0f);
		
		iconBrokenSprite.spriteName = "DefenseDeck_Broken";
	}
	/// <summary>
	/// 타일 터치시 영웅 이동, 삭제 아이콘 생성
	/// </summary>
	/// <param name="tile">Tile.</param>
	public void CreateHeroMoveAndDeleteIcon(Transform tile){

		// Makes the icon size independent of tile scale, and on territories 3 and above also of
		// camera zoom. A tile scale of 2 with orthographic size 5 gives zoom 0.1, so the move
		// sprite sits at (-0.01,0.6,0) with scale 0.007.
		float zoom = 1f/ tile.localScale.x;
		if(SelsaTra.getTerritoryIndex()>=3){
			zoom = zoom/mainCamera.orthographicSize;
		}

		GameObject iconMove = Instantiate(YMManager.my.prefabDic["MoveHeroIcon"]) as GameObject;
		iconMove.transform.parent = tile;
		iconMove.transform.localPosition = Vector3.zero;
		iconMove.transform.localEulerAngles = new Vector3(0f,180f,0f);
		iconMove.transform.localScale = Vector3.one;
		UISprite moveSprite = iconMove.transform.GetChild(0).GetComponent<UISprite>();
		moveSprite.spriteName = "DefenseDeck_HeroMove";
		moveSprite.SetDimensions(174,112);
		
		iconMove.SetActive(true);
		iconMove.transform.LookAt(mainCamera.transform);

		Transform moveHeroIcon = iconMove.transform.FindChild("Sprite");
		moveHeroIcon.localPosition = new Vector3(-0.1f,6f,0f)*zoom;
		moveHeroIcon.localEulerAngles = new Vector3(0f,180f,6f);
		moveHeroIcon.localScale = Vector3.one*zoom*0.07f;
		// Only the target is set here; the handler name comes from the prefab's own
		// UIButtonMessage.
		moveHeroIcon.GetComponent<UIButtonMessage>().target = gameObject;

		GameObject iconBroken = Instantiate(YMManager.my.prefabDic["DeleteHeroIcon"]) as GameObject;
		iconBroken.transform.parent = tile;
		iconBroken.transform.localPosition = Vector3.zero;
		iconBroken.transform.localEulerAngles = new Vector3(0f,180f,0f);
		iconBroken.transform.localScale = Vector3.one;
		
		iconBroken.SetActive(true);
		
		// The delete icon faces this object's "Main Camera" child, not mainCamera.
		iconBroken.transform.LookAt(transform.FindChild("Main Camera"));
		
		Transform brokenHeroIcon = iconBroken.transform.FindChild("Sprite");
		brokenHeroIcon.localPosition = new Vector3(2.7f,5.35f,0f)*zoom;
		brokenHeroIcon.localEulerAngles = new Vector3(0f,180f,6f);
		brokenHeroIcon.localScale = Vector3.one*zoom*0.07f;
		brokenHeroIcon.GetComponent<UIButtonMessage>().target = gameObject;
		
	}
	/// <summary>
	/// 타일 터치시(== 타워 추가)
	/// </summary>
	/// <param name="_tile">_tile.</param>
	public void CreateBuildIcon(Transform _tile){
		// Repeating the last tile changes nothing, so a second tap does not rebuild the icon.
		if(lastOverdTile==_tile){
			return;
		}
		Transform nowTile = _tile.parent;
		// Clears build icons on all sibling tiles and sets their entries back to None, so at most
		// one build icon exists at a time.
		for(int i=0;i<nowTile.childCount;i++){
			Transform child = nowTile.GetChild(i);
			for(int j=0;j<child.childCount;j++){
				Transform temp = child.GetChild(j);
				if(temp.name=="BuildIcon(Clone)"){
					int nIndex = int.Parse(child.name)-1;
					listTileState[nIndex] = TileState.None;
					Destroy(temp.gameObject);
				}
			}
		}
		// The tapped tile's entry becomes Icon whatever it held before.
		listTileState[int.Parse(_tile.name)-1] = TileState.Icon;
		GameObject iconB=Instantiate(YMManager.my.prefabDic["BuildIcon"]) as GameObject;
		iconB.transform.parent = _tile;
		iconB.transform.localPosition = Vector3.zero;
		iconB.transform.localEulerAngles = Vector3.zero;
		iconB.transform.localScale = new Vector3(0.015f,0.015f,0.015f);
		iconB.SetActive(true);
		
	}
	/// <summary>
	/// 배치창 열림, 영웅을 배치 모드로 전환
	/// </summary>
	public void SetHeroDefenceMode(){
			// Switches every hero in MainScene's list to defence mode; the list is bound on first
			// use.
			if(listHero==null){
				listHero = GetComponent<MainScene>().listHeros;
			}
			for(int i=0;i<listHero.Count;i++){
				Transform moveT = transform.FindChild("Arrangement/Arrangement/Pos/My/"+(i+1));
				Transform hero = listHero[i];
				hero.GetComponent<CharDeck>().SetHeroDefenceMode(transform);
			}
	}
	/// <summary>
	/// 빠져나감
	/// </summary>
	public void SetHeroIdleMode(){
		if(listHero==null){
			listHero = GetComponent<MainScene>().listHeros;
		}

		// Each hero gets a free position under "Char Pos" from MainScene and is sent there in stay
		// mode.
		Transform startT = transform.FindChild ("Char Pos");
		for(int i=0;i<listHero.Count;i++){
			Transform moveT = transform.GetComponent<MainScene>().getCharPosEmpty(startT,true);
			Transform hero = listHero[i];
			hero.GetComponent<CharDeck>().SetHeroStayMode(moveT);
		}
	}

	/// <summary>
	/// 좌측, 보유한 영웅 터치해서 추가하는 경우
	/// </summary>
	/// <param name="obj">Object.</param>
	public void HeroIconTouch(GameObject obj){
		// The icon's name gives the hero number: "Hero3" gives 2. Numbers beyond the owned
		// characters are ignored.
		int nHIndex = int.Parse(obj.name.Replace("Hero",""))-1;
		if(nHIndex>=UserData.userInfo.charList.Count)
		{
			return;
		}
		Char haveChar = UserData.userInfo.charList[nHIndex];
		
		if(listHero==null){
			listHero = GetComponent<MainScene>().listHeros;
		}
		
		Transform uiVar = obj.transform.parent;
		// Clears the select marker on every sibling icon before this one is chosen.
		for(int i=0;i<uiVar.childCount;i++){
			Transform child = uiVar.GetChild(i);
			child.FindChild("select").gameObject.SetActive(false);
		}
		selectedHeroInfo = UserData.userInfo.charList[nHIndex];
		Transform heroNow = null;
		for(int i=0;i<listHero.Count;i++){
			// Null entries are skipped; the name parsing matches HeroTouch.
			if(listHero[i]!=null){
				string strName = listHero[i].name.Remove(4,4);
				string strRemove = strName.Remove(0,2);
				int charIndex = int.Parse(strRemove) -1;
				if(charIndex==nHIndex){
					heroNow = listHero[i];
				}
			}
		}
		if(heroNow!=null){
			// HeroTouch returns early outside Normal, HeroSelect and TowerSelect, so the mode is
			// set first to make sure the selection goes through from any mode.
			nSceneMode = _SceneMode.HeroSelect;
			HeroTouch(heroNow.gameObject);
		}else{
			// No hero with this number is placed yet, so add mode starts and the next slot tap in
			// HeroTileTouch creates it.
			nSceneMode = _SceneMode.AddHero;
			RemoveAllHeroMoveAndDelIcon();
			ResetSelectMark();
			ResetBuildIcon();
			setTowerAreaRed("Arrangement/SelectBox/Weapon",true);
			obj.transform.FindChild("select").gameObject.SetActive(true);
		}
	}
}
