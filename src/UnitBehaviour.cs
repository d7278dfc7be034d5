/*
 * Base class for the content shown on a Unit. A static factory picks the subclass from the
 * resource's content type and ad type, and subclasses fetch their content in Load and hand the
 * resulting texture to OnLoaded. OnLoaded swaps in the ad material and fires whichever callback
 * was stored: the one from Activate for a first load, or the one from Update for a replacement.
 * Destroy clears the stored references, so a load that finishes afterwards does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evmera {
    
    internal abstract class UnitBehaviour {
        /// <summary>
        /// Fired at most once, because Visible invokes it and then clears it.
        /// </summary>
        protected event Action onVisible;

        public string id { get; private set; }

        public ResourceData resourceData { get; private set; }

        public Unit.Configuration config { get; private set; }

        protected GameObject gameObject { get; private set; }

        protected new Renderer renderer { get; private set; }

        protected Action onActivated { get; private set; }

        protected Action<UnitBehaviour> onUpdated { get; private set; }

        public UnitBehaviour(string id, ResourceData resourceData, GameObject gameObject, Unit.Configuration config) {
            this.id = id;
            this.resourceData = resourceData;
            this.gameObject = gameObject;
            // Set back to null by Destroy, which OnLoaded takes as its sign to do nothing.
            this.renderer = gameObject.GetComponent<Renderer>();
            this.config = config;
        }

        public virtual void OnNativeCall(string data) { }

        public virtual bool OnPointerClick(PointerEventData data) {
            return false;
        }

        public virtual void SetupAppearing(Texture2D texture) {
            // Reading renderer.material gives Unity's per-renderer material instance. Its colour,
            // glossiness and metallic values are copied so the replacement shader keeps the same
            // look.
            Color color = renderer.material.GetColor("_Color");
            float glossiness = renderer.material.GetFloat("_Glossiness");
            float metallic = renderer.material.GetFloat("_Metallic");
            // The old instance is destroyed explicitly, because material instances made through
            // renderer.material are not released automatically when replaced.
            UnityEngine.Object.Destroy(renderer.material);
            renderer.material = new Material(AssetsManager.GetAsset<Shader>("Shaders/AdShader"));
            renderer.material.SetColor("_Color", color);
            renderer.material.SetFloat("_Glossiness", glossiness);
            renderer.material.SetFloat("_Metallic", metallic);
            renderer.material.mainTexture = texture;
            // The renderer is enabled here, whatever its earlier state.
            renderer.enabled = true;
        }

        public virtual void Destroy() {
            renderer = null;
            onActivated = null;
            onUpdated = null;
            resourceData = null;
            onVisible = null;
        }

        public virtual void Activate(Action onActivated) {
            // Only onActivated is set on this path, so OnLoaded reports a first load; Update sets
            // onUpdated instead.
            this.onActivated = onActivated;
            Load();
        }

        public virtual void Update(Action<UnitBehaviour> onUpdated) {
            this.onUpdated = onUpdated;
            Load();
        }

        protected virtual void Load() { }

        /// <summary>
        /// Nothing happens when Destroy ran meanwhile or no texture came.
        /// </summary>
        protected void OnLoaded(Texture2D texture) {
            if (renderer == null || texture == null) {
                return;
            }

            SetupAppearing(texture);

            // On a behaviour made by Unit.Reactivate, only onUpdated is set. It passes this
            // instance so Unit can swap it in.
            if (onActivated != null) {
                onActivated.Invoke();
            }

            if (onUpdated != null) {
                onUpdated.Invoke(this);
            }
        }

        public virtual bool IsInteractable() {
            return false;
        }

        protected virtual bool IsPlatformSupported() {
            return true;
        }

        public void Visible() {
            if (onVisible != null) {
                onVisible.Invoke();
                onVisible = null;
            }
        }

        public virtual void OnApplicationPause(bool pause) { }

        public static UnitBehaviour Create(string id, ResourceData resourceData, GameObject gameObject, Unit.Configuration config) {
            // Html content chooses the HTML variants, and every other content type chooses the
            // image ones. In both cases, Video and Application ad types get the video behaviour.
            switch (resourceData.ContentType) {
                case ContentType.Html:
                    return CreateHtmlBasedBehaviour(id, resourceData, gameObject, config);
                default:
                    return CreateImageBasedBehaviour(id, resourceData, gameObject, config);
            }
        }

        private static UnitBehaviour CreateImageBasedBehaviour(string id, ResourceData resourceData, GameObject gameObject, Unit.Configuration config) {
            switch (resourceData.Type) {
                case AdType.Video:
                case AdType.Application:
                    return new UnitImageVideoBehaviour(id, resourceData, gameObject, config);
                default:
                    return new UnitImageBehaviour(id, resourceData, gameObject, config);
            }
        }

        private static UnitBehaviour CreateHtmlBasedBehaviour(string id, ResourceData resourceData, GameObject gameObject, Unit.Configuration config) {
            switch (resourceData.Type) {
                case AdType.Video:
                case AdType.Application:
                    return new UnitHtmlVideoBehaviour(id, resourceData, gameObject, config);
                default:
                    return new UnitHtmlBehaviour(id, resourceData, gameObject, config);
            }
        }

        public static UnitBehaviour CreateEmpty(GameObject gameObject, Unit.Configuration config) {
            return new UnitEmptyBehaviour(gameObject, config);
        }
    }
}
