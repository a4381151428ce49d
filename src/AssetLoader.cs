/*
 * Loads Spine skeleton data for crew and enemies from Resources and hands it to gameplay code,
 * along with portrait and skill sprites set in the inspector. Awake loads the crew skeletons,
 * Start loads the common enemies and schedules LoadInitialEnemies half a second later. The two
 * world arrays work as a double buffer: useFirstArray picks which one the getters read, and
 * LoadWorldEnemies flips the flag, then refills the array that is no longer read.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Xml.Serialization;
using DG.Tweening;

public class AssetLoader : MonoBehaviour {

	[Header("1 Mimic, 12 Commons, 1 bosses, 5 specific")]
	public const int MAX_COMMON_ENEMIES = 12;
	public const int MAX_BOSSES_PER_LEVEL =1;
	public const int MAX_ENEMIES_PER_LEVEL =5;

	private SkeletonDataAsset[] a_common = new SkeletonDataAsset[MAX_COMMON_ENEMIES];
	/// <summary>
	/// Each world array has 6 slots: index 0 is the world's final boss and 1 to 5 are its other
	/// enemies, as GetOrderedEnemy reads them.
	/// </summary>
	private SkeletonDataAsset[] a_WorldOne = new SkeletonDataAsset[MAX_ENEMIES_PER_LEVEL+MAX_BOSSES_PER_LEVEL];
	private SkeletonDataAsset[] a_WorldTwo = new SkeletonDataAsset[MAX_ENEMIES_PER_LEVEL+MAX_BOSSES_PER_LEVEL];

	private SkeletonDataAsset[] crewSkeletonsData;

	public Sprite[] crewSkillsImages;

	[Header("Portraits, in order")]
	public Sprite[] portraitImages;

	/// <summary>
	/// True means getters read a_WorldOne; false means a_WorldTwo.
	/// </summary>
	private bool useFirstArray= true;
	/// <summary>
	/// These stay unset until LoadWorldEnemies assigns them.
	/// </summary>
	private Texture t_WorldOne;
	private Texture t_WorldTwo;

	// Use this for initialization
	void Awake () {
		
		// GetCrewSkel indexes into this array in the order LoadAll returns it.
		crewSkeletonsData = Resources.LoadAll<SkeletonDataAsset>("Atlas/AtlasTripulantes");
		// vSync has to be off for targetFrameRate to apply.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 40;
	}

	void Start(){		
		DOTween.Init().SetCapacity(45, 15);
        
        for(int i = 0; i < a_common.Length; i++){
			// Files E_0_0 to E_0_11 must all exist, since the result is dereferenced at once;
			// index 0 is the mimic chest.
			a_common[i]= Resources.Load("Atlas/Enemy/Common/E_0_"+i+"_SkeletonData") as SkeletonDataAsset;
			a_common[i].scale = 0.4f;		}
		// Invoked by name, so renaming LoadInitialEnemies breaks this call without a compile
		// error.
		Invoke("LoadInitialEnemies",0.5f);
	}
	private void SwitchArray(){
		useFirstArray = !useFirstArray;
	}

	/// <summary>
	/// Fills the active array with the current world and the other with the next one; for example,
	/// worldMapIndex 1 loads World 2 into a_WorldOne and World 3 into a_WorldTwo.
	/// </summary>
	public void LoadInitialEnemies(){
		useFirstArray = true;
		// From worldMapIndex 4 on, the second array wraps to World 1, so index 4 gives World 5 and
		// World 1.
		if(LevelController.worldMapIndex < 4){
			for(int i = 0; i < a_WorldOne.Length; i++){
				a_WorldOne[i] = (SkeletonDataAsset) Resources.Load("Atlas/Enemy/World "+(LevelController.worldMapIndex+1)+"/E_"+(LevelController.worldMapIndex+1)+"_"+i+"_SkeletonData");
				a_WorldOne[i].scale = 0.4f;
				// Only this skeleton is drawn larger, at 0.6 instead of 0.4.
				if(a_WorldOne[i].name == "E_2_3_SkeletonData"){
					a_WorldOne[i].scale = 0.6f;
				}
			}
			for(int i = 0; i < a_WorldTwo.Length; i++){
				a_WorldTwo[i] = (SkeletonDataAsset) Resources.Load("Atlas/Enemy/World "+(LevelController.worldMapIndex+2)+"/E_"+(LevelController.worldMapIndex+2)+"_"+i+"_SkeletonData");
				a_WorldTwo[i].scale = 0.4f;
				if(a_WorldTwo[i].name == "E_2_3_SkeletonData"){
					a_WorldTwo[i].scale = 0.6f;
				}
			}
		}else{
			for(int i = 0; i < a_WorldOne.Length; i++){
				a_WorldOne[i] = (SkeletonDataAsset) Resources.Load("Atlas/Enemy/World "+(LevelController.worldMapIndex+1)+"/E_"+(LevelController.worldMapIndex+1)+"_"+i+"_SkeletonData");
				a_WorldOne[i].scale = 0.4f;
				if(a_WorldOne[i].name == "E_2_3_SkeletonData"){
					a_WorldOne[i].scale = 0.6f;
				}
			}
			for(int i = 0; i < a_WorldTwo.Length; i++){
				a_WorldTwo[i] = (SkeletonDataAsset)  Resources.Load("Atlas/Enemy/World "+(1)+"/E_"+(1)+"_"+i+"_SkeletonData");
				a_WorldTwo[i].scale = 0.4f;
				if(a_WorldTwo[i].name == "E_2_3_SkeletonData"){
					a_WorldTwo[i].scale = 0.6f;
				}
			}
		}
	}

	/// <summary>
	/// Starting from the initial load with the flag true, LoadWorldEnemies(3) sets the flag false
	/// so getters read a_WorldTwo, unloads t_WorldOne, and refills a_WorldOne from World 3 with
	/// texture atlas_world_2.
	/// </summary>
	public void LoadWorldEnemies(int index){

		SwitchArray();//trocar
		// Must follow SwitchArray, since it reads the new flag to unload the texture of the array
		// about to be refilled.
		UnloadEnemiesArray();//descarregar o que sobrou

		if(useFirstArray){
			t_WorldTwo = Resources.Load("Atlas/Enemy/World " + index + "/atlas_world_"+(index-1)) as Texture;
			for(int i = 0; i < a_WorldTwo.Length; i++){
				a_WorldTwo[i] = (SkeletonDataAsset)  Resources.Load("Atlas/Enemy/World "+index+"/E_"+index+"_"+i+"_SkeletonData");
				a_WorldTwo[i].scale = 0.4f;
				// Replaces the first material's texture on every skeleton with the separately
				// loaded world atlas.
				a_WorldTwo[i].atlasAssets[0].materials[0].mainTexture = t_WorldTwo;
				if(a_WorldTwo[i].name == "E_2_3_SkeletonData"){
					a_WorldTwo[i].scale = 0.6f;
				}
			}
		}
		else{
			t_WorldOne = Resources.Load("Atlas/Enemy/World " + index + "/atlas_world_"+(index-1)) as Texture;
			for(int i = 0; i < a_WorldOne.Length; i++){
				a_WorldOne[i] = (SkeletonDataAsset)  Resources.Load("Atlas/Enemy/World "+index+"/E_"+index+"_"+i+"_SkeletonData");
				a_WorldOne[i].scale = 0.4f;
				a_WorldOne[i].atlasAssets[0].materials[0].mainTexture = t_WorldOne;
				if(a_WorldOne[i].name == "E_2_3_SkeletonData"){
					a_WorldOne[i].scale = 0.6f;
				}
			}
		}
	}
	void UnloadEnemiesArray(){
		if(useFirstArray){
			Resources.UnloadAsset(t_WorldTwo);
		}else{
			Resources.UnloadAsset(t_WorldOne);
		}
		// After dropping the inactive texture, asks Unity to free unreferenced assets and forces a
		// garbage collection.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public void UnloadAllEnemies(){
		Resources.UnloadAsset(t_WorldTwo);
		Resources.UnloadAsset(t_WorldOne);
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}


	public SkeletonDataAsset GetRandomEnemy(){
		// Returns the same common enemy every call.
		return a_common [1];
	}
	/// <summary>
	/// Level 20 gives the boss at index 0, level 15 a random mini boss from 1 to 5, and level 7
	/// falls through to the mimic and common rolls; Range with ints excludes its upper bound.
	/// </summary>
	public SkeletonDataAsset GetOrderedEnemy(){
		if(LevelController.worldLevel % 10 == 0){ // its a final boss level, always the same
			if(useFirstArray){
				return a_WorldOne[0];//the final enemy
			}else{
				return a_WorldTwo[0];//the final enemy
			}
		}else if(LevelController.worldLevel % 5 == 0){ //its a mini boss
			if(useFirstArray){
                return a_WorldOne[UnityEngine.Random.Range(1, a_WorldOne.Length)];//from index 1 to the end mini boss
            }else{
                return a_WorldTwo[UnityEngine.Random.Range(1, a_WorldTwo.Length)];//from index 1 to the end mini boss
			}
		}else{
			// A roll from 1 to 100, so a mimic chance of 10 gives a mimic 10 times in 100.
			int mimicRNG = UnityEngine.Random.Range (1,101);//select the type
			if(mimicRNG <= GameController.GetMimicChance()){//is a mimic chest?
				return a_common[0];//index 0 is the mimic chest
			}else{
				int specificRNG = UnityEngine.Random.Range (1,101);
				// Even split between the active world's enemies and common enemies 1 to 11.
				if(specificRNG <= 50){
					if(useFirstArray){
						return a_WorldOne[UnityEngine.Random.Range (1,a_WorldOne.Length)];//from index 1 ! avoid bosses in common levels
					}else{
						return a_WorldTwo[UnityEngine.Random.Range (1,a_WorldTwo.Length)];//from index 1 ! avoid bosses in common levels
					}
				}else{
					return a_common[UnityEngine.Random.Range (1,a_common.Length)];//from index 1 to the end
				}
			}

		}

	}

	/// <summary>
	/// Searches only the active world array; on no match it logs and falls back to common enemy 1.
	/// </summary>
	public SkeletonDataAsset GetEnemyByName(string name){
		if(useFirstArray){
			for(int i = 0; i < a_WorldOne.Length; i++){
				if(a_WorldOne[i].name == name){
					return a_WorldOne[i];
				}
			}
 		}else{
			for(int i = 0; i < a_WorldTwo.Length; i++){
				if(a_WorldTwo[i].name == name){
					return a_WorldTwo[i];
				}
			}
		}
		Debug.Log("[AssetLoader: GetEnemyByName()] Enemy "+name+ " not found.");
		return a_common[1];
	}

    public SkeletonDataAsset GetCrewSkel(int i)
    {
		return crewSkeletonsData[i];
	}


	public Sprite GetPortrait(int _index){
		return portraitImages[_index];
	}

	/// <summary>
	/// crewSkillsImages must keep this order for slots 0 to 7, with the socket icon last, since
	/// SOCKET and any unlisted type use the last entry.
	/// </summary>
	public Sprite GetSkillSprite(CrewSkills.SkillType _type){
		Sprite spriteReturned;
		switch(_type){
			case CrewSkills.SkillType.DPS:{
				spriteReturned = crewSkillsImages[0];
				break;
			}
			case CrewSkills.SkillType.GDPS:{
				spriteReturned = crewSkillsImages[1];
				break;
			}
			case CrewSkills.SkillType.GTAP:{
				spriteReturned = crewSkillsImages[2];
				break;
			}
			case CrewSkills.SkillType.DPSTOTAP:{
				spriteReturned = crewSkillsImages[3];
				break;
			}
			case CrewSkills.SkillType.GOLD:{
				spriteReturned = crewSkillsImages[4];
				break;
			}
			case CrewSkills.SkillType.CHC:{
				spriteReturned = crewSkillsImages[5];
				break;
			}
			case CrewSkills.SkillType.CHD:{
				spriteReturned = crewSkillsImages[6];
				break;
			}
			case CrewSkills.SkillType.EVO:{
				spriteReturned = crewSkillsImages[7];
				break;
			}
			case CrewSkills.SkillType.SOCKET:{
				spriteReturned = crewSkillsImages[crewSkillsImages.Length-1];
				break;
			}
			default:{
				spriteReturned = crewSkillsImages[crewSkillsImages.Length-1];
				break;
			}
		}
		return spriteReturned;
	}

}
