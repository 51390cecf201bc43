// Plain stand-in for the UMA avatar library: only the members that src/ calls. Recipes of slots,
// overlays, race and DNA are kept, and the generator "builds" an avatar by giving it an Animator and a
// renderer child; no meshes or textures are made.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UMA
{
    public class UMAGeneratorBase : MonoBehaviour
    {
        readonly List<UMAData> queue = new List<UMAData>();

        internal void Add(UMAData umaData)
        {
            if (!queue.Contains(umaData)) queue.Add(umaData);
        }

        void Update()
        {
            var built = queue.ToArray();
            queue.Clear();
            foreach (var umaData in built) Build(umaData);
        }

        void Build(UMAData umaData)
        {
            umaData.isShapeDirty = umaData.isMeshDirty = umaData.isTextureDirty = false;
            if (umaData.GetComponent<Animator>() != null)
            {
                umaData.OnCharacterUpdated?.Invoke(umaData);
                return;
            }
            umaData.gameObject.AddComponent<Animator>().runtimeAnimatorController = umaData.GetComponent<UMADynamicAvatar>().animationController;
            var renderer = new GameObject("UMARenderer");
            renderer.AddComponent<SkinnedMeshRenderer>().material = new Material { name = "UMA_Material" };
            renderer.transform.parent = umaData.transform;
            umaData.OnCharacterCreated?.Invoke(umaData);
        }
    }

    public class SlotLibrary : MonoBehaviour
    {
        /// <summary>
        /// Any name gives a new slot carrying only that name and an empty overlay list. UMA's
        /// library looks the name up among its slot assets.
        /// </summary>
        public SlotData InstantiateSlot(string name) => new SlotData { slotName = name };
    }

    public class OverlayLibrary : MonoBehaviour
    {
        public OverlayData InstantiateOverlay(string name) => InstantiateOverlay(name, Color.white);
        public OverlayData InstantiateOverlay(string name, Color color) => new OverlayData { overlayName = name, color = color };
    }

    public class RaceLibrary : MonoBehaviour
    {
        /// <summary>
        /// Any name gives a new RaceData here. UMA's library returns a race registered with it.
        /// </summary>
        public RaceData GetRace(string raceName) => new RaceData { raceName = raceName };
    }

    public class RaceData { public string raceName; }
    public class OverlayData { public string overlayName; public Color color; }

    public class SlotData
    {
        public string slotName;
        List<OverlayData> overlayList = new List<OverlayData>();

        public void AddOverlay(OverlayData overlay) => overlayList.Add(overlay);
        public List<OverlayData> GetOverlayList() => overlayList;
        public void SetOverlayList(List<OverlayData> newOverlayList) => overlayList = newOverlayList;
        public void RemoveOverlay(string name) => overlayList.RemoveAll(o => o.overlayName == name);

        public void SetOverlayColor(Color color, string name)
        {
            foreach (var o in overlayList) if (o.overlayName == name) o.color = color;
        }
    }

    public class UMADnaBase { }

    public class UMADnaHumanoid : UMADnaBase
    {
        public float armWidth, forearmWidth, breastSize, gluteusSize, headWidth, legSeparation, lowerMuscle, lowerWeight,
            neckThickness, belly, waist, upperMuscle, upperWeight;
    }

    public class UMADnaTutorial : UMADnaBase { }

    public class UMATextRecipe : ScriptableObject { public string recipeString; }

    public class UMAData : MonoBehaviour
    {
        public UMARecipe umaRecipe;
        public bool isShapeDirty, isMeshDirty, isTextureDirty;
        public Action<UMAData> OnCharacterCreated, OnCharacterUpdated;
        internal UMAGeneratorBase umaGenerator;

        /// <summary>Queues the avatar with its generator, which rebuilds it on its next Update.</summary>
        public void Dirty() => umaGenerator.Add(this);

        public class UMARecipe
        {
            public SlotData[] slotDataList = new SlotData[0];
            public RaceData raceData;
            public readonly List<UMADnaBase> dna = new List<UMADnaBase>();

            public void SetRace(RaceData raceData) => this.raceData = raceData;
            public void AddDna(UMADnaBase dna) => this.dna.Add(dna);
        }
    }

    public class UMADynamicAvatar : MonoBehaviour
    {
        public UMAData umaData;
        public UMAGeneratorBase umaGenerator;
        public RuntimeAnimatorController animationController;

        public void Initialize()
        {
            umaData = gameObject.AddComponent<UMAData>();
            umaData.umaRecipe = new UMAData.UMARecipe();
        }

        public void UpdateNewRace()
        {
            umaData.umaGenerator = umaGenerator;
            umaData.isShapeDirty = umaData.isMeshDirty = umaData.isTextureDirty = true;
            umaData.Dirty();
        }

        /// <summary>The recipe's text is in UMA's own format, which is not read here; the avatar is rebuilt as it stands.</summary>
        public void Load(UMATextRecipe umaRecipe) => UpdateNewRace();
    }
}
