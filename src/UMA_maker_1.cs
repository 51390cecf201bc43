/*
 * Builds a UMA character at runtime as a child of this object and keeps its Animator and shader in
 * step with each build. Awake looks up the generator and slot, overlay and race libraries by scene
 * object name, and Start optionally calls GenerateUMA. GenerateUMA creates a tagged child object
 * with a dynamic avatar, hooks the created and updated callbacks, adds humanoid and tutorial DNA,
 * fills the recipe through CreateNeutral and asks UMA to build. The slot and overlay helpers all
 * index into the recipe's slot array, so they only work after GenerateUMA has allocated it.
 */
using System;
using UnityEngine;
using UMA;

public class UMA_maker_1 : MonoBehaviour
{
    /// <summary>
    /// Chooses the colour set that CreateNeutral applies to skin, shirt and jeans.
    /// </summary>
    public CHARACTER character;

    //FIND THESE GAMEOBJECTS
    private UMAGeneratorBase generator;

    private SlotLibrary slotLibrary;
    private OverlayLibrary overlayLibrary;
    private RaceLibrary raceLibrary;
    public RuntimeAnimatorController animController;
    /// <summary>
    /// Multiplied onto this object's localScale in the created callback, so 1 keeps the original
    /// size and 2 doubles it.
    /// </summary>
    public int character_scale = 1;
    private UMADynamicAvatar umaDynamicAvatar;
    private UMAData umaData;
    private UMADnaHumanoid umaDna;
    private UMADnaTutorial umaTutorialDNA;
    public Shader uma_shader;
    private TextAsset bonelist;
    private string[] bones;
    /// <summary>
    /// Fixed size of the recipe's slot array; CreateNeutral fills indices 0 to 8, and any index of
    /// 20 or more passed to the slot helpers throws IndexOutOfRangeException.
    /// </summary>
    private int numberOfSlots = 20;
    public string avatarName;
    private TextAsset avatar_string;
    private Animator UMAnimator;
    public string item_layer;
    private GameObject UMA_object;
    public bool generateOnStart;
    public bool swap_shader;
    public bool toonify;

    public enum CHARACTER
    {
        JESSICA, DEPRESSION
    }

    public enum RACE
    {
        MALE, FEMALE
    }

    private void Awake()
    {
        // GameObject.Find returns null when no object has that name, and the GetComponent call on
        // it then throws. Awake runs before Start, so these references exist before GenerateUMA
        // can run from Start.
        generator = GameObject.Find("UMAGenerator").GetComponent<UMAGeneratorBase>();
        slotLibrary = GameObject.Find("SlotLibrary").GetComponent<SlotLibrary>();
        overlayLibrary = GameObject.Find("OverlayLibrary").GetComponent<OverlayLibrary>();
        raceLibrary = GameObject.Find("RaceLibrary").GetComponent<RaceLibrary>();
        bonelist = Resources.Load("bodyparts") as TextAsset;
    }

    public void LoadCharacters()
    {
        string file_name = "";
        avatar_string = Resources.Load(file_name) as TextAsset;
    }

    void Start()
    {
        LoadCharacters();
        
        // When generateOnStart is false, GenerateUMA must be called from elsewhere before
        // Regenerate or any slot helper, or umaData is still null.
        if (generateOnStart) GenerateUMA();
    }

    /// <summary>
    /// Marks shape, mesh and texture dirty so the next generator pass rebuilds all three after
    /// recipe or DNA edits.
    /// </summary>
    public void Regenerate()
    {
        umaData.isShapeDirty = true;
        umaData.isMeshDirty = true;
        umaData.isTextureDirty = true;
        umaData.Dirty();
    }

    public void GenerateUMA()
    {
        UMA_object = new GameObject(avatarName);
        // dispell_on_use finds the player's Animator through this tag, so it must also be defined
        // in the project's tag list.
        UMA_object.tag = "UMA_player";
        umaDynamicAvatar = UMA_object.AddComponent<UMADynamicAvatar>();
        umaDynamicAvatar.Initialize();
        umaData = umaDynamicAvatar.umaData;
        // Subscribed before UpdateNewRace so the callbacks also fire for the first build.
        umaData.OnCharacterCreated += this.CharacterCreatedCallback;
        umaData.OnCharacterUpdated += this.CharacterUpdatedCallback;
        umaDynamicAvatar.umaGenerator = generator;

        //state that our recipe will contain a maximum of numberOfSlots slots
        umaData.umaRecipe.slotDataList = new SlotData[numberOfSlots];

        
        //add DNA to our character
        umaDna = new UMADnaHumanoid();
        umaTutorialDNA = new UMADnaTutorial();
        umaData.umaRecipe.AddDna(umaDna);
        umaData.umaRecipe.AddDna(umaTutorialDNA);

        // Needs umaDna to exist, because it writes DNA values after filling the slots.
        CreateNeutral();

        //set animation controller
        umaDynamicAvatar.animationController = animController;
        
        //update our avatar 
        //finally generate the UMa!
        umaDynamicAvatar.UpdateNewRace();

        // A zero local position and identity rotation put the avatar exactly on this object's
        // origin and facing.
        UMA_object.transform.parent = gameObject.transform;
        UMA_object.transform.localPosition = Vector3.zero;
        UMA_object.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Sets the HumanFemale race and fills slots 0 to 8. The defaults match the JESSICA branch, so
    /// JESSICA gives white skin, a red shirt and blue jeans, while DEPRESSION turns skin, shirt and
    /// jeans all black.
    /// </summary>
    private void CreateNeutral()
    {
        Color skinColor = Color.white;
        Color overlayColor1 = Color.red;
        Color overlayColor2 = Color.blue;

        if (character == CHARACTER.JESSICA)
        {
            skinColor = Color.white;
            overlayColor1 = Color.red;
            overlayColor2 = Color.blue;
        }
        else if (character == CHARACTER.DEPRESSION)
        {
            skinColor = Color.black;
            overlayColor1 = Color.black;
            overlayColor2 = Color.black;
        }

        UMAData.UMARecipe umaRecipe = umaDynamicAvatar.umaData.umaRecipe;

        //set base race - this tells the recipe what gameobjects we can us - i.e. all our slot libraries
        umaRecipe.SetRace(raceLibrary.GetRace("HumanFemale"));

        // Each SetSlot has to come before the overlay call for the same index, because overlays
        // are added to the slot object stored there.
        SetSlot(0, "FemaleEyes");
        AddOverlay(0, "EyeOverlay");

        SetSlot(1, "FemaleInnerMouth");
        AddOverlay(1, "InnerMouth");

        SetSlot(2, "FemaleHead_ElvenEars");
        AddOverlay(2, "FemaleHead01", skinColor);

        SetSlot(3, "FemaleFace");
        // The face takes the overlay list of slot 2 (head), and the feet later take that of slot 6
        // (legs), so they share skin and jeans overlays.
        LinkOverlay(3, 2);

        SetSlot(4, "FemaleHands");
        AddOverlay(4, "FemaleBody01", skinColor);

        SetSlot(5, "FemaleTorso");
        AddOverlay(5, "FemaleShirt02", overlayColor1);

        SetSlot(6, "FemaleLegs");
        AddOverlay(6, "FemaleJeans01", overlayColor2);

        SetSlot(7, "FemaleFeet");
        LinkOverlay(7, 6);

        // The hair slot gets no overlay here.
        SetSlot(8, "FemaleLongHair01");

        // DNA fields not set here, such as upperWeight and forearmWidth, keep the values the new
        // UMADnaHumanoid started with.
        umaDna.armWidth = .5f;
        umaDna.breastSize = .5f;
        umaDna.gluteusSize = .5f;
        umaDna.headWidth = .6f;
        umaDna.legSeparation = .5f;
        umaDna.lowerMuscle = 0.6f;
        umaDna.lowerWeight = .5f;
        umaDna.neckThickness = .5f;
        umaDna.belly = 0.5f;
        umaDna.waist = 0.5f;
        umaDna.upperMuscle = 0.5f;
    }

    /// <summary>
    /// Writes one value to six DNA fields; for example, SetBodyMass(0.7f) sets upper and lower
    /// muscle and weight and both arm widths to 0.7. It marks nothing dirty, so Regenerate is
    /// needed to rebuild.
    /// </summary>
    private void SetBodyMass(float mass)
    {
        umaDna.upperMuscle = mass;
        umaDna.upperWeight = mass;
        umaDna.lowerMuscle = mass;
        umaDna.lowerWeight = mass;
        umaDna.armWidth = mass;
        umaDna.forearmWidth = mass;
    }


    /// <summary>
    /// Both overloads create a new overlay from the library and append it to the slot at that
    /// index. A null entry there throws NullReferenceException.
    /// </summary>
    private void AddOverlay(int slot, string overlayName)
    {
        umaData.umaRecipe.slotDataList[slot].AddOverlay(overlayLibrary.InstantiateOverlay(overlayName));
    }
    private void AddOverlay(int slot, string overlayName, Color color)
    {
        umaData.umaRecipe.slotDataList[slot].AddOverlay(overlayLibrary.InstantiateOverlay(overlayName, color));
    }

    /// <summary>
    /// Call after the source slot's overlays have been added, since it takes whatever list that
    /// slot holds at this moment.
    /// </summary>
    private void LinkOverlay(int slotNumber, int slotToLink)
    {
        umaData.umaRecipe.slotDataList[slotNumber].SetOverlayList(umaData.umaRecipe.slotDataList[slotToLink].GetOverlayList());
    }

    /// <summary>
    /// Both methods find the overlay by name within the given slot only.
    /// </summary>
    private void RemoveOverlay(int slotNumber, string overlayName)
    {
        umaData.umaRecipe.slotDataList[slotNumber].RemoveOverlay(overlayName);
    }
    private void ColorOverlay(int slotNumber, string overlayName, Color color)
    {
        umaData.umaRecipe.slotDataList[slotNumber].SetOverlayColor(color, overlayName);
    }

    private void SetSlot(int slotNumber, string slotName)
    {
        umaData.umaRecipe.slotDataList[slotNumber] = slotLibrary.InstantiateSlot(slotName);
    }
    /// <summary>
    /// Leaves the index empty; later overlay calls on it need SetSlot first, and Regenerate is
    /// needed for a rebuild.
    /// </summary>
    private void RemoveSlot(int slotNumber)
    {
        umaData.umaRecipe.slotDataList[slotNumber] = null;
    }

    /// <summary>
    /// Runs once UMA finishes the first build; scaling this parent also scales the child avatar.
    /// </summary>
    private void CharacterCreatedCallback(UMAData umaData)
    {
        //contain character as we are using several UMAs
        gameObject.transform.localScale = Vector3.one * character_scale;

        //Get animator from UMA_object and send it back to the player body with the SetAnimator function
        UMAnimator = UMA_object.GetComponent<Animator>();
        // SendMessage reaches every MonoBehaviour on this object, and DontRequireReceiver avoids
        // an error when none has SetAnimator.
        SendMessage("SetAnimator", UMAnimator, SendMessageOptions.DontRequireReceiver);
        UMAnimator.applyRootMotion = false;
        if (swap_shader)
        {
            // Only the first SkinnedMeshRenderer found gets the shader. Reading .material gives
            // that renderer its own material instance.
            var skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
            Material material = skinnedMeshRenderer.material;
            material.shader = uma_shader;
        }
    }

    /// <summary>
    /// Repeats the created steps except scaling, so the Animator is sent again and the shader
    /// reapplied after every rebuild.
    /// </summary>
    private void CharacterUpdatedCallback(UMAData umaData)
    {
        //Get animator from UMA_object and send it back to the player body with the SetAnimator function
        UMAnimator = UMA_object.GetComponent<Animator>();
        SendMessage("SetAnimator", UMAnimator, SendMessageOptions.DontRequireReceiver);
        UMAnimator.applyRootMotion = false;
        if (swap_shader)
        {
            var skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
            Material material = skinnedMeshRenderer.material;
            material.shader = uma_shader;
        }
    }

    /// <summary>
    /// Wraps the text of avatar_string in a temporary recipe asset, loads it into the avatar, then
    /// destroys the temporary asset. Needs avatar_string and umaDynamicAvatar to be set.
    /// </summary>
    private void LoadAvatar()
    {
        UMATextRecipe tempRecipe = ScriptableObject.CreateInstance<UMATextRecipe>();
        tempRecipe.recipeString = avatar_string.text;
        umaDynamicAvatar.Load(tempRecipe);
        UnityEngine.Object.Destroy(tempRecipe);
    }
}
