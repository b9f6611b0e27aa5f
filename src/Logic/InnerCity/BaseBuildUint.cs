/*
 * Abstract base for a clickable building unit in the inner city: a MonoBehaviour that requires a
 * MeshCollider. Subclasses implement Init, OnRemove and GetBuildUintType and load their own model.
 * OnLoadComplete places the loaded object under this unit, wraps it in a NoDirController playing
 * Idle, and gives the collider the mesh from TextureToMesh when one exists. A click raises
 * BuildOnClick with the unit's kind and the unit itself. bInit gates model placement: OnDestroy
 * clears it, so a load that finishes later is ignored.
 */
using Civilization.Core.Var;
using Civilization.Launch.Define;
using Civilization.Launch.Event;
using Civilization.Launch.Utils.Character;
using Civilization.Launch.Utils.Character.Data;
using Civilization.Launch.Helpers;
using UnityEngine;
using Civilization.GameLogic.LoadUtils;
using UnityEngine.EventSystems;

namespace Civilization.Logic.InnerCity
{

    [RequireComponent(typeof(MeshCollider))]
    public abstract class BaseBuildUint : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Cached in Awake; on model load its mesh is replaced by the one TextureToMesh builds.
        /// </summary>
        protected MeshCollider mCollider;
        protected SpriteRenderer mSprite;
        protected GameObject mModel;
        [SerializeField]
        protected bool NeedInit = true;

        protected NoDirController mCharacter;
        protected string strModelPath;
        private float time;
        public bool bInit { get; protected set; } = false;
        [SerializeField]
        public bool bVisible { get; private set; } = false;


        public float Width = 100;
        public float Height = 100;

        public ResLoader resLoad { get; private set; }
        public Rect mBuildRect { get; protected set; } = new Rect();
        public bool ModelPathNotEmpty { get; protected set; }

        public Transform ModelTransfrom
        {
            get
            {
                if (mModel != null)
                {
                    return mModel.transform;
                }
                return null;
            }
        }
        public BaseBuildUint()
        {

        }

        protected virtual void Awake()
        {
            mCollider = gameObject.GetComponent<MeshCollider>();
        }

        #region 退出清理
        protected virtual void OnDestroy()
        {
            bInit = false;
        }

        #endregion


        /// <summary>
        /// Keeps x and y and fixes z at -0.1 in local space.
        /// </summary>
        protected virtual void SetPosition(Vector3 position)
        {
            transform.localPosition = new Vector3(position.x, position.y, -0.1f);
        }
        protected virtual void SetLayer()
        {
            SetLayer(gameObject);
        }

        public virtual void OnClcik()
        {

        }

        /// <summary>
        /// A tap on the unit (the city camera's raycaster hands it the click): the unit's own
        /// response, then BuildOnClick with the unit's kind and the unit.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            OnClcik();
            VarStore varStore = VarStore.CreateVarStore();
            // The type goes in first, then the unit; BuildOnClick listeners read the values in
            // this order.
            varStore.AddInt((int)GetBuildUintType());
            varStore.AddObject(this);
            Civilization.GameLogic.API.Event.Send(EventDefine.BuildOnClick, varStore);
        }


        public virtual void OnReset()
        {

        }

        protected virtual void OnDrawGizmos()
        {

        }

        public abstract void OnRemove();
        public abstract bool Init(Rect rect, VarStore varstore = null);
        public abstract BuildUintType GetBuildUintType();
        /// <summary>
        /// Sets the MainCity layer on go and, through recursion, on every descendant.
        /// </summary>
        protected virtual void SetLayer(GameObject go)
        {
            go.layer = LayerMask.NameToLayer("MainCity");
            GameObject child = null;
            for (int i = 0; i < go.transform.childCount; i++)
            {
                child = go.transform.GetChild(i).gameObject;
                if (child != null)
                {
                    SetLayer(child);
                }
            }
        }
        /// <summary>
        /// Does nothing until Awake has cached the collider.
        /// </summary>
        protected virtual void SetCollider(bool active)
        {
            if (mCollider != null)
            {
                mCollider.enabled = active;
            }
        }
        protected virtual void OnModelLoad()
        {
        }
        public virtual void SetModel(VarStore varStore = null)
        {
        }
        /// <summary>
        /// Logs the asset path held as the first string of the event data; events without data are
        /// ignored.
        /// </summary>
        private void OnLoadError(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent curEvent = bEvent as BubbleEvent;
                if (curEvent != null && curEvent.data != null)
                {
                    string assetPath = curEvent.data.GetString(0);
                    LogHelper.LogError("Load Asset Faild  AssetPath=", assetPath);
                }
            }
        }
        /// <summary>
        /// Ignored once bInit is false, for example after OnDestroy. The model is first detached
        /// and reset to the world origin and unit scale. It then gets its controller and collider
        /// mesh, and only after that is it parented and shown. Without a TextureToMesh component,
        /// the collider keeps its current mesh.
        /// </summary>
        protected void OnLoadComplete(GameObject oAsset, VarStore varStore)
        {
            if (!bInit) return;
            if (oAsset != null && transform != null)
            {
                mModel = oAsset;
                mModel.transform.SetParent(null);
                mModel.transform.position = Vector3.zero;
                mModel.transform.localScale = Vector3.one;
                NonoDirData model = mModel.GetComponent<NonoDirData>();
                mSprite = mModel.GetComponent<SpriteRenderer>();

                mCharacter = new NoDirController(model);
                mCharacter.Init();

                TextureToMesh ttm = mModel.GetComponent<TextureToMesh>();
                if (ttm != null && mCollider != null)
                {
                    mCollider.sharedMesh = ttm.ToMesh();
                }
                mModel.transform.SetParent(transform);
                mModel.transform.localPosition = Vector3.zero;    // 必须放在avatar.SetParent后，不然无效
                mModel.transform.localScale = Vector3.one;    // 必须放在avatar.SetParent后，不然无效
                mModel.SetActive(true);
                mCharacter.Play("Idle");
                OnModelLoad();
                
            }
        }
        /// <summary>
        /// Sorting order of the loaded sprite, or 0 before a model with a SpriteRenderer is loaded.
        /// </summary>
        public virtual int GetSpriteDepth()
        {
            if (mSprite != null)
            {
                return mSprite.sortingOrder;
            }
            return 0;
        }

        /// <summary>
        /// Height of the sprite's rect in texture pixels, or 0 when there is no sprite.
        /// </summary>
        public float GetSpriteHeight()
        {
            if (mSprite != null && mSprite.sprite != null)
            {
                return mSprite.sprite.rect.height;
            }
            return 0;
        }
        protected virtual void SetSpriteSortLayer(string strLayerName)
        {
            if (mSprite != null)
            {
                mSprite.sortingLayerName = strLayerName;
            }
        }
        /// <summary>
        /// Returns an empty string when no sprite is loaded.
        /// </summary>
        public virtual string GetSortingLayerName()
        {
            if (mSprite != null)
            {
                return mSprite.sortingLayerName;
            }
            return string.Empty;
        }
    }
}
