/*
 * MonoBehaviour side of an ad unit. On Awake it holds an empty behaviour; Activate or Reactivate
 * then swap in a content behaviour created from resource data, which loads and then calls back to
 * mark the unit active. While active, the unit registers its id with TargetsManager and
 * ResultsManager only on frames after the main camera rendered it, and unregisters on other
 * frames. Static events pass on video open, close and done notifications and announce activations
 * and updates with the unit id and GameObject. Destroy and quit unregister the unit from
 * UnitsManager and deactivate it.
 */
using Evmera.Communication;

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evmera {
    [RequireComponent(typeof(MeshCollider))]
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public sealed class Unit : EventTrigger {
        [Serializable]
        public struct Configuration {

            [SerializeField]
            public List<int> tagsIndexies;

            [SerializeField]
            public Location location;

            [SerializeField]
            public float radius;

            [SerializeField]
            public Axis bendAxis;

            [SerializeField]
            public bool allFieldsSet;

            [SerializeField]
            public bool bend;

            [SerializeField]
            public float size;

            [SerializeField]
            public ConcaveConvex concaveOrConvex;

            [SerializeField]
            public WidthHeight matchWidthOrHeight;

            public AdType adType;

            private string mGroupId;

            public Ratio ratio {
                get {
                    // The second tag index is cast straight to Ratio, so tagsIndexies needs at
                    // least two entries.
                    return (Ratio)tagsIndexies[1];
                }
            }

            public int ratioID {
                get {
                    // Landscape maps to the constant, Portrait maps to 2, and every other ratio
                    // maps to 1.
                    switch (ratio) {
                        case Ratio.Landscape:
                            return Constants.UnitMode.LANDSCAPE_ID;
                        case Ratio.Portrait:
                            return 2;
                        default:
                            return 1;
                    }
                }
            }

            public UnitType unitType {
                get {
                    // The first tag index picks the UnitType by its position in the array
                    // Enum.GetValues returns, not by numeric value. An index past the end throws.
                    return (UnitType)Enum.GetValues(typeof(UnitType)).GetValue(tagsIndexies[0]);
                }
            }

            public string groupId {
                get {
                    // Configuration is a struct, so the cached id persists only on the copy this
                    // getter runs on. An empty tag list yields an empty id, which is regenerated
                    // on every read.
                    if (String.IsNullOrEmpty(mGroupId)) {
                        mGroupId = GenerateGroupId();
                    }

                    return mGroupId;
                }
            }
            
            private string GenerateGroupId() {
                if (tagsIndexies.Count == 0) {
                    return String.Empty;
                }

                // For example, adType Image with tags 1 and 0 gives "Image-1-0".
                string id = adType.ToString();

                for (int i = 0; i < tagsIndexies.Count; i++) {
                    id += String.Format("-{0}", tagsIndexies[i]);
                }

                return id;
            }
        }

        public static event Action<string, GameObject> OnActivated;

        public static event Action<string, GameObject> OnUpdated;

        public static event Action<GameObject> onClose;

        public static event Action<GameObject> onOpen;

        public static event Action<GameObject> onVideoDone;

        /// <summary>
        /// Counts successful activations and updates, since both paths end in the private Activate.
        /// </summary>
        internal int activationCounter { get; private set; }
        
        private new Renderer renderer;

        /// <summary>
        /// Set by OnWillRenderObject during rendering, then read and cleared in the following
        /// Update, so it reflects the previous frame.
        /// </summary>
        private bool isRendered;

        private bool isSubscribed;

        private bool isActive;

        private UnitBehaviour behaviour;

        public ConfigureMesh configureMesh { get; set; }

        public Configuration configuration;

        internal ResourceData resourceData {
            get {
                return behaviour.resourceData;
            }
        }

        internal string id {
            get {
                return behaviour.id;
            }
        }

        /// <summary>
        /// Passes UnitVideoBehaviour notifications on through Unit's own static events, so
        /// listeners subscribe only on Unit.
        /// </summary>
        static Unit() {
            UnitVideoBehaviour.onOpen += UnitVideoBehaviour_onOpen;
            UnitVideoBehaviour.onClose += UnitVideoBehaviour_onClose;
            UnitVideoBehaviour.onVideoDone += UnitVideoBehaviour_onVideoDone;
        }

        private static void UnitVideoBehaviour_onVideoDone(GameObject obj) {
            if (onVideoDone != null) {
                onVideoDone.Invoke(obj);
            }
        }

        private static void UnitVideoBehaviour_onClose(GameObject obj) {
            if (onClose != null) {
                onClose.Invoke(obj);
            }
        }

        private static void UnitVideoBehaviour_onOpen(GameObject obj) {
            if (onOpen != null) {
                onOpen.Invoke(obj);
            }
        }
        
        private static string GetUniqueName() {
            return String.Format("AdUnit_{0}", DateTime.Now.Ticks);
        }

        private void Awake() {
            // The empty behaviour receives a copy of configuration taken before adType is assigned
            // on the next line.
            behaviour = UnitBehaviour.CreateEmpty(gameObject, configuration);
            configuration.adType = GetUnitType();
        }

        private void Start() {
            renderer = GetComponent<MeshRenderer>();
            UnitsManager.Subscribe(this);
            Checks.ChecksManager.Activate();
            InitMesh();
        }

        private void OnApplicationQuit() {
            UnitsManager.Unsubscribe(this);
            Deactivate();
        }

        private AdType GetUnitType() {
            // In VR mode every unit is an image. Otherwise only a Video unit type maps to
            // Application.
            if (Mode.mode == SDKMode.VR) {
                return AdType.Image;
            }

            switch (configuration.unitType) {
                case UnitType.Video:
                    return AdType.Application;
            }
            
            return AdType.Image;
        }

        private void Update() {
            // Rendered frames subscribe and unrendered frames unsubscribe. Both calls do nothing
            // when the unit is already in that state.
            if (isActive == true) {
                if (isRendered) {
                    Subscribe();
                }
                else {
                    Unsubscribe();
                }
            }

            // Cleared every frame, so the unit drops out of checks as soon as a frame passes
            // without a main-camera render.
            isRendered = false;
        }

        private void OnDestroy() {
            UnitsManager.Unsubscribe(this);
            Deactivate();
        }

        private void OnWillRenderObject() {
            // Only the main camera counts; renders made for any other camera are ignored.
            if (Camera.current == Camera.main) {
                isRendered = true;
            }
        }

        private void Subscribe() {
            if (isSubscribed == true) {
                return;
            }

            isSubscribed = true;
            Checks.TargetsManager.Subscribe(id, gameObject, renderer.material);
            Checks.ResultsManager.Subscribe(id);
        }

        private void Unsubscribe() {
            if (isSubscribed == false) {
                return;
            }

            isSubscribed = false;
            Checks.TargetsManager.Unsubscribe(id);
            Checks.ResultsManager.Unsubscribe(id);
        }

        private void InitMesh() {
            configureMesh = new ConfigureMesh(this);
            configureMesh.InitMesh();
        }

        private void OnBecameVisible() {
            behaviour.Visible();
        }

        private void OnNativeCall(string data) {
            behaviour.OnNativeCall(data);
        }
        
        
        public bool IsInteractable() {
            return behaviour.IsInteractable();
        }

        /// <summary>
        /// A false flag tears the unit down. Otherwise the unit gets a fresh name and a new
        /// behaviour for the resource, and it becomes active only when that behaviour's load calls
        /// Activated.
        /// </summary>
        internal void Activate(bool activate, string id, ResourceData resourceData) {
            if (activate == false) {
                Deactivate();
                return;
            }

            gameObject.name = GetUniqueName();
            behaviour = UnitBehaviour.Create(id, resourceData, gameObject, configuration);
            behaviour.Activate(Activated);
        }

        /// <summary>
        /// Unlike Activate, this leaves the current behaviour in place and showing while the new
        /// one loads. Updated performs the swap once the new texture is set up.
        /// </summary>
        internal void Reactivate(bool activate, string id, ResourceData resourceData) {
            if (activate == false) {
                Deactivate();
                return;
            }

            UnitBehaviour newBehaviour = UnitBehaviour.Create(id, resourceData, gameObject, configuration);
            newBehaviour.Update(Updated);
        }

        private void Activated() {
            Activate();
            Activated(id, gameObject);
        }

        private void Updated(UnitBehaviour newBehaviour) {
            // Unsubscribing before the swap matters because id reads from the current behaviour.
            // After the swap it would give the new id and leave the old one registered.
            Unsubscribe();
            behaviour.Destroy();
            behaviour = newBehaviour;
            Activate();
            // id now comes from the new behaviour, so listeners such as TintManager rekey to it.
            Updated(id, gameObject);
        }

        private static void Activated(string id, GameObject gameObject) {
            if (OnActivated != null) {
                OnActivated.Invoke(id, gameObject);
            }
        }

        private static void Updated(string id, GameObject gameObject) {
            if (OnUpdated != null) {
                OnUpdated.Invoke(id, gameObject);
            }
        }

        private void Activate() {
            isActive = true;
            activationCounter++;
        }

        private void Deactivate() {
            // Shared by the false-flag paths, OnDestroy and OnApplicationQuit. Destroying the
            // empty placeholder behaviour does nothing.
            Unsubscribe();
            behaviour.Destroy();
            isActive = false;
        }

        private void OnApplicationPause(bool pause) {
            behaviour.OnApplicationPause(pause);
        }
        
        public override void OnPointerClick(PointerEventData data) {
            // Clicks are ignored until a load has activated the unit, and also while the behaviour
            // reports itself as not interactable.
            if (isActive == false || behaviour.IsInteractable() == false) {
                return;
            }

            behaviour.OnPointerClick(data);
        }
    }
}
